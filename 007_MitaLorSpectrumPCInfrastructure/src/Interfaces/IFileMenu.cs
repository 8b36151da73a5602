using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;

namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
    /// <summary>
    /// The File menu: the file types File > Open offers, and the Save, Export and Print commands
    /// that the active view's own commands join.
    /// </summary>
    public interface IFileMenu
    {
        CompositeCommand SaveCommand { get; }

        CompositeCommand ExportCommand { get; }

        CompositeCommand PrintCommand { get; }

        ICommand OpenFile { get; }

        /// <summary>
        /// Adds a file type to the filter of File > Open.
        /// </summary>
        void RegisterFileExtension(FileExtensionFilter extension);

        void DeregisterFileExtension(FileExtensionFilter extension);
    }
}
