using System;
using System.IO;
using System.Runtime.InteropServices;

namespace VALRADOR.Data.IO
{
  /// <summary>
  /// Reads the older binary trace files (.peak, .avg). Layout (BinaryReader, little-endian):
  /// str product ("OSCOR BLUE", "OSCOR Blue" or "OSCOR Green"), str version (ignored),
  /// Int64 sweeps (.peak only), Double frequency of the first point in Hz, Double Hz per point,
  /// Single amplitude offset in dB, Single dB per step, Int32 point count, then one Byte per point
  /// (amplitude = byte * step + offset). The trace has one segment.
  /// </summary>
  internal class O2TraceReader : ITraceReader
  {
    readonly string file;
    readonly bool hasSweeps;

    /// <summary>
    /// Creates a reader for a binary trace file.
    /// </summary>
    /// <param name="file">The full filename path.</param>
    /// <param name="hasSweeps">True for a peak file, which holds a sweep count and reads into a
    /// <see cref="PeakTrace"/>.</param>
    public O2TraceReader(string file, bool hasSweeps)
    {
      this.file = file;
      this.hasSweeps = hasSweeps;
    }

    /// <summary>
    /// Reads the file.
    /// </summary>
    /// <exception cref="System.IO.FileNotFoundException">The file does not exist.</exception>
    /// <exception cref="System.FormatException">The file did not have the expected format.</exception>
    public Trace ReadTrace()
    {
      if (!File.Exists(file)) { throw new FileNotFoundException(null, file); }

      using (BinaryReader reader = new BinaryReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read)))
      {
        TraceSegment segment = null;
        try
        {
          string header = reader.ReadString();
          reader.ReadString();
          if (header != "OSCOR BLUE" && header != "OSCOR Blue" && header != "OSCOR Green") { throw new FormatException(); }

          Trace trace = hasSweeps ? new PeakTrace { Sweeps = reader.ReadInt64() } : new Trace();

          segment = new TraceSegment
          {
            FrequencySpan = new SpanProperties { Offset = reader.ReadDouble(), Resolution = reader.ReadDouble() },
            AmplitudeSpan = new SpanProperties { Offset = reader.ReadSingle(), Resolution = reader.ReadSingle() },
            ResolutionBandwidth = Double.NaN
          };

          int count = reader.ReadInt32();
          if (count < 0) { throw new FormatException(); }

          byte[] points = reader.ReadBytes(count);
          if (points.Length != count) { throw new FormatException(); }

          segment.CreateSegmentBuffer(typeof(Byte), count);
          Marshal.Copy(points, 0, segment.Data, count);
          trace.TraceSegments.Add(segment);
          return trace;
        }
        catch (Exception e)
        {
          // Any failure while reading, a short file included, surfaces as FormatException.
          if (segment != null) segment.Dispose();
          if (e is FormatException) throw;
          throw new FormatException(e.Message, e);
        }
      }
    }
  }
}
