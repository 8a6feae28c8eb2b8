using System;
using System.Threading;
using System.Diagnostics;

namespace Logger.Core {
  /// <summary>
  /// Creates an object with information about a particular method call.
  /// </summary>
  public class LogInfo {
    /// <summary>
    /// Shared by every instance; incremented only under locker so each call gets a distinct,
    /// increasing sequence number starting at 1.
    /// </summary>
    private static ulong counter    = 0;
    private static Object locker    = new Object();
    /// <summary>
    /// One process-wide clock, so elapsed times from all threads are comparable.
    /// </summary>
    private static Stopwatch stopwatch = Stopwatch.StartNew();
    
    private ulong   index;
    private TimeSpan elapsedTime;
    private int     threadID;
    private String functionXml;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="LogInfo">LogInfo</see> class.
    /// </summary>
    /// <param name="functionXml">The Function XML to write.</param>
    public LogInfo(String functionXml) {
      lock( locker ) {
        this.index = ++counter;
      }
      this.elapsedTime = stopwatch.Elapsed;
      this.threadID    = Thread.CurrentThread.ManagedThreadId;
      this.functionXml = functionXml;
    }
   
    /// <summary>
    /// Gets the formatted call information to be written.
    /// </summary>
    public String FormattedCallInfo {
      // Produces one element per call, e.g.
      // "<log>...<seq>3</seq><time>00:00:01.5000000</time><thrd>7</thrd></log>".
      get { return "<log>" + this.functionXml + "<seq>" + this.index + "</seq><time>" + this.elapsedTime + "</time><thrd>" + this.threadID + "</thrd></log>"; }
    }
  }
}
