/*
 * Shows one failure in a fixed-size dialog. The constructor fills the labels and the read-only
 * details box once. The Help button is shown only when a topic is given, and it hands that topic
 * to UIUtils.ShowHelp.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EtiVo.Service.UI
{
	/// <summary>
	/// Reports a failure the way EtiVo's error log words it: what went wrong, what the user can do
	/// about it, the technical details, and a help page (a topic of UIUtils.ShowHelp) if there is
	/// one.
	/// </summary>
	internal class ErrorReportForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The help topic. It is empty when the three-argument constructor is used, which also
		/// hides the Help button.
		/// </summary>
		private string m_help;

		private System.Windows.Forms.PictureBox iconBox;
		private System.Windows.Forms.Label messageLabel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label actionLabel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox detailsTextbox;
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.Button okButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		internal ErrorReportForm(string message, string action, string details)
			: this(message, action, details, string.Empty)
		{
		}

		internal ErrorReportForm(string message, string action, string details, string help)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_help = help;
			this.messageLabel.Text = message;
			// An empty or null action reads "Unknown.", so the what-you-can-do line is never
			// blank.
			this.actionLabel.Text = Utils.IsNullOrEmpty(action) ? "Unknown." : action;
			this.detailsTextbox.Text = details;
			this.helpButton.Visible = !Utils.IsNullOrEmpty(help);
			this.iconBox.Image = SystemIcons.Error.ToBitmap();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.iconBox = new System.Windows.Forms.PictureBox();
			this.messageLabel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.actionLabel = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.detailsTextbox = new System.Windows.Forms.TextBox();
			this.helpButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// iconBox
			// 
			this.iconBox.Location = new System.Drawing.Point(8, 8);
			this.iconBox.Name = "iconBox";
			this.iconBox.Size = new System.Drawing.Size(32, 32);
			this.iconBox.TabIndex = 0;
			this.iconBox.TabStop = false;
			// 
			// messageLabel
			// 
			this.messageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.messageLabel.Location = new System.Drawing.Point(48, 8);
			this.messageLabel.Name = "messageLabel";
			this.messageLabel.Size = new System.Drawing.Size(392, 48);
			this.messageLabel.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 64);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(432, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "What you can do:";
			// 
			// actionLabel
			// 
			this.actionLabel.Location = new System.Drawing.Point(24, 80);
			this.actionLabel.Name = "actionLabel";
			this.actionLabel.Size = new System.Drawing.Size(416, 40);
			this.actionLabel.TabIndex = 3;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 128);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(432, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "&Details:";
			// 
			// detailsTextbox
			// 
			this.detailsTextbox.Location = new System.Drawing.Point(8, 144);
			this.detailsTextbox.Multiline = true;
			this.detailsTextbox.Name = "detailsTextbox";
			this.detailsTextbox.ReadOnly = true;
			this.detailsTextbox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.detailsTextbox.Size = new System.Drawing.Size(432, 144);
			this.detailsTextbox.TabIndex = 5;
			this.detailsTextbox.Text = "";
			this.detailsTextbox.WordWrap = false;
			// 
			// helpButton
			// 
			this.helpButton.Location = new System.Drawing.Point(8, 296);
			this.helpButton.Name = "helpButton";
			this.helpButton.Size = new System.Drawing.Size(72, 24);
			this.helpButton.TabIndex = 6;
			this.helpButton.Text = "&Help";
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(368, 296);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(72, 24);
			this.okButton.TabIndex = 7;
			this.okButton.Text = "OK";
			// 
			// ErrorReportForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(448, 328);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.detailsTextbox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.actionLabel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.messageLabel);
			this.Controls.Add(this.iconBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ErrorReportForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "EtiVo Error";
			this.Load += new System.EventHandler(this.ErrorReportForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void ErrorReportForm_Load(object sender, System.EventArgs e)
		{
			Utils.TurnFlat(this);
		}

		private void helpButton_Click(object sender, System.EventArgs e)
		{
			// Any failure opening the topic, of whatever exception type, becomes a warning that
			// names the topic, and the report stays open.
			try
			{
				UIUtils.ShowHelp(m_help);
			}
			catch
			{
				MessageBox.Show(this, "Could not open the help page " + m_help + ".", "EtiVo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
}
