// Stand-in for SlimDX's DataStream (SlimDX is not served): a stream over a block of memory, here a
// window of a byte array (a locked vertex buffer, an encoded surface). Only what SpectrumPC's code
// calls; writes are real.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SlimDX {

    /// <summary>
    /// A stream over a fixed window of a byte array.
    /// </summary>
    public class DataStream : MemoryStream {

        /// <summary>
        /// Creates a stream over length bytes of buffer, starting at offset.
        /// </summary>
        public DataStream(byte[] buffer, int offset, int length)
            : base(buffer, offset, length, true, true) {
        }

        /// <summary>
        /// Writes count elements of data, starting at element offset, at the current position. A
        /// count of 0 writes the rest of the array. Writing past the end of the stream throws
        /// EndOfStreamException.
        /// </summary>
        public void WriteRange<T>(T[] data, int offset, int count) where T : struct {
            if(count == 0) {
                count = data.Length - offset;
            }
            int size = Marshal.SizeOf(typeof(T));
            if(Position + (long)size * count > Length) {
                throw new EndOfStreamException();
            }
            byte[] bytes = new byte[size * count];
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try {
                Marshal.Copy(new IntPtr(handle.AddrOfPinnedObject().ToInt64() + (long)size * offset), bytes, 0, bytes.Length);
            }
            finally {
                handle.Free();
            }
            Write(bytes, 0, bytes.Length);
        }
    }
}
