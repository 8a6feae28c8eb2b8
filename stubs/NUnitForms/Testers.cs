// Stands in for NUnitForms' testers, which no package registry serves: each tester finds a control,
// tool strip item or drop-down item of a form by name and reads or clicks it.
using System;
using System.Windows.Forms;

namespace NUnit.Extensions.Forms {
  public class Tester<T> where T : class {
    private String name;
    private Form form;

    public Tester(String name, Form form) {
      this.name = name;
      this.form = form;
    }

    public T Properties {
      get {
        Object found = Find( this.name, this.form.Controls );
        if( found == null )
          throw new ArgumentException( "No control named " + this.name + " on " + this.form.Name );
        return (T)found;
      }
    }

    public String Text {
      get {
        Object found = this.Properties;
        return found is Control ? ((Control)found).Text : ((ToolStripItem)found).Text;
      }
    }

    public void Click() {
      ((ToolStripItem)(Object)this.Properties).PerformClick();
    }

    /// <summary>
    /// A duplicate name returns the first control found in this stub, unlike NUnitForms, which
    /// throws when a name is ambiguous.
    /// </summary>
    private static Object Find(String name, Control.ControlCollection controls) {
      foreach( Control control in controls ) {
        Object found = control.Name == name ? control : control is ToolStrip ? Find( name, ((ToolStrip)control).Items ) : Find( name, control.Controls );
        if( found != null )
          return found;
      }
      return null;
    }

    private static Object Find(String name, ToolStripItemCollection items) {
      foreach( ToolStripItem item in items ) {
        Object found = item.Name == name ? item : item is ToolStripDropDownItem ? Find( name, ((ToolStripDropDownItem)item).DropDownItems ) : null;
        if( found != null )
          return found;
      }
      return null;
    }
  }

  public class LabelTester : Tester<Label> {
    public LabelTester(String name, Form form) : base( name, form ) {
    }
  }
  public class TextBoxTester : Tester<TextBox> {
    public TextBoxTester(String name, Form form) : base( name, form ) {
    }
  }
  public class ListBoxTester : Tester<ListBox> {
    public ListBoxTester(String name, Form form) : base( name, form ) {
    }
  }
  public class ToolStripButtonTester : Tester<ToolStripButton> {
    public ToolStripButtonTester(String name, Form form) : base( name, form ) {
    }
  }
  public class ToolStripDropDownButtonTester : Tester<ToolStripDropDownItem> {
    public ToolStripDropDownButtonTester(String name, Form form) : base( name, form ) {
    }
  }
  public class ToolStripComboBoxTester : Tester<ToolStripComboBox> {
    public ToolStripComboBoxTester(String name, Form form) : base( name, form ) {
    }
  }
}
