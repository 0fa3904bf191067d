/*
 * Load reads the tivoToGo element through the ConfigWriter into a TiVoToGoInfo and copies its MAK,
 * password and two flags into the controls. OK fetches the same element and passes each control's
 * value to Utils.Xml.CreateChildIfMissing under the matching TiVoToGoInfo element name, then calls
 * SetDirty and closes the dialog with OK. Cancel and Esc close the dialog without any handler
 * running, so the writer is not touched.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using EtiVo.Service.Management;

namespace EtiVo.Service.UI
{
	/// <summary>
	/// Edits the TiVo To Go settings every TiVo To Go source shares, the attributes of
	/// <c>&lt;tivoToGo mak="" password="" transcode="" turnToMP2=""/&gt;</c> (see TiVoToGoInfo). OK
	/// writes them into the configuration and marks it changed; Cancel leaves it alone.
	/// </summary>
	internal class TiVoToGoInfoConfigForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Load and OK both go through this writer; it is passed in by the caller, and Dispose here
		/// never releases it.
		/// </summary>
		private ConfigWriter m_writer;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox makTextbox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox passwordTextbox;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox transcodeCheckbox;
		private System.Windows.Forms.CheckBox turnToMP2Checkbox;
		/// <summary>
		/// OK is also the form's AcceptButton, so Enter runs okButton_Click. The button has no
		/// DialogResult of its own, so the form closes only when that handler sets one.
		/// </summary>
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		internal TiVoToGoInfoConfigForm(ConfigWriter writer)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_writer = writer;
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
			this.makTextbox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.passwordTextbox = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.transcodeCheckbox = new System.Windows.Forms.CheckBox();
			this.turnToMP2Checkbox = new System.Windows.Forms.CheckBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 11);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(128, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "&Media Access Key:";
			// 
			// makTextbox
			// 
			this.makTextbox.Location = new System.Drawing.Point(136, 8);
			this.makTextbox.Name = "makTextbox";
			this.makTextbox.Size = new System.Drawing.Size(216, 20);
			this.makTextbox.TabIndex = 1;
			this.makTextbox.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(136, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(216, 40);
			this.label2.TabIndex = 2;
			this.label2.Text = "The media access key of your TiVo account. EtiVo logs in to your TiVos with it.";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 83);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(128, 16);
			this.label3.TabIndex = 3;
			this.label3.Text = "TiVo Desktop &password:";
			// 
			// passwordTextbox
			// 
			this.passwordTextbox.Location = new System.Drawing.Point(136, 80);
			this.passwordTextbox.Name = "passwordTextbox";
			this.passwordTextbox.PasswordChar = '*';
			this.passwordTextbox.Size = new System.Drawing.Size(216, 20);
			this.passwordTextbox.TabIndex = 4;
			this.passwordTextbox.Text = "";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(136, 104);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(216, 40);
			this.label4.TabIndex = 5;
			this.label4.Text = "EtiVo gives it to the TiVo Desktop decoder when it asks for it while shows are decoded.";
			// 
			// transcodeCheckbox
			// 
			this.transcodeCheckbox.Location = new System.Drawing.Point(8, 152);
			this.transcodeCheckbox.Name = "transcodeCheckbox";
			this.transcodeCheckbox.Size = new System.Drawing.Size(344, 16);
			this.transcodeCheckbox.TabIndex = 6;
			this.transcodeCheckbox.Text = "&Transcode the shows fetched through TiVo To Go";
			// 
			// turnToMP2Checkbox
			// 
			this.turnToMP2Checkbox.Location = new System.Drawing.Point(8, 176);
			this.turnToMP2Checkbox.Name = "turnToMP2Checkbox";
			this.turnToMP2Checkbox.Size = new System.Drawing.Size(344, 16);
			this.turnToMP2Checkbox.TabIndex = 7;
			this.turnToMP2Checkbox.Text = "T&urn the shows into MPEG-2 (the fetched files are not kept)";
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(200, 208);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(72, 24);
			this.okButton.TabIndex = 8;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(280, 208);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(72, 24);
			this.cancelButton.TabIndex = 9;
			this.cancelButton.Text = "Cancel";
			// 
			// TiVoToGoInfoConfigForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(362, 240);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.turnToMP2Checkbox);
			this.Controls.Add(this.transcodeCheckbox);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.passwordTextbox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.makTextbox);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TiVoToGoInfoConfigForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "TiVo To Go Information";
			this.Load += new System.EventHandler(this.TiVoToGoInfoConfigForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void TiVoToGoInfoConfigForm_Load(object sender, System.EventArgs e)
		{
			Utils.TurnFlat(this);

			// Read afresh (not cached), so edits made since the configuration was loaded show.
			TiVoToGoInfo info = new TiVoToGoInfo(m_writer.GetElement("tivoToGo", false), false);
			this.makTextbox.Text = info.Mak;
			this.passwordTextbox.Text = info.Password;
			this.transcodeCheckbox.Checked = info.Transcode;
			this.turnToMP2Checkbox.Checked = info.TurnToMP2;
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			XmlElement el = m_writer.GetElement("tivoToGo", true);
			// The MAK is trimmed, but the password is stored exactly as typed, spaces included.
			Utils.Xml.CreateChildIfMissing(el, TiVoToGoInfo.MakElement, this.makTextbox.Text.Trim());
			Utils.Xml.CreateChildIfMissing(el, TiVoToGoInfo.PasswordElement, this.passwordTextbox.Text);
			// "True" or "False", the strings TiVoToGoInfo compares against.
			Utils.Xml.CreateChildIfMissing(el, TiVoToGoInfo.TranscodeElement, this.transcodeCheckbox.Checked.ToString());
			Utils.Xml.CreateChildIfMissing(el, TiVoToGoInfo.TurnToMP2Element, this.turnToMP2Checkbox.Checked.ToString());
			// The configuration is marked changed only after all four values are written; setting
			// DialogResult then closes the modal dialog.
			m_writer.SetDirty();
			this.DialogResult = DialogResult.OK;
		}
	}
}
