using Microsoft.Practices.Prism.Commands;

namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
    /// <summary>
    /// The File menu: the file types File > Open offers, and the Print command that the active
    /// view's own print command joins.
    /// </summary>
    public interface IFileMenu
    {
        CompositeCommand PrintCommand { get; }

        /// <summary>
        /// Adds a file type to the filter of File > Open.
        /// </summary>
        void RegisterFileExtension(FileExtensionFilter extension);
    }
}
