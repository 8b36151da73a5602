using System;

namespace VALRADOR.IO
{
  /// <summary>
  /// Writes log messages somewhere; disposing it closes the log.
  /// </summary>
  public interface ILogger : IDisposable
  {
    /// <summary>
    /// Writes one message to the log.
    /// </summary>
    void LogMessage(string message);
  }
}
