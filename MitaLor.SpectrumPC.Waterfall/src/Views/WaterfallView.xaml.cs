/*
 * A WPF user control whose markup holds a WaterfallViewer, which it disposes on an explicit
 * Dispose call; a second user control only loads its markup.
 */
using System;
using System.Windows.Controls;
using MitaLor.SpectrumPC.Waterfall.Controls;
using System.Diagnostics;

namespace MitaLor.SpectrumPC.Waterfall.Views
{
    /// <summary>
    /// Interaction logic for WaterfallView.xaml
    /// </summary>
    public partial class WaterfallView : UserControl, IDisposable
    {
        public WaterfallView()
        {
            InitializeComponent();
        }

        ~WaterfallView()
        {
            // Passes false so the finalizer leaves WaterfallViewer alone, since that object may
            // already be finalized.
            Dispose(false);
        }

        public void Dispose()
        {
            Trace.WriteLine("WaterfallView Disposed");
            Dispose(true);
            // Explicit disposal has already released WaterfallViewer, so the finalizer has nothing
            // left to do.
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                WaterfallViewer.Dispose();
            }
        }
    }

    public partial class WaterfallProperties : UserControl
    {
        public WaterfallProperties()
        {
            InitializeComponent();
        }
    }
}
