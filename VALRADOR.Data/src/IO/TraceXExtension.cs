/*
 * Maps the .tracex extension to TraceXReader; GetReader only stores the path, and reading waits
 * for ReadTrace.
 */
namespace VALRADOR.Data.IO
{
  /// <summary>
  /// XML trace files.
  /// </summary>
  public class TraceXExtension : ITraceFileExtension
  {
    public string Extension
    {
      get { return ".tracex"; }
    }

    public ITraceReader GetReader(string file)
    {
      return new TraceXReader(file);
    }
  }
}
