namespace VALRADOR.Data.IO
{
  /// <summary>
  /// Reads one trace file.
  /// </summary>
  public interface ITraceReader
  {
    /// <summary>
    /// Reads the whole file into a trace.
    /// </summary>
    Trace ReadTrace();
  }
}
