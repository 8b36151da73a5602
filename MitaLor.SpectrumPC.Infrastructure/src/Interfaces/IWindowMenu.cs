namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
    /// <summary>
    /// The Window menu; its Float, Dock and Close entries act on ActiveWindow.
    /// </summary>
    public interface IWindowMenu
    {
        /// <summary>
        /// The docked view that is active now, set by the view when it becomes active.
        /// </summary>
        object ActiveWindow { get; set; }
    }
}
