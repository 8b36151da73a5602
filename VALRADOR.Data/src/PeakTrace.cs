namespace VALRADOR.Data
{
	/// <summary>
	/// Peak trace data
	/// </summary>
  public class PeakTrace : Trace
  {
    #region Fields

    /// <summary>
    /// Stays zero until set; any long value is accepted, negatives included.
    /// </summary>
    private long _sweeps;

    #endregion

    #region Properties

    /// <summary>
    /// How many sweeps
    /// </summary>
    public long Sweeps
    {
      get { return _sweeps; }
      set { _sweeps = value; }
    }

    #endregion Properties
  }
}
