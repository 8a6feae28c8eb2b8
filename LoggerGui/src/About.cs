using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Logger.Gui {
  /// <summary>
  /// Shows the program's title, version, copyright, company and description.
  /// </summary>
  public class About : Form {
    private Label labelProductName;
    private Label labelVersion;
    private Label labelCopyright;
    private Label labelCompanyName;
    private TextBox textBoxDescription;
    private Button okButton;

    public About() {
      this.InitializeComponent();
      Assembly assembly = typeof(About).Assembly;
      // Each of these attributes must be on the assembly, because GetCustomAttribute returns null
      // for a missing one.
      this.labelProductName.Text = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute( assembly, typeof(AssemblyTitleAttribute) )).Title;
      this.labelVersion.Text = "Version " + assembly.GetName().Version;
      this.labelCopyright.Text = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute( assembly, typeof(AssemblyCopyrightAttribute) )).Copyright;
      this.labelCompanyName.Text = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute( assembly, typeof(AssemblyCompanyAttribute) )).Company;
      this.textBoxDescription.Text = ((AssemblyDescriptionAttribute)Attribute.GetCustomAttribute( assembly, typeof(AssemblyDescriptionAttribute) )).Description;
    }

    /// <summary>
    /// The labels are added in reverse of their display order: Windows Forms docks the last-added
    /// control outermost, so the product name ends up on top. The description is brought to the
    /// front so that it fills only the space the docked labels and button leave.
    /// </summary>
    private void InitializeComponent() {
      this.labelProductName = new Label();
      this.labelVersion = new Label();
      this.labelCopyright = new Label();
      this.labelCompanyName = new Label();
      this.textBoxDescription = new TextBox();
      this.okButton = new Button();

      this.labelProductName.Name = "labelProductName";
      this.labelVersion.Name = "labelVersion";
      this.labelCopyright.Name = "labelCopyright";
      this.labelCompanyName.Name = "labelCompanyName";
      foreach( Label label in new Label[] { this.labelCompanyName, this.labelCopyright, this.labelVersion, this.labelProductName } ) {
        label.Dock = DockStyle.Top;
        this.Controls.Add( label );
      }

      this.textBoxDescription.Name = "textBoxDescription";
      this.textBoxDescription.Dock = DockStyle.Fill;
      this.textBoxDescription.Multiline = true;
      this.textBoxDescription.ReadOnly = true;
      this.textBoxDescription.ScrollBars = ScrollBars.Vertical;

      this.okButton.Name = "okButton";
      this.okButton.Text = "OK";
      this.okButton.Dock = DockStyle.Bottom;
      this.okButton.Click += delegate { this.Close(); };

      this.Text = "About Logger";
      this.ClientSize = new Size( 400, 260 );
      this.AcceptButton = this.okButton;
      this.Controls.Add( this.textBoxDescription );
      this.Controls.Add( this.okButton );
      this.textBoxDescription.BringToFront();
    }
  }
}
