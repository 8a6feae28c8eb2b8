namespace Logger.Gui {
  /// <summary>
  /// The kinds of program Logger can start.
  /// </summary>
  public enum ApplicationType { WindowsProgram, WebApplication, WindowsService }
}
