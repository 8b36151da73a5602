/*
 * Wraps the WPF and Windows Forms common dialogs behind IDialogService and turns each cancelled
 * dialog into the interface's empty result: an empty array, an empty string or null. The file
 * dialogs and the message box take Application.Current.MainWindow as owner.
 */
using System.Windows;
using System.Windows.Media;

namespace VALRADOR.Windows.MVVM
{
    /// <summary>
    /// Shows the common dialogs modally over the application's main window.
    /// </summary>
    public class ModalDialogService : IDialogService
    {
        public string[] OpenFileDialogMulti(string filter)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog() { Filter = filter, Multiselect = true };
            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as cancelled.
            if (dialog.ShowDialog(Application.Current.MainWindow) != true)
                return new string[0];
            return dialog.FileNames;
        }

        public string OpenFileDialog(string filter)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog() { Filter = filter };
            if (dialog.ShowDialog(Application.Current.MainWindow) != true)
                return string.Empty;
            return dialog.FileName;
        }

        public void ShowException(string message, DialogImage image)
        {
            // Only Warning gives the warning icon; Error and any other value give the error icon.
            MessageBoxImage icon = image == DialogImage.Warning ? MessageBoxImage.Warning : MessageBoxImage.Error;
            MessageBox.Show(Application.Current.MainWindow, message, Application.Current.MainWindow.Title, MessageBoxButton.OK, icon);
        }

        public string ShowFolderDialog(string description, string initialFolder)
        {
            // SelectedPath sets the folder the dialog opens at, and the using block disposes the
            // dialog on both return paths.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog() { Description = description, SelectedPath = initialFolder })
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return string.Empty;
                return dialog.SelectedPath;
            }
        }

        public Color? ShowColorDialog(Color color)
        {
            using (var dialog = new System.Windows.Forms.ColorDialog() { FullOpen = true })
            {
                // Starts the dialog at the given colour, which must first become the
                // System.Drawing.Color that the Forms dialog takes.
                dialog.Color = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return null;
                // The dialog picks no transparency, so the alpha given in is kept.
                return Color.FromArgb(color.A, dialog.Color.R, dialog.Color.G, dialog.Color.B);
            }
        }
    }
}
