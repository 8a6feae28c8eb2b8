/*
 * Runs the Main form in a single-threaded apartment with visual styles.
 */
using System;
using System.Windows.Forms;

namespace Logger.Gui {
  public static class Program {
    [STAThread]
    public static void Main() {
      Application.EnableVisualStyles();
      Application.Run( new Main() );
    }
  }
}
