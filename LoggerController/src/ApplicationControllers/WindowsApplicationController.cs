/*
 * Starts a program under LoggerProfiler.exe. The profiler is launched with the program's full path
 * and arguments on its command line, and the profiler environment from ControllerBase is added to
 * the child's variables. Stop kills that process if it is still running, so Stop depends on the
 * process that Start stored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Logger.Common;

namespace Logger.Controller.ApplicationControllers {
  /// <summary>
  /// Runs a program under LoggerProfiler.exe.
  /// </summary>
  public class WindowsApplicationController : ControllerBase {
    private String path;
    private String arguments;
    private Process process;

    public WindowsApplicationController(String path, String arguments, Filter[] filters, String logFile) : base( filters, logFile ) {
      this.path = path;
      this.arguments = arguments;
    }

    public String Path {
      get { return this.path; }
    }
    public String Arguments {
      get { return this.arguments; }
    }

    protected internal override void Start(ControllerManager manager) {
      if( !File.Exists( this.path ) )
        throw new LoggerException( "The application \"" + this.path + "\" does not exist." );

      String fullPath = System.IO.Path.GetFullPath( this.path );
      // The full path is quoted so that a path with spaces stays one argument. The user's
      // arguments follow as typed, unquoted.
      ProcessStartInfo info = new ProcessStartInfo( this.ProfilerPath, "\"" + fullPath + "\" " + this.arguments );
      // EnvironmentVariables only reach the child process when UseShellExecute is false.
      info.UseShellExecute = false;
      info.WorkingDirectory = System.IO.Path.GetDirectoryName( fullPath );
      foreach( KeyValuePair<String, String> variable in this.ProfilerEnvironment )
        info.EnvironmentVariables[variable.Key] = variable.Value;
      this.process = Process.Start( info );
    }

    protected internal override void Stop(ControllerManager manager) {
      if( this.process != null && !this.process.HasExited )
        this.process.Kill();
    }
  }
}
