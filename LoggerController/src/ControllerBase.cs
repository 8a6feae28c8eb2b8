using System;
using System.Collections.Generic;
using System.IO;
using Logger.Common;

namespace Logger.Controller {
  /// <summary>
  /// Starts and stops one kind of program under the profiler.
  /// </summary>
  public abstract class ControllerBase {
    private Filter[] filters;
    private String logFile;

    protected ControllerBase(Filter[] filters, String logFile) {
      this.filters = filters;
      this.logFile = logFile;
    }

    protected internal abstract void Start(ControllerManager manager);
    protected internal abstract void Stop(ControllerManager manager);

    /// <summary>
    /// Gets the full path of LoggerProfiler.exe, which lies beside this assembly.
    /// </summary>
    protected String ProfilerPath {
      get { return Path.Combine( Path.GetDirectoryName( typeof(ControllerBase).Assembly.Location ), "LoggerProfiler.exe" ); }
    }

    /// <summary>
    /// Gets the environment that tells the profiler where to send its lines and what to instrument.
    /// </summary>
    protected Dictionary<String, String> ProfilerEnvironment {
      get {
        Dictionary<String, String> environment = new Dictionary<String, String>();
        environment["BeaconProfilerPort"] = MessageListener.Port.ToString();
        String filterText = "";
        if( this.filters != null ) {
          foreach( Filter filter in this.filters )
            filterText += filter.ProfilerFilterText + Environment.NewLine;
        }
        environment["BeaconProfilerFilters"] = filterText;
        if( !String.IsNullOrEmpty( this.logFile ) )
          environment["BeaconProfilerLog"] = Path.GetFullPath( this.logFile );
        return environment;
      }
    }
  }
}
