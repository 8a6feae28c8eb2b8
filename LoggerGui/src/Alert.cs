/*
 * Error box with a fixed-height message at the top, read-only scrollable details filling the rest,
 * and an OK button that closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Logger.Gui {
  /// <summary>
  /// Shows an error: a short message, and the details below it.
  /// </summary>
  public class Alert : Form {
    private Label messageLabel;
    private TextBox extendedMessageTextBox;
    private Button okButton;

    public Alert(String message, String extendedMessage) {
      this.InitializeComponent();
      this.messageLabel.Text = message;
      this.extendedMessageTextBox.Text = extendedMessage;
    }

    private void InitializeComponent() {
      this.messageLabel = new Label();
      this.extendedMessageTextBox = new TextBox();
      this.okButton = new Button();

      this.messageLabel.Name = "messageLabel";
      this.messageLabel.Dock = DockStyle.Top;
      this.messageLabel.Height = 40;

      this.extendedMessageTextBox.Name = "extendedMessageTextBox";
      this.extendedMessageTextBox.Dock = DockStyle.Fill;
      this.extendedMessageTextBox.Multiline = true;
      this.extendedMessageTextBox.ReadOnly = true;
      this.extendedMessageTextBox.ScrollBars = ScrollBars.Both;

      this.okButton.Name = "okButton";
      this.okButton.Text = "OK";
      this.okButton.Dock = DockStyle.Bottom;
      this.okButton.Click += delegate { this.Close(); };

      this.Text = "Logger";
      this.ClientSize = new Size( 480, 240 );
      this.AcceptButton = this.okButton;
      this.Controls.Add( this.extendedMessageTextBox );
      this.Controls.Add( this.messageLabel );
      this.Controls.Add( this.okButton );
    }
  }
}
