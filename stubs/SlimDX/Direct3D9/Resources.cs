// Stand-in for SlimDX.Direct3D9's VertexBuffer and Surface (SlimDX is not served): a vertex buffer is
// a byte array that Lock hands out as a DataStream; a surface is a plain image of one colour that
// ToStream encodes for real. Only what SpectrumPC's code calls.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace SlimDX.Direct3D9 {

    /// <summary>
    /// A vertex buffer.
    /// </summary>
    public class VertexBuffer : IDisposable {
        private readonly byte[] data;

        public VertexBuffer(Device device, int sizeInBytes, Usage usage, VertexFormat format, Pool pool) {
            if(device == null) {
                throw new ArgumentNullException("device");
            }
            data = new byte[sizeInBytes];
        }

        /// <summary>
        /// Locks size bytes from offset; a size of 0 locks the rest of the buffer.
        /// </summary>
        public DataStream Lock(int offset, int size, LockFlags flags) {
            if(size == 0) {
                size = data.Length - offset;
            }
            return new DataStream(data, offset, size);
        }

        public Result Unlock() {
            return ResultCode.Success;
        }

        public void Dispose() {
        }
    }

    /// <summary>
    /// A surface: here an image of one colour.
    /// </summary>
    public class Surface : IDisposable {
        private readonly int width;
        private readonly int height;
        private readonly int argb;

        public Surface(int width, int height, int argb) {
            this.width = width;
            this.height = height;
            this.argb = argb;
        }

        /// <summary>
        /// Encodes the surface as an image file.
        /// </summary>
        public static DataStream ToStream(Surface surface, ImageFileFormat format) {
            using(Bitmap bitmap = new Bitmap(surface.width, surface.height))
            using(Graphics graphics = Graphics.FromImage(bitmap))
            using(MemoryStream stream = new MemoryStream()) {
                graphics.Clear(Color.FromArgb(surface.argb));
                bitmap.Save(stream, ImageFormat.Bmp);
                byte[] bytes = stream.ToArray();
                return new DataStream(bytes, 0, bytes.Length);
            }
        }

        public void Dispose() {
        }
    }
}
