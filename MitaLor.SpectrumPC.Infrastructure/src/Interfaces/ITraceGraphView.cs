using System.Windows;
using System.Windows.Media.Imaging;

namespace MitaLor.SpectrumPC.Infrastructure.Interfaces
{
    /// <summary>
    /// A trace graph that can draw itself into a bitmap, for printing and export.
    /// </summary>
    public interface ITraceGraphView
    {
        /// <summary>
        /// Draws the graph into <paramref name="outputBitmap"/> with its top left corner at
        /// <paramref name="point"/>.
        /// </summary>
        void DrawToBitmap(RenderTargetBitmap outputBitmap, Point point);
    }
}
