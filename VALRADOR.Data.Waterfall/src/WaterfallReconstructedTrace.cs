using System;

namespace VALRADOR.Data.Waterfall
{
  /// <summary>
  /// A trace rebuilt from waterfall rows, with the time span of the rows it came from.
  /// </summary>
  public class WaterfallReconstructedTrace : Trace
  {
    /// <summary>
    /// Time of the first row used.
    /// </summary>
    public DateTime BeginTime { get; set; }

    /// <summary>
    /// Time of the last row used.
    /// </summary>
    public DateTime EndTime { get; set; }
  }
}
