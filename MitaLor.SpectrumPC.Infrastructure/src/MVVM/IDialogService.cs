using System.Windows.Media;

namespace VALRADOR.Windows.MVVM
{
    /// <summary>
    /// The picture shown beside the text of a message box.
    /// </summary>
    public enum DialogImage
    {
        Error,
        Warning
    }

    /// <summary>
    /// Shows the program's common dialogs, so view models and commands need not create windows.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Asks for one or more files; the filter has the form "Name|*.a;*.b|...". A cancelled
        /// dialog gives an empty array, never null.
        /// </summary>
        string[] OpenFileDialogMulti(string filter);

        /// <summary>
        /// Asks for one file; a cancelled dialog gives an empty string.
        /// </summary>
        string OpenFileDialog(string filter);

        /// <summary>
        /// Shows the message in a message box with an OK button.
        /// </summary>
        void ShowException(string message, DialogImage image);

        /// <summary>
        /// Asks for a folder, starting in <paramref name="initialFolder"/>; a cancelled dialog gives
        /// an empty string.
        /// </summary>
        string ShowFolderDialog(string description, string initialFolder);

        /// <summary>
        /// Asks for a colour, starting from <paramref name="color"/>; a cancelled dialog gives null.
        /// </summary>
        Color? ShowColorDialog(Color color);
    }
}
