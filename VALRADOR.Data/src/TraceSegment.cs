using System;
using System.Runtime.InteropServices;

namespace VALRADOR.Data
{
  /// <summary>
  /// One run of trace points on its own linear frequency axis. Point i lies at
  /// FrequencySpan.Offset + i * FrequencySpan.Resolution and has the amplitude
  /// AmplitudeSpan.Offset + raw * AmplitudeSpan.Resolution, where raw is element i of the
  /// unmanaged buffer behind <see cref="Data"/>.
  /// </summary>
  public class TraceSegment : IDisposable
  {
    #region Fields

    private IntPtr _data = IntPtr.Zero;
    private Type _elementType;
    private int _count;

    #endregion

    #region Properties

    /// <summary>
    /// Amplitude axis: raw point values map to dB through it.
    /// </summary>
    public SpanProperties AmplitudeSpan { get; set; }

    /// <summary>
    /// Frequency axis in Hz: point index maps to frequency through it.
    /// </summary>
    public SpanProperties FrequencySpan { get; set; }

    /// <summary>
    /// Resolution bandwidth in Hz; Double.NaN when unknown.
    /// </summary>
    public double ResolutionBandwidth { get; set; }

    /// <summary>
    /// Unmanaged buffer holding <see cref="Count"/> elements of <see cref="ElementType"/>;
    /// IntPtr.Zero until <see cref="CreateSegmentBuffer"/> is called.
    /// </summary>
    public IntPtr Data
    {
      get { return _data; }
    }

    /// <summary>
    /// Type of one raw point value (Byte, Single ...).
    /// </summary>
    public Type ElementType
    {
      get { return _elementType; }
    }

    /// <summary>
    /// Number of points.
    /// </summary>
    public int Count
    {
      get { return _count; }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Allocates the unmanaged point buffer, replacing any earlier one.
    /// </summary>
    /// <param name="elementType">Type of one raw point value; must be a blittable value type.</param>
    /// <param name="count">Number of points.</param>
    public void CreateSegmentBuffer(Type elementType, int count)
    {
      FreeBuffer();
      _elementType = elementType;
      _count = count;
      _data = Marshal.AllocHGlobal(Math.Max(1, Marshal.SizeOf(elementType) * count));
    }

    /// <summary>
    /// Frees the point buffer.
    /// </summary>
    public void Dispose()
    {
      FreeBuffer();
      GC.SuppressFinalize(this);
    }

    ~TraceSegment()
    {
      FreeBuffer();
    }

    private void FreeBuffer()
    {
      if (_data != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(_data);
        _data = IntPtr.Zero;
      }
    }

    #endregion Methods
  }
}
