/*
 * Measures elapsed time for a key against one stopwatch shared by all instances. Each Start/Stop
 * span is added to Time, so a timer reused across several pairs accumulates.
 */
using System;

namespace Logger.Core.Diagnostics {
  /// <summary>
  /// Logs the time it takes a method to execute.
  /// </summary>
  public class TimingInfo {
    private static System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
    private TimeSpan? startTime;
    private string key;
    private TimeSpan time;
    
    internal TimingInfo( string key ) { 
      this.key = key;
    }
    
    internal string Key {
      get { return this.key; }
    }
    internal TimeSpan Time {
      get { return this.time; }
    }
    
    public void Start() {
      if( this.startTime.HasValue ) 
        throw new ApplicationException( "Already Started." );
      
      this.startTime = stopwatch.Elapsed;
    }
    public void Stop() {
      TimeSpan t = stopwatch.Elapsed;
      // Calling Stop without a running Start throws, since startTime then has no value.
      this.time += t - this.startTime.Value;
      this.startTime = null;
    }
  }
}
