// Stand-in for SlimDX.Direct3D9's enumerations (SlimDX is not served): the values SpectrumPC's code
// names, with the numbers of d3d9types.h and d3dx9.
using System;

namespace SlimDX.Direct3D9 {

    [Flags]
    public enum VertexFormat {
        Position = 0x002,
        Normal = 0x010,
        PointSize = 0x020,
        Diffuse = 0x040
    }

    [Flags]
    public enum ClearFlags {
        Target = 1,
        ZBuffer = 2
    }

    /// <summary>
    /// Only counterclockwise culling exists in this stub, while SlimDX's Cull also has None (1) and
    /// Clockwise (2), matching D3DCULL.
    /// </summary>
    public enum Cull {
        Counterclockwise = 3
    }

    [Flags]
    public enum CreateFlags {
        FpuPreserve = 0x2,
        Multithreaded = 0x4,
        SoftwareVertexProcessing = 0x20,
        HardwareVertexProcessing = 0x40
    }

    public enum DeviceType {
        Hardware = 1
    }

    public enum Format {
        A8R8G8B8 = 21,
        X8R8G8B8 = 22,
        D16 = 80
    }

    public enum MultisampleType {
        None = 0,
        NonMaskable = 1
    }

    public enum PresentInterval {
        Immediate = unchecked((int)0x80000000)
    }

    public enum SwapEffect {
        Discard = 1
    }

    public enum RenderState {
        ZEnable = 7,
        CullMode = 22,
        Lighting = 137
    }

    public enum TransformState {
        World = 256
    }

    public enum PrimitiveType {
        LineList = 2,
        LineStrip = 3,
        TriangleList = 4
    }

    [Flags]
    public enum Usage {
        WriteOnly = 8
    }

    public enum Pool {
        Default = 0
    }

    [Flags]
    public enum LockFlags {
        None = 0
    }

    [Flags]
    public enum SpriteFlags {
        AlphaBlend = 16
    }

    [Flags]
    public enum DrawTextFormat {
        Left = 0,
        Center = 1
    }

    public enum ImageFileFormat {
        Bmp = 0
    }
}
