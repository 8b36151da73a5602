using System;
using System.IO;

namespace VALRADOR.Data.Waterfall.OSCORII
{
  /// <summary>
  /// Enumerates the timestamps in a .imt file.
  /// </summary>
  internal class O2TimestampReader : ITimestampReader, IDisposable
  {
    /// <summary>
    /// Count, offset and reader are fixed once the constructor succeeds. Count is never negative.
    /// </summary>
    readonly int count;
    readonly long offset;
    readonly BinaryReader reader;

    /// <summary>
    /// Creates a new .imt reader.
    /// </summary>
    /// <param name="filename">The full filename path.</param>
    /// <exception cref="System.IO.IOException">There was an error opening or reading the .imt file.</exception>
    /// <exception cref="System.FormatException">The .imt file did not have the expected format.</exception>
    public O2TimestampReader(string filename)
    {
      count = 0;
      if (!File.Exists(filename)) { throw new FileNotFoundException(); }

      try
      {
        FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
        reader = new BinaryReader(stream);

        string imtHeader = reader.ReadString();
        string imtVersion = reader.ReadString();
        count = reader.ReadInt32();

        if (imtHeader != "OSCOR BLUE" && imtHeader != "OSCOR Blue" && imtHeader != "OSCOR Green") { throw new FormatException(); }
        if (count < 0) { throw new FormatException(); }

        // Timestamps follow the header as a packed array of Int64 tick counts, and this is where
        // the array starts.
        offset = stream.Position;
      }
      catch
      {
        // Closes the file so a failed open leaves no handle behind. Any failure inside the try,
        // I/O errors included, surfaces as FormatException.
        if (reader != null) reader.Close();
        throw new FormatException();
      }
    }

    /// <summary>
    /// Gets the total number of timestamps.
    /// </summary>
    /// <value>The number of timestamps in the file.</value>
    public int Count
    {
      get { return count; }
    }

    /// <summary>
    /// Reads a single trace timestamp.
    /// </summary>
    /// <param name="number">The trace number.</param>
    /// <returns>The time indicated by the timestamp.</returns>
    public DateTime ReadTime(int number)
    {
      if (number < 0 || number >= Count) { throw new ArgumentOutOfRangeException(); }

      // Each timestamp takes 8 bytes, so trace 3 is read at offset + 24.
      reader.BaseStream.Seek(offset + (number * 8), SeekOrigin.Begin);
      long ticks = reader.ReadInt64();
      return new DateTime(ticks);
    }

    /// <summary>
    /// Releases any resources held by this iterator.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    ~O2TimestampReader()
    {
      Dispose(false);
    }

    void Dispose(bool disposing)
    {
      // The reader is closed only on an explicit Dispose. The finalizer path leaves it alone.
      if (disposing && reader != null) { reader.Close(); }
    }
  }
}
