namespace VALRADOR.Data
{
  /// <summary>
  /// A linear axis: value i of the axis is <see cref="Offset"/> + i * <see cref="Resolution"/>.
  /// </summary>
  public class SpanProperties
  {
    #region Properties

    /// <summary>
    /// Value of the first point (Hz for a frequency axis, dB for an amplitude axis).
    /// </summary>
    public double Offset { get; set; }

    /// <summary>
    /// Step between two neighbouring points, in the same unit as the offset.
    /// </summary>
    public double Resolution { get; set; }

    #endregion Properties
  }
}
