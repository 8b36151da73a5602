namespace VALRADOR.Data
{
  /// <summary>
  /// One entry of a signal list: a signal found at a frequency.
  /// </summary>
  public class Signal
  {
    #region Properties

    /// <summary>
    /// Centre frequency in Hz.
    /// </summary>
    public double Frequency { get; set; }

    /// <summary>
    /// Bandwidth in Hz.
    /// </summary>
    public double Bandwidth { get; set; }

    /// <summary>
    /// Amplitude in dBm.
    /// </summary>
    public double Amplitude { get; set; }

    #endregion Properties
  }
}
