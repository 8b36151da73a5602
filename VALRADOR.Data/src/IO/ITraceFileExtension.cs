namespace VALRADOR.Data.IO
{
  /// <summary>
  /// A trace file type: its extension and the reader for it.
  /// </summary>
  public interface ITraceFileExtension
  {
    /// <summary>
    /// The file extension with its leading dot, e.g. ".peak".
    /// </summary>
    string Extension { get; }

    /// <summary>
    /// Creates a reader for the given file.
    /// </summary>
    ITraceReader GetReader(string file);
  }
}
