/*
 * Runs one logging session. Start opens a fresh ResultList and subscribes it to incoming lines
 * before the controller launches the program, so early lines are kept. Stop stops the controller
 * and then closes the list. Each state change raises StateChanged, which the window uses to
 * refresh its buttons and title.
 */
using System;
using Logger.Common;

namespace Logger.Controller {
  /// <summary>
  /// Starts and stops the current controller and collects its results.
  /// </summary>
  public class ControllerManager {
    private ControllerState currentState = ControllerState.Ready;
    private ControllerBase currentController;
    private ResultList currentResult;

    public event EventHandler StateChanged;

    public ControllerState CurrentState {
      get { return this.currentState; }
    }
    public ControllerBase CurrentController {
      get { return this.currentController; }
      set { this.currentController = value; }
    }
    public ResultList CurrentResult {
      get { return this.currentResult; }
    }

    public void Start() {
      if( this.currentController == null )
        throw new LoggerException( "The CurrentController must be set before starting profiling." );

      this.SetState( ControllerState.Starting );
      // Each run gets a new list, so the previous run's results are dropped here.
      this.currentResult = new ResultList();
      this.currentResult.StartListeningForResults();
      try {
        this.currentController.Start( this );
      } catch {
        // On failure the list is closed and the state set to Stopped before the error goes back to
        // the caller.
        this.currentResult.StopListeningForResults();
        this.SetState( ControllerState.Stopped );
        throw;
      }
      this.SetState( ControllerState.Logging );
    }

    public void Stop() {
      this.SetState( ControllerState.Stopping );
      try {
        if( this.currentController != null )
          this.currentController.Stop( this );
      } finally {
        // Runs in finally, so the list is closed and Stopped is set even when the controller's
        // Stop throws.
        if( this.currentResult != null )
          this.currentResult.StopListeningForResults();
        this.SetState( ControllerState.Stopped );
      }
    }

    private void SetState(ControllerState state) {
      this.currentState = state;
      if( this.StateChanged != null )
        this.StateChanged( this, EventArgs.Empty );
    }
  }
}
