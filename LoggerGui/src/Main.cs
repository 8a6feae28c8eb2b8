/*
 * Lets the user pick a kind of program and its target, builds the matching controller and hands it
 * to ControllerManager. The manager's StateChanged event decides which buttons are enabled. Start
 * and Stop are queued with BeginInvoke after the click returns, and their errors are shown in an
 * Alert. A 250 ms timer polls the current ResultList and appends only the lines the list box
 * lacks, so list positions mirror result positions. Closing the window stops a running session.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Logger.Controller;
using Logger.Controller.ApplicationControllers;
using Microsoft.Win32;

namespace Logger.Gui {
  /// <summary>
  /// The window: picks the program, runs it under the profiler and lists its calls as they come.
  /// </summary>
  public class Main : Form {
    private static readonly String[] quickStartGuide = {
      "LOGGER QUICK START GUIDE.",
      "1. Choose the kind of program with the first button: a Windows program, a web application or a Windows service.",
      "2. Type or browse to the program, or pick the service.",
      "3. Options sets the program's arguments and filters what is logged.",
      "4. Run starts the program and lists its method calls as they happen; Run again stops it.",
      "5. Save writes the calls as one XML document."
    };

    private ControllerManager controllerManager = new ControllerManager();
    private ApplicationType currentApplicationType = ApplicationType.WindowsProgram;
    private ToolStrip toolStrip;
    private ToolStripDropDownButton applicationTypeStripDropDownButton;
    private ToolStripComboBox applicationComboBox;
    private ToolStripButton browseButton;
    private ToolStripButton runButton;
    private ToolStripButton autoScrollButton;
    private ToolStripButton saveButton;
    private ToolStripButton optionsButton;
    private ToolStripButton aboutButton;
    private ListBox listBox;
    private Timer timer;

    public Main() {
      this.InitializeComponent();
      this.listBox.Items.AddRange( quickStartGuide );
      this.listBox.SelectedIndex = 0;
      this.controllerManager.StateChanged += this.controllerManager_StateChanged;
      // Also runs the state handler once, so the buttons start out matching the Ready state.
      this.SetApplicationType( ApplicationType.WindowsProgram );
    }

    public ControllerManager ControllerManager {
      get { return this.controllerManager; }
    }
    public ApplicationType CurrentApplicationType {
      get { return this.currentApplicationType; }
    }

    protected override void OnLoad(EventArgs e) {
      base.OnLoad( e );
      try {
        LatestVersionInfo latest = LatestVersionInfo.Find();
        // Shown modeless and owned by this window, so the window stays usable.
        if( latest.IsUpdateNeeded() )
          new Alert( "Logger " + latest.Version + " is out.", "It can be had from " + latest.UpdateUrl ).Show( this );
      } catch( Exception ) {
        // Without the update site the program works as it is.
      }
    }

    protected override void OnFormClosing(FormClosingEventArgs e) {
      this.timer.Stop();
      // Stopping here kills a started program, or restores a service's registry key and restarts
      // the service.
      if( this.controllerManager.CurrentState.IsRunning )
        this.controllerManager.Stop();
      base.OnFormClosing( e );
    }

    private void SetApplicationType(ApplicationType type) {
      this.currentApplicationType = type;
      // A service must be picked from the list, while a program path may be typed.
      this.applicationComboBox.DropDownStyle = type == ApplicationType.WindowsService ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
      this.FillApplicationComboBox();
      this.controllerManager_StateChanged( this, EventArgs.Empty );
    }

    private void FillApplicationComboBox() {
      // The typed or selected text is kept across the refill of the items.
      String text = this.applicationComboBox.Text;
      this.applicationComboBox.Items.Clear();
      if( this.currentApplicationType == ApplicationType.WindowsProgram )
        this.applicationComboBox.Items.AddRange( Configurations.RecentApplicationList );
      if( this.currentApplicationType == ApplicationType.WindowsService ) {
        using( RegistryKey services = Registry.LocalMachine.OpenSubKey( @"SYSTEM\CurrentControlSet\Services" ) ) {
          foreach( String name in services == null ? new String[0] : services.GetSubKeyNames() ) {
            using( RegistryKey service = services.OpenSubKey( name ) ) {
              // Only subkeys with an ImagePath are listed, the value WindowsServiceController
              // reads and wraps.
              if( service.GetValue( "ImagePath" ) != null )
                this.applicationComboBox.Items.Add( name );
            }
          }
        }
      }
      this.applicationComboBox.Text = text;
    }

    private void controllerManager_StateChanged(Object sender, EventArgs e) {
      ControllerState state = this.controllerManager.CurrentState;
      // The flag table: Ready and Stopped are (false, false), Starting is (false, true), Logging
      // is (true, false) and Stopping is (true, true). So stopped is true only for Ready and
      // Stopped.
      bool stopped = !state.IsRunning && !state.IsShortProcess;
      // Only Starting matches. It clears the guide or the last run as a run begins, so the timer
      // refills the list box from index 0 in step with the new ResultList.
      if( state.IsShortProcess && !state.IsRunning )
        this.listBox.Items.Clear();
      this.Text = "Logger - " + state.Message;
      // Run is disabled during Starting and Stopping, and reads Stop while Logging.
      this.runButton.Enabled = !state.IsShortProcess;
      this.runButton.Text = state.IsRunning ? "Stop" : "Run";
      this.saveButton.Enabled = stopped && this.controllerManager.CurrentResult != null;
      this.optionsButton.Enabled = stopped;
      this.applicationTypeStripDropDownButton.Enabled = stopped;
      this.applicationTypeStripDropDownButton.Text = this.currentApplicationType.ToString();
      // A web application has no target to choose, since its controller always uses the W3SVC
      // service.
      this.applicationComboBox.Enabled = stopped && this.currentApplicationType != ApplicationType.WebApplication;
      this.browseButton.Enabled = stopped && this.currentApplicationType == ApplicationType.WindowsProgram;
    }

    private void runButton_Click(Object sender, EventArgs e) {
      if( this.controllerManager.CurrentState.IsRunning ) {
        this.RunLater( this.controllerManager.Stop );
        return;
      }
      String application = this.applicationComboBox.Text;
      // Every run uses Logger.log in the temp folder, passed to the profiler as an absolute path.
      String logFile = Path.Combine( Path.GetTempPath(), "Logger.log" );
      if( this.currentApplicationType == ApplicationType.WindowsProgram ) {
        // The path is recorded before Start, so a path that fails to start still stays in the
        // recent list; the refill then shows it first.
        Configurations.SetRecentUsedApplication( application );
        this.FillApplicationComboBox();
        this.controllerManager.CurrentController = new WindowsApplicationController( application, Configurations.Arguments, Configurations.Filters, logFile );
      } else if( this.currentApplicationType == ApplicationType.WindowsService ) {
        this.controllerManager.CurrentController = new WindowsServiceController( application, Configurations.Filters, logFile );
      } else {
        this.controllerManager.CurrentController = new WebApplicationController( Configurations.Filters, logFile );
      }
      // Queued so that the click handler returns first; the start itself still runs on this form's
      // thread.
      this.RunLater( this.controllerManager.Start );
    }

    /// <summary>
    /// Runs the start or stop on this form's thread once the click is handled; an error goes to
    /// an Alert.
    /// </summary>
    private void RunLater(MethodInvoker action) {
      // The delegate runs later from this form's message loop, where exceptions from Start or Stop
      // are caught and shown.
      this.BeginInvoke( (MethodInvoker)delegate {
        try {
          action();
        } catch( Exception exception ) {
          new Alert( exception.Message, exception.ToString() ).ShowDialog( this );
        }
      } );
    }

    private void timer_Tick(Object sender, EventArgs e) {
      if( this.controllerManager.CurrentResult == null )
        return;
      String[] results = this.controllerManager.CurrentResult.GetRecentResults();
      // The ResultList only grows during a run. Example: with 120 results and 100 items, items 100
      // to 119 are added.
      if( results.Length <= this.listBox.Items.Count )
        return;
      this.listBox.BeginUpdate();
      for( int i = this.listBox.Items.Count; i < results.Length; i++ )
        this.listBox.Items.Add( results[i] );
      if( this.autoScrollButton.Checked )
        this.listBox.TopIndex = this.listBox.Items.Count - 1;
      this.listBox.EndUpdate();
    }

    private void browseButton_Click(Object sender, EventArgs e) {
      using( OpenFileDialog dialog = new OpenFileDialog() ) {
        dialog.Filter = "Programs (*.exe)|*.exe";
        if( dialog.ShowDialog( this ) == DialogResult.OK )
          this.applicationComboBox.Text = dialog.FileName;
      }
    }

    private void saveButton_Click(Object sender, EventArgs e) {
      using( SaveFileDialog dialog = new SaveFileDialog() ) {
        dialog.Filter = "XML files (*.xml)|*.xml";
        // Offers LoggerResults.xml in the user's documents folder as the default.
        dialog.FileName = this.controllerManager.CurrentResult.FileName;
        if( dialog.ShowDialog( this ) == DialogResult.OK )
          this.controllerManager.CurrentResult.SaveAs( dialog.FileName );
      }
    }

    private ToolStripButton AddButton(String name, String text, EventHandler click) {
      ToolStripButton button = new ToolStripButton( text, null, click, name );
      this.toolStrip.Items.Add( button );
      return button;
    }

    private void AddApplicationType(String name, String text, ApplicationType type) {
      // Each menu item captures its own type and passes it to SetApplicationType when clicked.
      this.applicationTypeStripDropDownButton.DropDownItems.Add( text, null, delegate { this.SetApplicationType( type ); } ).Name = "applicationTypeStripDropDownButton_" + name;
    }

    /// <summary>
    /// The list box is added before the tool strip, so the strip docks outermost at the top and the
    /// list fills the rest. The timer is enabled here and ticks in every state.
    /// </summary>
    private void InitializeComponent() {
      this.toolStrip = new ToolStrip();
      this.applicationTypeStripDropDownButton = new ToolStripDropDownButton();
      this.applicationComboBox = new ToolStripComboBox();
      this.listBox = new ListBox();
      this.timer = new Timer();

      this.applicationTypeStripDropDownButton.Name = "applicationTypeStripDropDownButton";
      this.AddApplicationType( "WindowsToolStripItem", "Windows program", ApplicationType.WindowsProgram );
      this.AddApplicationType( "WebToolStripItem", "Web application", ApplicationType.WebApplication );
      this.AddApplicationType( "ServiceToolStripItem", "Windows service", ApplicationType.WindowsService );
      this.toolStrip.Items.Add( this.applicationTypeStripDropDownButton );
      this.applicationComboBox.Name = "applicationComboBox";
      this.applicationComboBox.Size = new Size( 300, 23 );
      this.toolStrip.Items.Add( this.applicationComboBox );
      this.browseButton = this.AddButton( "browseButton", "Browse...", this.browseButton_Click );
      this.runButton = this.AddButton( "runButton", "Run", this.runButton_Click );
      this.autoScrollButton = this.AddButton( "autoScrollButton", "Auto Scroll", null );
      this.autoScrollButton.CheckOnClick = true;
      this.autoScrollButton.Checked = true;
      this.saveButton = this.AddButton( "saveButton", "Save", this.saveButton_Click );
      this.optionsButton = this.AddButton( "optionsButton", "Options", delegate { new Options().ShowDialog( this ); } );
      this.aboutButton = this.AddButton( "aboutButton", "About", delegate { new About().ShowDialog( this ); } );

      this.listBox.Name = "listBox";
      this.listBox.Dock = DockStyle.Fill;
      this.listBox.HorizontalScrollbar = true;
      this.timer.Interval = 250;
      this.timer.Tick += this.timer_Tick;
      this.timer.Enabled = true;

      this.Text = "Logger";
      this.ClientSize = new Size( 900, 500 );
      this.Controls.Add( this.listBox );
      this.Controls.Add( this.toolStrip );
    }
  }
}
