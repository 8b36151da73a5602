/*
 * Subclass of WaterfallViewer that only declares a parameterless constructor.
 */
using VALRADOR.Data.Waterfall.Forms;

namespace MitaLor.SpectrumPC.Waterfall.Controls
{
    public class WaterfallViewerStub : WaterfallViewer
    {
        public WaterfallViewerStub()
        {
        }
    }
}
