/*
 * Runs a Windows service under the profiler by editing its key under the registry's Services key.
 * Start saves ImagePath, optionally puts the quoted profiler path in front of it, writes the
 * profiler variables as the multi-string Environment value, then restarts the service. Stop writes
 * the saved ImagePath back, deletes Environment and restarts again, so Stop relies on the
 * imagePath read in Start. If the restart inside Start throws, the key is restored before the
 * error is rethrown.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using Logger.Common;
using Microsoft.Win32;

namespace Logger.Controller.ApplicationControllers {
  /// <summary>
  /// Restarts a Windows service under LoggerProfiler.exe, with the profiler environment in its
  /// registry key.
  /// </summary>
  public class WindowsServiceController : ControllerBase {
    private String serviceName;
    private bool wrapImagePath;
    /// <summary>
    /// The ImagePath as read in Start; RestoreKey writes it back.
    /// </summary>
    private String imagePath;

    public WindowsServiceController(String serviceName, Filter[] filters, String logFile) : this( serviceName, true, filters, logFile ) {
    }

    /// <summary>
    /// wrapImagePath: whether LoggerProfiler.exe is put in front of the service's ImagePath.
    /// </summary>
    protected WindowsServiceController(String serviceName, bool wrapImagePath, Filter[] filters, String logFile) : base( filters, logFile ) {
      this.serviceName = serviceName;
      this.wrapImagePath = wrapImagePath;
    }

    public String ServiceName {
      get { return this.serviceName; }
    }

    protected internal override void Start(ControllerManager manager) {
      using( RegistryKey key = this.OpenServiceKey() ) {
        this.imagePath = (String)key.GetValue( "ImagePath" );
        if( this.wrapImagePath )
          key.SetValue( "ImagePath", "\"" + this.ProfilerPath + "\" " + this.imagePath, RegistryValueKind.ExpandString );
        List<String> environment = new List<String>();
        foreach( KeyValuePair<String, String> variable in this.ProfilerEnvironment )
          environment.Add( variable.Key + "=" + variable.Value );
        // The value holds one NAME=value string per variable and replaces any Environment value
        // already there.
        key.SetValue( "Environment", environment.ToArray(), RegistryValueKind.MultiString );
      }
      try {
        this.Restart();
      } catch {
        this.RestoreKey();
        throw;
      }
    }

    protected internal override void Stop(ControllerManager manager) {
      this.RestoreKey();
      this.Restart();
    }

    private RegistryKey OpenServiceKey() {
      RegistryKey key = Registry.LocalMachine.OpenSubKey( @"SYSTEM\CurrentControlSet\Services\" + this.serviceName, true );
      if( key == null )
        throw new LoggerException( "The service \"" + this.serviceName + "\" was not found." );
      return key;
    }

    private void RestoreKey() {
      using( RegistryKey key = this.OpenServiceKey() ) {
        if( this.wrapImagePath )
          key.SetValue( "ImagePath", this.imagePath, RegistryValueKind.ExpandString );
        // false: no error if the value is already absent.
        key.DeleteValue( "Environment", false );
      }
    }

    private void Restart() {
      using( ServiceController service = new ServiceController( this.serviceName ) ) {
        // Only a running service is stopped first; a stopped one is just started, so it reads the
        // edited key. WaitForStatus has no timeout here and blocks until the state is reached.
        if( service.Status == ServiceControllerStatus.Running ) {
          service.Stop();
          service.WaitForStatus( ServiceControllerStatus.Stopped );
        }
        service.Start();
        service.WaitForStatus( ServiceControllerStatus.Running );
      }
    }
  }
}
