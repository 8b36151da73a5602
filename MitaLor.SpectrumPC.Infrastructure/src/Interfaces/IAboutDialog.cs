namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
    /// <summary>
    /// The program's About box, shown from the Help menu.
    /// </summary>
    public interface IAboutDialog : IWindow
    {
    }
}
