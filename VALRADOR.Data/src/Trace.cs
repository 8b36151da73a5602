using System.Collections.ObjectModel;
using System.Linq;

namespace VALRADOR.Data
{
  /// <summary>
  /// Trace data: one or more segments, each on its own frequency axis.
  /// </summary>
  public class Trace
  {
    #region Fields

    private readonly Collection<TraceSegment> _traceSegments = new Collection<TraceSegment>();

    #endregion

    #region Properties

    /// <summary>
    /// The segments of the trace.
    /// </summary>
    public Collection<TraceSegment> TraceSegments
    {
      get { return _traceSegments; }
    }

    /// <summary>
    /// Lowest frequency of all segments in Hz (the first point of the lowest segment); 0 without
    /// segments.
    /// </summary>
    public double MinFrequency
    {
      get
      {
        if (_traceSegments.Count == 0) return 0;
        return _traceSegments.Min(x => x.FrequencySpan.Offset);
      }
    }

    /// <summary>
    /// Highest frequency of all segments in Hz: the end of the last point's bin
    /// (offset + count * resolution), as a waterfall's stop frequency; 0 without segments.
    /// </summary>
    public double MaxFrequency
    {
      get
      {
        if (_traceSegments.Count == 0) return 0;
        return _traceSegments.Max(x => x.FrequencySpan.Offset + x.Count * x.FrequencySpan.Resolution);
      }
    }

    #endregion Properties
  }
}
