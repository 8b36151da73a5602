/*
 * Subclasses the docking library's DockSite without adding members; the constructor only calls the
 * base.
 */
using ActiproSoftware.Windows.Controls.Docking;

namespace MitaLor.SpectrumPC.Infrastructure.Controls
{
    public class CustomDockSite : DockSite
    {
        public CustomDockSite()
            : base()
        {
            
        }
    }
}
