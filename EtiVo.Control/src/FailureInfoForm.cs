/*
 * Shows a failure reason in a read-only multi-line box, with its line breaks normalized first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EtiVo.Control
{
	/// <summary>
	/// Shows why a show failed, as the service reported it, in full and selectable.
	/// </summary>
	internal class FailureInfoForm : Form
	{
		private Label label1;
		private TextBox reasonTextbox;
		private Button closeButton;

		internal FailureInfoForm(string failReason)
		{
			InitializeComponent();
			// The service's text may hold bare line feeds; the box breaks lines on CR LF only.
			this.reasonTextbox.Text = (failReason == null) ? "" : failReason.Replace("\r\n", "\n").Replace("\n", "\r\n");
			this.reasonTextbox.Select(0, 0);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.reasonTextbox = new TextBox();
			this.closeButton = new Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new Size(376, 16);
			this.label1.Text = "The show failed for this reason:";
			// 
			// reasonTextbox
			// 
			this.reasonTextbox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.reasonTextbox.Location = new Point(8, 28);
			this.reasonTextbox.Multiline = true;
			this.reasonTextbox.Name = "reasonTextbox";
			this.reasonTextbox.ReadOnly = true;
			this.reasonTextbox.ScrollBars = ScrollBars.Vertical;
			this.reasonTextbox.Size = new Size(376, 160);
			this.reasonTextbox.TabIndex = 1;
			// 
			// closeButton
			// 
			this.closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.closeButton.DialogResult = DialogResult.OK;
			this.closeButton.Location = new Point(296, 196);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new Size(88, 24);
			this.closeButton.TabIndex = 0;
			this.closeButton.Text = "&Close";
			// 
			// FailureInfoForm
			// 
			this.AcceptButton = this.closeButton;
			this.CancelButton = this.closeButton;
			this.ClientSize = new Size(392, 228);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.label1, this.reasonTextbox, this.closeButton });
			this.MinimizeBox = false;
			this.Name = "FailureInfoForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Failure Info";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
