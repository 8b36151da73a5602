namespace VALRADOR.Data.IO
{
  /// <summary>
  /// Peak trace files (older binary format).
  /// </summary>
  public class PeakExtension : ITraceFileExtension
  {
    public string Extension
    {
      get { return ".peak"; }
    }

    public ITraceReader GetReader(string file)
    {
      return new O2TraceReader(file, true);
    }
  }
}
