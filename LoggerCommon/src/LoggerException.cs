using System;

namespace Logger.Common {
  /// <summary>
  /// An error of Logger itself, shown to the user as it is.
  /// </summary>
  [Serializable]
  public class LoggerException : Exception {
    public LoggerException(String message) : base(message) {
    }
  }
}
