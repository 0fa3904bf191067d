/*
 * Shows a fixed About dialog. Its version line is filled from the running assembly when the form
 * is built, and a click on its site link is handed to StatusUtils.GenericLinkClick.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace EtiVo.Control
{
	/// <summary>
	/// The About box: the program's name, version and copyright, and a link to the EtiVo site.
	/// </summary>
	internal class AboutForm : Form
	{
		private Label titleLabel;
		private Label versionLabel;
		private Label copyrightLabel;
		private LinkLabel siteLink;
		private Button okButton;

		internal AboutForm()
		{
			InitializeComponent();
			this.versionLabel.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.titleLabel = new Label();
			this.versionLabel = new Label();
			this.copyrightLabel = new Label();
			this.siteLink = new LinkLabel();
			this.okButton = new Button();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold);
			this.titleLabel.Location = new Point(8, 16);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new Size(264, 24);
			this.titleLabel.Text = "EtiVo";
			this.titleLabel.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// versionLabel
			// 
			this.versionLabel.Location = new Point(8, 48);
			this.versionLabel.Name = "versionLabel";
			this.versionLabel.Size = new Size(264, 16);
			this.versionLabel.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// copyrightLabel
			// 
			this.copyrightLabel.Location = new Point(8, 72);
			this.copyrightLabel.Name = "copyrightLabel";
			this.copyrightLabel.Size = new Size(264, 16);
			this.copyrightLabel.Text = "Copyright: John Doe (c) 2004";
			this.copyrightLabel.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// siteLink
			// 
			this.siteLink.Location = new Point(8, 96);
			this.siteLink.Name = "siteLink";
			this.siteLink.Size = new Size(264, 16);
			this.siteLink.Tag = "http://www.etivo-home.example/etivo";
			this.siteLink.Text = "Visit the EtiVo site.";
			this.siteLink.TextAlign = ContentAlignment.MiddleCenter;
			this.siteLink.LinkClicked += new LinkLabelLinkClickedEventHandler(StatusUtils.GenericLinkClick);
			// 
			// okButton
			// 
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(100, 128);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(80, 24);
			this.okButton.Text = "OK";
			// 
			// AboutForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.okButton;
			this.ClientSize = new Size(280, 164);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.titleLabel, this.versionLabel, this.copyrightLabel, this.siteLink, this.okButton});
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "About EtiVo";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
