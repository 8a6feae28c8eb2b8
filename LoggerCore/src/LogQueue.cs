/*
 * Buffers formatted LogInfo entries and has a below-normal-priority background thread ship them in
 * batches to a remoting IMessageLogger on localhost, at the port named by the BeaconProfilerPort
 * environment variable. AddItem appends under the lock and signals the event. The worker swaps the
 * buffer for a new one under the same lock and sends it without waiting. Process exit or
 * finalization sets stopping, wakes the worker and joins it.
 */
using System;
using System.Threading;
using Logger.Common;
using System.Text;

namespace Logger.Core {

  /// <summary>
  /// Provides a Queue in which log messages can be added to.
  /// </summary>
  internal class LogQueue {
    private delegate void LogMessageHandler(String log);
    private Thread thread;
    private StringBuilder results = new StringBuilder();
    private AutoResetEvent waitHandle = new AutoResetEvent( false );
    private bool stopping;
    private readonly object locker = new object();
    
    internal LogQueue() {
      this.thread = new Thread( new ThreadStart( Run ) );
      this.thread.Priority = ThreadPriority.BelowNormal;
      this.thread.IsBackground = true;
      this.thread.Start();
      // A background thread lets the program end; at its end the worker sends what is left first.
      AppDomain.CurrentDomain.ProcessExit += delegate( Object sender, EventArgs e ) {
        this.stopping = true;
        this.waitHandle.Set();
        this.thread.Join();
      };
    }
    
    ~LogQueue() {
      this.stopping = true;
      this.waitHandle.Set();
      this.thread.Join();
      this.waitHandle.Close();
    }
    
    internal void AddItem( LogInfo logInfo ) {
      lock(locker) {
        results.AppendLine( logInfo.FormattedCallInfo );
      }
      this.waitHandle.Set();
    }
    
    private void Run() {
      String portNum = Environment.GetEnvironmentVariable( "BeaconProfilerPort" );
      String uri = "tcp://localhost:" + portNum + "/MessageManager.rem";      
      IMessageLogger logger = (IMessageLogger) Activator.GetObject( typeof( IMessageLogger ), uri );
      LogMessageHandler logMessage = new LogMessageHandler(logger.LogMessage);
      
      while( !this.stopping ) {
        StringBuilder toLog;
        lock(locker) {
          toLog = results;
          results = new StringBuilder();
        }
        // An AutoResetEvent stays signaled after a Set made while the worker was sending, so items
        // added then are picked up on the next pass instead of being missed.
        if( toLog.Length == 0 ) {
          this.waitHandle.WaitOne();
          continue;
        }
        
        logMessage.BeginInvoke( toLog.ToString(), null, null );
      }
      lock(locker) {
        // Sends, once, what was added since the last pass.
        if( results.Length > 0 )
          logMessage.BeginInvoke( results.ToString(), null, null );
      }
    }
  }
}
