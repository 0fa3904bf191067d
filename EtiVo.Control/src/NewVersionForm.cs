/*
 * Shows the release notes HTML for a newer version in an embedded browser control and lets the
 * user turn off later notices. The constructor stores the HTML and version string, then sets both
 * checkboxes from registry options under "MessageControl". On Load a blank page is opened, and
 * DocumentComplete writes the stored HTML into it. Each checkbox's CheckedChanged handler adds or
 * removes its registry option, so a change is saved as soon as it is made, not when the form
 * closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using mshtml;

using static EtiVo.Lib.SharedUtils;

namespace EtiVo.Control
{
	public class NewVersionForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Body markup, kept until the blank page has loaded; it is wrapped in html and body tags
        /// when written.
        /// </summary>
        private string m_html;
        /// <summary>
        /// Written to the registry as the suppressed version when the first checkbox becomes
        /// checked.
        /// </summary>
        private string m_newVersion;

		private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button closeButton;
        private AxSHDocVw.AxWebBrowser webBrowser;
        private System.Windows.Forms.CheckBox noThisVersionCheckbox;
        private System.Windows.Forms.CheckBox noVersionBaloonsCheckbox;

        public NewVersionForm(string html, string newVersion)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            m_html = html;

            // Appends to the title set by the designer, so version "2.1" gives "New Version
            // Information - 2.1".
            Text += " - " + newVersion;
            m_newVersion = newVersion;

            // Setting Checked here fires CheckedChanged, which writes the same value back to the
            // registry.
            noThisVersionCheckbox.Checked = !StatusUtils.ShouldShowThisVersion(newVersion);

            int checkboxState = 0;
            if (RegistryOptions.TryGetOption("MessageControl", 
                "DontInfomOnNewVersion", ref checkboxState))
            {
                // The box is left unchecked when the option is absent or has any value other than
                // 1.
                noVersionBaloonsCheckbox.Checked = (checkboxState == 1);
            }
        }

        private System.ComponentModel.Container components = null;
    	/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
                    components.Dispose(); 
                }
			}
			base.Dispose(disposing);
		}

        #region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NewVersionForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.closeButton = new System.Windows.Forms.Button();
			this.noThisVersionCheckbox = new System.Windows.Forms.CheckBox();
			this.noVersionBaloonsCheckbox = new System.Windows.Forms.CheckBox();
			this.webBrowser = new AxSHDocVw.AxWebBrowser();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.webBrowser)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.noThisVersionCheckbox,
																				 this.closeButton,
																				 this.noVersionBaloonsCheckbox});
			this.panel1.Location = new System.Drawing.Point(8, 526);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(622, 40);
			this.panel1.TabIndex = 1;
			// 
			// closeButton
			// 
			this.closeButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.closeButton.Location = new System.Drawing.Point(518, 8);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(104, 24);
			this.closeButton.TabIndex = 0;
			this.closeButton.Text = "&Close";
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// noThisVersionCheckbox
			// 
			this.noThisVersionCheckbox.Location = new System.Drawing.Point(8, 0);
			this.noThisVersionCheckbox.Name = "noThisVersionCheckbox";
			this.noThisVersionCheckbox.Size = new System.Drawing.Size(216, 16);
			this.noThisVersionCheckbox.TabIndex = 1;
			this.noThisVersionCheckbox.Text = "Don\'t tell me again about this version.";
			this.noThisVersionCheckbox.CheckedChanged += new System.EventHandler(this.noThisVersionCheckbox_CheckedChanged);
			// 
			// noVersionBaloonsCheckbox
			// 
			this.noVersionBaloonsCheckbox.Location = new System.Drawing.Point(8, 24);
			this.noVersionBaloonsCheckbox.Name = "noVersionBaloonsCheckbox";
			this.noVersionBaloonsCheckbox.Size = new System.Drawing.Size(216, 16);
			this.noVersionBaloonsCheckbox.TabIndex = 1;
			this.noVersionBaloonsCheckbox.Text = "Don\'t show me any updates anymore.";
			this.noVersionBaloonsCheckbox.CheckedChanged += new System.EventHandler(this.noVersionBaloonsCheckbox_CheckedChanged);
			// 
			// webBrowser
			// 
			this.webBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.webBrowser.Enabled = true;
			this.webBrowser.Location = new System.Drawing.Point(8, 8);
			this.webBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("webBrowser.OcxState")));
			this.webBrowser.Size = new System.Drawing.Size(622, 510);
			this.webBrowser.TabIndex = 2;
			this.webBrowser.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.webBrowser_DocumentComplete);
			// 
			// NewVersionForm
			// 
			this.AcceptButton = this.closeButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(640, 574);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.webBrowser,
																		  this.panel1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(384, 352);
			this.Name = "NewVersionForm";
			this.Text = "New Version Information";
			this.Load += new System.EventHandler(this.NewVersionForm_Load);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.webBrowser)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#region Event Handlers

        private void NewVersionForm_Load(object sender, System.EventArgs e)
        {
            Lib.UI.SharedUIUtils.TurnFlat(this);
            
            // The browser must have a document before HTML can be written into it, so a blank page
            // is loaded first and filled in DocumentComplete.
            object dummy = "about:";
            webBrowser.Navigate2(ref dummy);
        }

        private void webBrowser_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
        {
            // The URL arrives as an object; a non-string value becomes null, and String.Compare
            // ranks null below "about:", so nothing is written.
            string url = e.uRL as string;
            // Only the blank page is filled; a document finishing loading for any other URL, such
            // as a link the user follows, is left alone.
            if (String.Compare(url, "about:", true) == 0)
            {
                IHTMLDocument2 doc = (IHTMLDocument2)this.webBrowser.Document;

                // The release notes HTML is inserted as given, with no escaping.
                doc.writeln("<html><body>" + m_html + "</body></html>");
            }
        }

        private void closeButton_Click(object sender, System.EventArgs e)
        {
            Close();   
        }

        private void noThisVersionCheckbox_CheckedChanged(object sender, System.EventArgs e)
        {
            if (noThisVersionCheckbox.Checked)
            {
                // Only one version is stored; suppressing a newer version replaces the one before
                // it.
                RegistryOptions.AddOption("MessageControl", "DontInfromThisVersion", m_newVersion);
            }
            else
            {
                // The stored value is removed whatever version it holds, even one saved from an
                // earlier notice.
                RegistryOptions.RemoveOption("MessageControl", "DontInfromThisVersion");
            }
        }

        private void noVersionBaloonsCheckbox_CheckedChanged(object sender, System.EventArgs e)
        {
            if (noVersionBaloonsCheckbox.Checked)
            {
                // Stored as 1, which is the value the constructor reads back as checked.
                RegistryOptions.AddOption("MessageControl", "DontInfomOnNewVersion", 1);
            }
            else
            {
                // The option is deleted rather than set to 0; the constructor treats a missing
                // option the same as unchecked, so both states read back correctly.
                RegistryOptions.RemoveOption("MessageControl", "DontInfomOnNewVersion");
            }
        }
        #endregion
	}
}
