// Stand-in for SlimDX.Direct3D9's Direct3D root, DisplayMode and PresentParameters (SlimDX is not
// served): one plain adapter in X8R8G8B8 that offers one multisample quality level (none), so a
// device can always be made. Only what SpectrumPC's code calls.
using System;

namespace SlimDX.Direct3D9 {

    /// <summary>
    /// The Direct3D 9 root object.
    /// </summary>
    public class Direct3D : IDisposable {

        /// <summary>
        /// Gets the current display mode of an adapter.
        /// </summary>
        public DisplayMode GetAdapterDisplayMode(int adapter) {
            return new DisplayMode { Format = Format.X8R8G8B8 };
        }

        /// <summary>
        /// Tells whether a multisample type is available, and how many quality levels it has.
        /// </summary>
        public bool CheckDeviceMultisampleType(int adapter, DeviceType deviceType, Format surfaceFormat,
            bool windowed, MultisampleType multisampleType, out int qualityLevels) {
            qualityLevels = 1;
            return true;
        }

        public void Dispose() {
        }
    }

    /// <summary>
    /// A display mode.
    /// </summary>
    public struct DisplayMode {
        public Format Format { get; set; }
    }

    /// <summary>
    /// The presentation parameters of a device.
    /// </summary>
    public class PresentParameters {
        public Format AutoDepthStencilFormat { get; set; }
        public IntPtr DeviceWindowHandle { get; set; }
        public bool EnableAutoDepthStencil { get; set; }
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public int BackBufferCount { get; set; }
        public Format BackBufferFormat { get; set; }
        public int MultisampleQuality { get; set; }
        public MultisampleType Multisample { get; set; }
        public PresentInterval PresentationInterval { get; set; }
        public SwapEffect SwapEffect { get; set; }
        public bool Windowed { get; set; }
    }
}
