/*
 * Dialog that reports the encoder in use and lets the user check whether its COM component can be
 * created, opening the download site when it cannot. Test is static, so it can be called without
 * showing the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EtiVo.Service.UI
{
	/// <summary>
	/// Summary description for WMV9EncoderSettings.
	/// </summary>
	public class WMV9EncoderSettings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button testButton;
		private System.Windows.Forms.LinkLabel wmeLink;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public WMV9EncoderSettings()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WMV9EncoderSettings));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.testButton = new System.Windows.Forms.Button();
			this.wmeLink = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(424, 104);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 120);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(232, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "EtiVo is using Windows Media Encoder 9.0";
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(328, 192);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(88, 24);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// testButton
			// 
			this.testButton.Location = new System.Drawing.Point(232, 192);
			this.testButton.Name = "testButton";
			this.testButton.Size = new System.Drawing.Size(88, 24);
			this.testButton.TabIndex = 3;
			this.testButton.Text = "&Test";
			this.testButton.Click += new System.EventHandler(this.testButton_Click);
			// 
			// wmeLink
			// 
			this.wmeLink.Location = new System.Drawing.Point(40, 144);
			this.wmeLink.Name = "wmeLink";
			this.wmeLink.Size = new System.Drawing.Size(160, 16);
			this.wmeLink.TabIndex = 4;
			this.wmeLink.TabStop = true;
			this.wmeLink.Text = "Windows Media Encoder site";
			this.wmeLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.wmeLink_LinkClicked);
			// 
			// WMV9EncoderSettings
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(424, 224);
			this.Controls.Add(this.wmeLink);
			this.Controls.Add(this.testButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WMV9EncoderSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Windows Media Encoder 9";
			this.Load += new System.EventHandler(this.WMV9EncoderSettings_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult on a modal form closes it and makes ShowDialog return OK.
			this.DialogResult = DialogResult.OK;
		}

		private void WMV9EncoderSettings_Load(object sender, System.EventArgs e)
		{
			Utils.TurnFlat(this);
		}

		internal static bool Test()
		{
			try
			{
				// Creating the COM class is the whole test. Success means the component could be
				// instantiated, while any exception, such as one from a missing registration,
				// gives false. The instance is not used afterwards.
				WMEncoderLib.WMEncoder we = new WMEncoderLib.WMEncoderClass();
				
				return true;
			}
			catch
			{
				return false;
			}
		}

		private void testButton_Click(object sender, System.EventArgs e)
		{
			if (!Test())
			{
				MessageBox.Show(this, "Could not find Windows Media Encoder on this computer. You need to install it.",
					"Test results",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Opens the download page straight after the error by reusing the link handler,
				// which ignores its arguments, so null is passed.
				wmeLink_LinkClicked(wmeLink, null);
				return;
			}

			MessageBox.Show(this, "Windows Media Encoder seems to be properly installed.",
				"Test results",
				MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void wmeLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.ProcessStartInfo si = new System.Diagnostics.ProcessStartInfo("http://www.microsoft.com/windows/windowsmedia/9series/encoder/default.aspx");
			// Starts the URL through the shell, which opens it in the default browser.
			System.Diagnostics.Process.Start(si);
		}
	}
}
