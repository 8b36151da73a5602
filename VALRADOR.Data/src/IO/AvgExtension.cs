namespace VALRADOR.Data.IO
{
  /// <summary>
  /// Average trace files (older binary format).
  /// </summary>
  public class AvgExtension : ITraceFileExtension
  {
    public string Extension
    {
      get { return ".avg"; }
    }

    public ITraceReader GetReader(string file)
    {
      return new O2TraceReader(file, false);
    }
  }
}
