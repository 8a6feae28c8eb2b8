/*
 * Hands out TimingInfo timers by key and periodically writes, for each key, the average time, the
 * number of timers and the key as a tab-separated line to CodeTimer.log in the application data
 * folder. The constructor overwrites that file. Every hundredth timer, and the finalizer, trigger
 * a summary of the whole list, so each block counts all earlier timers again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Logger.Core.Diagnostics {
  internal class CodeTimerLogger {
    private List<TimingInfo> timingInfoList = new List<TimingInfo>();
    private String fileName = Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData ), "CodeTimer.log" );
    private StreamWriter writer;
    
    internal CodeTimerLogger() {
      this.writer = new StreamWriter( fileName, false, Encoding.UTF8 );
      // The stream is left to this finalizer, so it cannot be closed before the results are written.
      GC.SuppressFinalize( this.writer.BaseStream );
    }
    ~CodeTimerLogger() {
      this.WriteResults();
      this.writer.Close();
    }    
    
    private void WriteResults() {
      lock( this ) {
        Dictionary<String, TimeSpan> timingInfo   = new Dictionary<String, TimeSpan>();
        Dictionary<String, int> instanceCountInfo = new Dictionary<String, int>();
        foreach( TimingInfo t in timingInfoList ) {
          if( !timingInfo.ContainsKey(t.Key) ) {
            timingInfo.Add( t.Key, new TimeSpan() );
            instanceCountInfo.Add( t.Key, 0 );
          }
          timingInfo[t.Key]        += t.Time;
          instanceCountInfo[t.Key] += 1;
        }
        foreach( String s in timingInfo.Keys ) {
          // Averages total ticks over the count: two A timers of 30 ms and 10 ms give 20 ms, 2, A.
          // Each key present has a count of at least one.
          writer.Write( "{0}\t{1}\t{2}", TimeSpan.FromTicks( timingInfo[s].Ticks / instanceCountInfo[s] ), instanceCountInfo[s], s );
          writer.WriteLine();
        }
        writer.WriteLine();
        this.writer.Flush();
      }
    }
    
    internal TimingInfo GetTimer( string key ) {
      lock( this ) {
        TimingInfo timer = new TimingInfo(key);
        this.timingInfoList.Add(timer);
        if( this.timingInfoList.Count % 100 == 0 )
          WriteResults();
        return timer;
      }
    }
  }
}
