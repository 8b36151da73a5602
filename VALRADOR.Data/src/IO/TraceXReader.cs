using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace VALRADOR.Data.IO
{
  /// <summary>
  /// Reads XML trace files (.tracex). Layout: a root element Trace holding one Segment element per
  /// segment, with the attributes FrequencyOffset and FrequencyResolution (Hz), AmplitudeOffset and
  /// AmplitudeResolution (dB), optional ResolutionBandwidth (Hz, NaN when absent), and as text the
  /// raw point values separated by white space (amplitude = value * resolution + offset), e.g.
  /// &lt;Trace&gt;&lt;Segment FrequencyOffset="1E6" FrequencyResolution="12207.03125"
  /// AmplitudeOffset="0" AmplitudeResolution="1"&gt;-80 -79.5&lt;/Segment&gt;&lt;/Trace&gt;.
  /// Numbers use the invariant culture. Points are stored as Single.
  /// </summary>
  internal class TraceXReader : ITraceReader
  {
    readonly string file;

    /// <summary>
    /// Creates a reader for an XML trace file.
    /// </summary>
    /// <param name="file">The full filename path.</param>
    public TraceXReader(string file)
    {
      this.file = file;
    }

    /// <summary>
    /// Reads the file.
    /// </summary>
    /// <exception cref="System.IO.FileNotFoundException">The file does not exist.</exception>
    /// <exception cref="System.FormatException">The file did not have the expected format.</exception>
    public Trace ReadTrace()
    {
      if (!File.Exists(file)) { throw new FileNotFoundException(null, file); }

      Trace trace = new Trace();
      try
      {
        XmlDocument document = new XmlDocument();
        document.Load(file);
        if (document.DocumentElement.Name != "Trace") { throw new FormatException(); }

        foreach (XmlElement element in document.DocumentElement.GetElementsByTagName("Segment"))
        {
          string[] values = element.InnerText.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
          float[] points = new float[values.Length];
          for (int i = 0; i < values.Length; i++)
          {
            points[i] = Single.Parse(values[i], CultureInfo.InvariantCulture);
          }

          TraceSegment segment = new TraceSegment
          {
            FrequencySpan = new SpanProperties { Offset = ReadDouble(element, "FrequencyOffset"), Resolution = ReadDouble(element, "FrequencyResolution") },
            AmplitudeSpan = new SpanProperties { Offset = ReadDouble(element, "AmplitudeOffset"), Resolution = ReadDouble(element, "AmplitudeResolution") },
            ResolutionBandwidth = element.HasAttribute("ResolutionBandwidth") ? ReadDouble(element, "ResolutionBandwidth") : Double.NaN
          };
          segment.CreateSegmentBuffer(typeof(Single), points.Length);
          Marshal.Copy(points, 0, segment.Data, points.Length);
          trace.TraceSegments.Add(segment);
        }
      }
      catch (Exception e)
      {
        // Any failure while reading surfaces as FormatException, and no segment buffer is kept.
        foreach (TraceSegment segment in trace.TraceSegments) segment.Dispose();
        if (e is FormatException) throw;
        throw new FormatException(e.Message, e);
      }

      return trace;
    }

    static double ReadDouble(XmlElement element, string name)
    {
      if (!element.HasAttribute(name)) { throw new FormatException(name + " is missing."); }
      return Double.Parse(element.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture);
    }
  }
}
