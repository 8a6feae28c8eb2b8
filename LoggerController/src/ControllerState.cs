using System;

namespace Logger.Controller {
  /// <summary>
  /// One step of a logging run, as the window shows it.
  /// </summary>
  public class ControllerState {
    internal static readonly ControllerState Ready    = new ControllerState( "Logger Ready.", false, false );
    internal static readonly ControllerState Starting = new ControllerState( "Starting...", false, true );
    internal static readonly ControllerState Logging  = new ControllerState( "Logging...", true, false );
    internal static readonly ControllerState Stopping = new ControllerState( "Stopping...", true, true );
    internal static readonly ControllerState Stopped  = new ControllerState( "Logging Stopped.", false, false );

    private String message;
    private bool isRunning;
    private bool isShortProcess;

    private ControllerState(String message, bool isRunning, bool isShortProcess) {
      this.message = message;
      this.isRunning = isRunning;
      this.isShortProcess = isShortProcess;
    }

    public String Message {
      get { return this.message; }
    }
    public bool IsRunning {
      get { return this.isRunning; }
    }
    /// <summary>
    /// Gets whether the state only lasts while starting or stopping.
    /// </summary>
    public bool IsShortProcess {
      get { return this.isShortProcess; }
    }
  }
}
