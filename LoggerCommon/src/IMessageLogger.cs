using System;

namespace Logger.Common {
  /// <summary>
  /// Receives the log lines that a profiled program sends.
  /// </summary>
  public interface IMessageLogger {
    void LogMessage(String log);
  }
}
