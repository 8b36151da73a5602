using System;
using System.IO;

namespace VALRADOR.IO
{
  /// <summary>
  /// Logs to a text file, one time-stamped line per message. The file is opened for appending in
  /// the constructor, which throws if it cannot be opened (for example while another program holds
  /// it), and stays open until the logger is disposed.
  /// </summary>
  public class TextLogger : ILogger
  {
    #region Fields

    private StreamWriter _writer;

    #endregion

    #region Constructor

    /// <summary>
    /// Opens (or creates) <paramref name="filePath"/> for appending; other programs may read it.
    /// </summary>
    public TextLogger(string filePath)
    {
      _writer = new StreamWriter(new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.Read));
    }

    #endregion

    #region ILogger

    /// <summary>
    /// Writes the message after the local time and flushes it, so the log is complete if the
    /// program stops.
    /// </summary>
    public void LogMessage(string message)
    {
      lock (_writer)
      {
        _writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message);
        _writer.Flush();
      }
    }

    /// <summary>
    /// Closes the file.
    /// </summary>
    public void Dispose()
    {
      _writer.Dispose();
    }

    #endregion
  }
}
