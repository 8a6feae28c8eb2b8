/*
 * Loads the program arguments and the filter list from Configurations and lets the user build
 * filters from a name box and three combo boxes of enum values. It writes both back to
 * Configurations only on OK; Cancel closes without saving. The list box shows each Filter as a
 * sentence through its Format event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Logger.Common;

namespace Logger.Gui {
  /// <summary>
  /// Edits the program's arguments and the filters of what is logged.
  /// </summary>
  public class Options : Form {
    private Label argumentsLabel;
    private TextBox argumentsTextBox;
    private FlowLayoutPanel filterPanel;
    private TextBox nameTextBox;
    private ComboBox onComboBox;
    private ComboBox matchComboBox;
    private ComboBox inclusionComboBox;
    private ListBox filterListBox;

    public Options() {
      this.InitializeComponent();
      this.argumentsTextBox.Text = Configurations.Arguments;
      this.filterListBox.Items.AddRange( Configurations.Filters );
    }

    private void addButton_Click(Object sender, EventArgs e) {
      // AddEnumComboBox selects index 0 in every combo box, so each cast finds a boxed enum value;
      // empty and duplicate names are added as typed.
      this.filterListBox.Items.Add( new Filter( this.nameTextBox.Text, (FilterOnType)this.onComboBox.SelectedItem, (FilterMatchType)this.matchComboBox.SelectedItem, (FilterInclusionType)this.inclusionComboBox.SelectedItem ) );
    }

    private void removeButton_Click(Object sender, EventArgs e) {
      // With nothing selected SelectedIndex is -1, which RemoveAt would reject.
      if( this.filterListBox.SelectedIndex >= 0 )
        this.filterListBox.Items.RemoveAt( this.filterListBox.SelectedIndex );
    }

    private void okButton_Click(Object sender, EventArgs e) {
      Configurations.Arguments = this.argumentsTextBox.Text;
      Filter[] filters = new Filter[this.filterListBox.Items.Count];
      // The copy keeps the list's order, which matters because the first matching filter decides.
      this.filterListBox.Items.CopyTo( filters, 0 );
      Configurations.Filters = filters;
      this.Close();
    }

    private void filterListBox_Format(Object sender, ListControlConvertEventArgs e) {
      Filter filter = (Filter)e.ListItem;
      // For example: "Allow when the Name is a ExactMatch of:
      // TestApplication.Program.GenericList".
      e.Value = filter.FilterInclusionType + " when the " + filter.FilterOnType + " is a " + filter.FilterMatchType + " of: " + filter.Name;
    }

    private ComboBox AddEnumComboBox(Type type) {
      ComboBox comboBox = new ComboBox();
      comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      foreach( Object value in Enum.GetValues( type ) )
        comboBox.Items.Add( value );
      comboBox.SelectedIndex = 0;
      this.filterPanel.Controls.Add( comboBox );
      return comboBox;
    }

    private void AddButton(Control parent, String text, EventHandler click, DockStyle dock) {
      Button button = new Button();
      button.Text = text;
      button.Dock = dock;
      button.Click += click;
      parent.Controls.Add( button );
    }

    /// <summary>
    /// WinForms docks the control added last outermost. So the label ends at the top, then the
    /// arguments box and the filter panel, and the list fills the rest. Of the two bottom buttons,
    /// Cancel lies below OK.
    /// </summary>
    private void InitializeComponent() {
      this.argumentsLabel = new Label();
      this.argumentsTextBox = new TextBox();
      this.filterPanel = new FlowLayoutPanel();
      this.nameTextBox = new TextBox();
      this.filterListBox = new ListBox();

      this.filterListBox.Name = "filterListBox";
      this.filterListBox.Dock = DockStyle.Fill;
      this.filterListBox.FormattingEnabled = true;
      this.filterListBox.Format += this.filterListBox_Format;
      this.Controls.Add( this.filterListBox );

      this.filterPanel.Dock = DockStyle.Top;
      this.filterPanel.AutoSize = true;
      this.nameTextBox.Name = "nameTextBox";
      this.nameTextBox.Width = 220;
      this.filterPanel.Controls.Add( this.nameTextBox );
      this.onComboBox = this.AddEnumComboBox( typeof(FilterOnType) );
      this.matchComboBox = this.AddEnumComboBox( typeof(FilterMatchType) );
      this.inclusionComboBox = this.AddEnumComboBox( typeof(FilterInclusionType) );
      this.AddButton( this.filterPanel, "Add", this.addButton_Click, DockStyle.None );
      this.AddButton( this.filterPanel, "Remove", this.removeButton_Click, DockStyle.None );
      this.Controls.Add( this.filterPanel );

      this.argumentsTextBox.Name = "argumentsTextBox";
      this.argumentsTextBox.Dock = DockStyle.Top;
      this.Controls.Add( this.argumentsTextBox );
      this.argumentsLabel.Text = "Arguments of the program; below, the filters: the first that matches a method decides.";
      this.argumentsLabel.Dock = DockStyle.Top;
      this.Controls.Add( this.argumentsLabel );

      this.AddButton( this, "OK", this.okButton_Click, DockStyle.Bottom );
      this.AddButton( this, "Cancel", delegate { this.Close(); }, DockStyle.Bottom );
      this.Text = "Options";
      this.ClientSize = new Size( 640, 300 );
    }
  }
}
