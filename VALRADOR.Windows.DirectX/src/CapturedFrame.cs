using System;
using System.IO;
using SlimDX.Direct3D9;

namespace VALRADOR.Windows.DirectX
{
    /// <summary>
    /// A frame captured from the back buffer by SlimDXD3D9Control.CaptureFrame. It owns the surface
    /// and hands it out as a BMP image stream.
    /// </summary>
    public class CapturedFrame : IDisposable
    {
        private Surface surface;

        public CapturedFrame(Surface surface)
        {
            this.surface = surface;
        }

        /// <summary>
        /// Gets the frame encoded as a BMP image; the caller disposes the stream.
        /// </summary>
        public Stream GetStream()
        {
            return Surface.ToStream(surface, ImageFileFormat.Bmp);
        }

        public void Dispose()
        {
            if (surface != null)
            {
                surface.Dispose();
                surface = null;
            }
        }
    }
}
