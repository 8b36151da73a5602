/*
 * Declares the handler delegate and arguments for an updated view region. The region rectangle is
 * fixed at construction and read-only outside the class.
 */
using System.Drawing;

namespace VALRADOR.Data.Waterfall.Forms
{
    public delegate void ViewRegionUpdatedEventHandler(object sender, ViewRegionUpdatedEventArgs args);

    public class ViewRegionUpdatedEventArgs
    {
        public ViewRegionUpdatedEventArgs(Rectangle region)
        {
            Region = region;
        }

        public Rectangle Region { get; private set; }
    }
}
