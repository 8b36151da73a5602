using System.Windows;

namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
    /// <summary>
    /// A window that other assemblies show without knowing its type.
    /// </summary>
    public interface IWindow
    {
        bool? ShowDialog();

        void Show();

        Window Owner { get; set; }
    }
}
