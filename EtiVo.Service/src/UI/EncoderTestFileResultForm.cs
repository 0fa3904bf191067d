/*
 * Shows the path of an encoder's test output and its size when the file exists, plus a button that
 * hands the path to Utils.LaunchLink.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace EtiVo.Service.UI
{
	/// <summary>
	/// Shows the file an encoder made in the source encoding test, and plays it on request.
	/// </summary>
	internal class EncoderTestFileResultForm : System.Windows.Forms.Form
	{
		private string m_file;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox fileTextbox;
		private System.Windows.Forms.Label sizeLabel;
		private System.Windows.Forms.Button playButton;
		private System.Windows.Forms.Button okButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		internal EncoderTestFileResultForm(string file)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Read only when the form loads and when Play is pressed.
			m_file = file;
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
			this.label1 = new System.Windows.Forms.Label();
			this.fileTextbox = new System.Windows.Forms.TextBox();
			this.sizeLabel = new System.Windows.Forms.Label();
			this.playButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(392, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "The test was successful. The encoder made this file:";
			// 
			// fileTextbox
			// 
			this.fileTextbox.Location = new System.Drawing.Point(8, 24);
			this.fileTextbox.Name = "fileTextbox";
			this.fileTextbox.ReadOnly = true;
			this.fileTextbox.Size = new System.Drawing.Size(392, 20);
			this.fileTextbox.TabIndex = 1;
			this.fileTextbox.Text = "";
			// 
			// sizeLabel
			// 
			this.sizeLabel.Location = new System.Drawing.Point(8, 52);
			this.sizeLabel.Name = "sizeLabel";
			this.sizeLabel.Size = new System.Drawing.Size(392, 16);
			this.sizeLabel.TabIndex = 2;
			this.sizeLabel.Text = "";
			// 
			// playButton
			// 
			this.playButton.Location = new System.Drawing.Point(8, 80);
			this.playButton.Name = "playButton";
			this.playButton.Size = new System.Drawing.Size(72, 24);
			this.playButton.TabIndex = 3;
			this.playButton.Text = "&Play";
			this.playButton.Click += new System.EventHandler(this.playButton_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(328, 80);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(72, 24);
			this.okButton.TabIndex = 4;
			this.okButton.Text = "OK";
			// 
			// EncoderTestFileResultForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(410, 112);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.playButton);
			this.Controls.Add(this.sizeLabel);
			this.Controls.Add(this.fileTextbox);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EncoderTestFileResultForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Encoding Test Result";
			this.Load += new System.EventHandler(this.EncoderTestFileResultForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void EncoderTestFileResultForm_Load(object sender, System.EventArgs e)
		{
			Utils.TurnFlat(this);
			// The path is shown even when the file no longer exists.
			this.fileTextbox.Text = m_file;
			FileInfo info = new FileInfo(m_file);
			// A missing file leaves the size line blank. Otherwise N0 groups digits by the current
			// culture, e.g. 1234567 shows as 1,234,567 in English.
			if (info.Exists)
				this.sizeLabel.Text = string.Format(CultureInfo.CurrentCulture, "Size: {0:N0} bytes", info.Length);
		}

		private void playButton_Click(object sender, System.EventArgs e)
		{
			// Any exception from launching is shown as a warning, and the dialog stays open.
			try
			{
				Utils.LaunchLink(m_file);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Could not play " + m_file + ": " + ex.Message, "EtiVo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
}
