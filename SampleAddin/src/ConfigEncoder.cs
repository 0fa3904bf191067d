/*
 * Shows a fixed message with one OK button that is both AcceptButton and DialogResult.OK, so
 * clicking OK or pressing Enter closes the dialog with OK.
 */
using System.Windows.Forms;

namespace SampleAddin
{
    /// <summary>
    /// The settings dialog of the sample encoder. The sample encoder has no settings, so it only
    /// says so.
    /// </summary>
    public class ConfigEncoder : Form
    {
        private Label messageLabel;
        private Button okButton;

        public ConfigEncoder()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.messageLabel = new Label();
            this.okButton = new Button();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new System.Drawing.Point(12, 12);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(268, 40);
            this.messageLabel.Text = "The Sample Encoder has no settings.";
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(205, 60);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.Text = "OK";
            // 
            // ConfigEncoder
            // 
            this.AcceptButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(292, 95);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigEncoder";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Sample Encoder";
            this.ResumeLayout(false);
        }
    }
}
