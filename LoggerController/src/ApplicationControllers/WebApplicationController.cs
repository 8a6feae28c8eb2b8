using System;
using Logger.Common;

namespace Logger.Controller.ApplicationControllers {
  /// <summary>
  /// Restarts IIS (the W3SVC service) with the profiler environment. Its worker processes are not
  /// started through ImagePath, so that is left alone.
  /// </summary>
  public class WebApplicationController : WindowsServiceController {
    public WebApplicationController(Filter[] filters, String logFile) : base( "W3SVC", false, filters, logFile ) {
    }
  }
}
