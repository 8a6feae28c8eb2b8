using System;

namespace Logger.Core {
  /// <summary>
  /// Logging frontend class responsible for queueing writes.
  /// </summary>
  public static class Logger {
    
    private static LogQueue loggingQueue = new LogQueue();
    public static void Log( String log, Object[] args) {
      // The args parameter is not used; only the log string is recorded.
      loggingQueue.AddItem( new LogInfo( log ) );
    }
  }

}
