using System;
using System.IO;

namespace VALRADOR.Data.Waterfall
{
  /// <summary>
  /// Stores a file corresponding to a single waterfall resolution.
  /// </summary>
  public class DataBlockFile : IDataBlockSource, IDisposable
  {
    /// <summary>
    /// The offset from the beginning of the file, in bytes.
    /// </summary>
    protected readonly long DataOffset;

    /// <summary>
    /// The stream to this data block file.
    /// </summary>
    protected FileStream FileStream;

    bool isDisposed;

    public DataBlockFile(string filename, int blockWidth, int blockHeight, int blockStride, int blockStartRow, int blockEndRow, double dataResolution)
    {
      BlockWidth = blockWidth;
      BlockHeight = blockHeight;
      BlockStride = blockStride;
      BlockStartRow = blockStartRow;
      BlockEndRow = blockEndRow;
      DataResolution = dataResolution;

      // The stream stays open for the object's lifetime. FileShare.Read still lets other readers
      // open the file.
      FileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
    }

    public DataBlockFile(string filename, int blockWidth, int blockHeight, int blockStride, int blockStartRow, int blockEndRow, double dataResolution, long dataOffset) : this(filename, blockWidth, blockHeight, blockStride, blockStartRow, blockEndRow, dataResolution)
    {
      // With the seven-parameter constructor, DataOffset stays 0, so blocks are read from the
      // start of the file.
      DataOffset = dataOffset;
    }

    public int BlockWidth { get; protected set; }
    public int BlockHeight { get; protected set; }
    public int BlockStartRow { get; protected set; }
    public int BlockEndRow { get; protected set; }
    public int BlockStride { get; protected set; }
    public double DataResolution { get; protected set; }

    #region Implementation of IDataBlockSource

    public void GetBlock(byte[] buffer, int x, int y)
    {
      // Reads one whole block, so the buffer needs at least BlockWidth * BlockHeight bytes.
      GetBlock(buffer, 0, BlockWidth * BlockHeight, x, y);
    }

    #endregion

    /// <summary>
    /// Releases unmanaged resources held by this data file.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases unmanaged resources held by this data file.
    /// </summary>
    ~DataBlockFile()
    {
      Dispose(false);
    }

    /// <summary>
    /// Copies bytes from the specified block into the given buffer.
    /// </summary>
    /// <param name="buffer">The destination buffer for the copied bytes.</param>
    /// <param name="offset">The offset, in bytes, to begin writing bytes into the destination buffer.</param>
    /// <param name="count">The number of bytes to write. This will be the number of bytes written into the buffer.</param>
    /// <param name="x">The X coordinate of the block we wish to copy.</param>
    /// <param name="y">The Y coordinate of the block we wish to copy.</param>
    public void GetBlock(byte[] buffer, int offset, int count, int x, int y)
    {
      if (x < 0 || x >= BlockStride) { throw new ArgumentOutOfRangeException(); }
      // Only rows stored in this file are valid. Both bounds are inclusive.
      if (y < BlockStartRow || y > BlockEndRow) { throw new ArgumentOutOfRangeException(); }
      if (offset + count > buffer.Length) { throw new ArgumentException(); }

      // Seek and read on the shared stream must not interleave between threads.
      lock (FileStream)
      {
        // Blocks are stored row by row, BlockStride to a row. With BlockStartRow 2 and stride 4,
        // block (1, 3) has index 5. At 64×64 it starts 20480 bytes past DataOffset.
        int blockIndex = ((y - BlockStartRow) * BlockStride) + x;
        // The absolute target minus the current position turns a relative seek into an absolute
        // one.
        long seek = DataOffset + ((long)blockIndex * BlockWidth * BlockHeight) - FileStream.Position;
        FileStream.Seek(seek, SeekOrigin.Current);
        FileStream.Read(buffer, offset, count);
      }
    }

    protected void Dispose(bool disposing)
    {
      // A second Dispose, or the finalizer after Dispose, returns here without touching the
      // stream. The finalizer leaves the stream to its own finalizer (it is null when the
      // constructor failed to open the file).
      if (isDisposed) { return; }

      if (disposing) { FileStream.Close(); }
      isDisposed = true;
    }
  }
}
