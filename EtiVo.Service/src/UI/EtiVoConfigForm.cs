/*
 * Edits one video source's XML element in a modal dialog. Load copies the element's attributes
 * into the text boxes and fills in the default port. OK checks the port and the show limit before
 * writing anything back, then marks the writer dirty. The time table is edited on a detached copy
 * held in m_timeTable, which only OK puts into the element, so Cancel leaves the element as it
 * was. The OK button stays disabled while the host box is empty or blank.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using EtiVo.Service.Management;

namespace EtiVo.Service.UI
{
	/// <summary>
	/// Configures a source that is another EtiVo service, in the layout EtiVoSource reads:
	/// <c>&lt;source maxCount=""&gt;&lt;etivo host="" port="" password=""/&gt;&lt;web username=""
	/// password=""/&gt;&lt;timeTable&gt;...&lt;/timeTable&gt;&lt;/source&gt;</c>. Nothing is written
	/// until OK.
	/// </summary>
	internal class EtiVoConfigForm : System.Windows.Forms.Form
	{
		private const short DefaultPort = 6969;

		/// <summary>
		/// The source being edited. Its XmlElement is read on Load and written in place on OK, and
		/// its ConfigWriter is shared with the time table editor.
		/// </summary>
		private VideoSourceSettings m_settings;
		/// <summary>
		/// The time table being edited, on a copy of the source's element that OK puts in place.
		/// Null while the time table has not been opened.
		/// </summary>
		private TimeTableSettingsCollection m_timeTable = null;

		private System.Windows.Forms.GroupBox etivoGroup;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox hostTextbox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox portTextbox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox passwordTextbox;
		private System.Windows.Forms.GroupBox webGroup;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox webUserTextbox;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox webPasswordTextbox;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox maxCountTextbox;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Button timeTableButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		internal EtiVoConfigForm(VideoSourceSettings settings)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_settings = settings;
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
			this.etivoGroup = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.hostTextbox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.portTextbox = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.passwordTextbox = new System.Windows.Forms.TextBox();
			this.webGroup = new System.Windows.Forms.GroupBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.webUserTextbox = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.webPasswordTextbox = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.maxCountTextbox = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.timeTableButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.etivoGroup.SuspendLayout();
			this.webGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// etivoGroup
			// 
			this.etivoGroup.Controls.Add(this.passwordTextbox);
			this.etivoGroup.Controls.Add(this.label3);
			this.etivoGroup.Controls.Add(this.portTextbox);
			this.etivoGroup.Controls.Add(this.label2);
			this.etivoGroup.Controls.Add(this.hostTextbox);
			this.etivoGroup.Controls.Add(this.label1);
			this.etivoGroup.Location = new System.Drawing.Point(8, 8);
			this.etivoGroup.Name = "etivoGroup";
			this.etivoGroup.Size = new System.Drawing.Size(344, 104);
			this.etivoGroup.TabIndex = 0;
			this.etivoGroup.TabStop = false;
			this.etivoGroup.Text = "Remote EtiVo";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 23);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "&Host:";
			// 
			// hostTextbox
			// 
			this.hostTextbox.Location = new System.Drawing.Point(96, 20);
			this.hostTextbox.Name = "hostTextbox";
			this.hostTextbox.Size = new System.Drawing.Size(232, 20);
			this.hostTextbox.TabIndex = 1;
			this.hostTextbox.Text = "";
			this.hostTextbox.TextChanged += new System.EventHandler(this.hostTextbox_TextChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 51);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "&Port:";
			// 
			// portTextbox
			// 
			this.portTextbox.Location = new System.Drawing.Point(96, 48);
			this.portTextbox.Name = "portTextbox";
			this.portTextbox.Size = new System.Drawing.Size(56, 20);
			this.portTextbox.TabIndex = 3;
			this.portTextbox.Text = "";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 79);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(88, 16);
			this.label3.TabIndex = 4;
			this.label3.Text = "Pass&word:";
			// 
			// passwordTextbox
			// 
			this.passwordTextbox.Location = new System.Drawing.Point(96, 76);
			this.passwordTextbox.Name = "passwordTextbox";
			this.passwordTextbox.PasswordChar = '*';
			this.passwordTextbox.Size = new System.Drawing.Size(232, 20);
			this.passwordTextbox.TabIndex = 5;
			this.passwordTextbox.Text = "";
			// 
			// webGroup
			// 
			this.webGroup.Controls.Add(this.webPasswordTextbox);
			this.webGroup.Controls.Add(this.label6);
			this.webGroup.Controls.Add(this.webUserTextbox);
			this.webGroup.Controls.Add(this.label5);
			this.webGroup.Controls.Add(this.label4);
			this.webGroup.Location = new System.Drawing.Point(8, 120);
			this.webGroup.Name = "webGroup";
			this.webGroup.Size = new System.Drawing.Size(344, 112);
			this.webGroup.TabIndex = 1;
			this.webGroup.TabStop = false;
			this.webGroup.Text = "Web server login";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 18);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(320, 28);
			this.label4.TabIndex = 0;
			this.label4.Text = "The login of the web server the remote EtiVo's shows are fetched from, if it asks for one.";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 55);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(88, 16);
			this.label5.TabIndex = 1;
			this.label5.Text = "&User name:";
			// 
			// webUserTextbox
			// 
			this.webUserTextbox.Location = new System.Drawing.Point(96, 52);
			this.webUserTextbox.Name = "webUserTextbox";
			this.webUserTextbox.Size = new System.Drawing.Size(232, 20);
			this.webUserTextbox.TabIndex = 2;
			this.webUserTextbox.Text = "";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 83);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(88, 16);
			this.label6.TabIndex = 3;
			this.label6.Text = "P&assword:";
			// 
			// webPasswordTextbox
			// 
			this.webPasswordTextbox.Location = new System.Drawing.Point(96, 80);
			this.webPasswordTextbox.Name = "webPasswordTextbox";
			this.webPasswordTextbox.PasswordChar = '*';
			this.webPasswordTextbox.Size = new System.Drawing.Size(232, 20);
			this.webPasswordTextbox.TabIndex = 4;
			this.webPasswordTextbox.Text = "";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(16, 247);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(144, 16);
			this.label7.TabIndex = 2;
			this.label7.Text = "&Maximum shows to list:";
			// 
			// maxCountTextbox
			// 
			this.maxCountTextbox.Location = new System.Drawing.Point(160, 244);
			this.maxCountTextbox.Name = "maxCountTextbox";
			this.maxCountTextbox.Size = new System.Drawing.Size(56, 20);
			this.maxCountTextbox.TabIndex = 3;
			this.maxCountTextbox.Text = "";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(224, 247);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(128, 16);
			this.label8.TabIndex = 4;
			this.label8.Text = "(empty for no limit)";
			// 
			// timeTableButton
			// 
			this.timeTableButton.Location = new System.Drawing.Point(8, 280);
			this.timeTableButton.Name = "timeTableButton";
			this.timeTableButton.Size = new System.Drawing.Size(88, 24);
			this.timeTableButton.TabIndex = 5;
			this.timeTableButton.Text = "T&ime Table...";
			this.timeTableButton.Click += new System.EventHandler(this.timeTableButton_Click);
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(200, 280);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(72, 24);
			this.okButton.TabIndex = 6;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(280, 280);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(72, 24);
			this.cancelButton.TabIndex = 7;
			this.cancelButton.Text = "Cancel";
			// 
			// EtiVoConfigForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(362, 312);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.timeTableButton);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.maxCountTextbox);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.webGroup);
			this.Controls.Add(this.etivoGroup);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EtiVoConfigForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "EtiVo Source Configuration";
			this.Load += new System.EventHandler(this.EtiVoConfigForm_Load);
			this.etivoGroup.ResumeLayout(false);
			this.webGroup.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void EtiVoConfigForm_Load(object sender, System.EventArgs e)
		{
			Utils.TurnFlat(this);

			XmlElement el = m_settings.XmlElement;
			// A missing maxCount attribute reads as empty, which the form treats as no limit.
			this.maxCountTextbox.Text = el.GetAttribute(EtiVoSource.MaxCountAttribute);

			// The default is shown first and kept unless the etivo element carries a non-empty
			// port.
			this.portTextbox.Text = DefaultPort.ToString(CultureInfo.InvariantCulture);
			XmlElement etivo = (XmlElement)el.SelectSingleNode(EtiVoSource.EtiVoElement);
			if (etivo != null)
			{
				this.hostTextbox.Text = etivo.GetAttribute(EtiVoSource.HostAttribute);
				this.passwordTextbox.Text = etivo.GetAttribute(EtiVoSource.PasswordAttribute);
				string port = etivo.GetAttribute(EtiVoSource.PortAttribute);
				if (!Utils.IsNullOrEmpty(port))
					this.portTextbox.Text = port;
			}

			XmlElement web = (XmlElement)el.SelectSingleNode(EtiVoSource.WebElement);
			if (web != null)
			{
				this.webUserTextbox.Text = web.GetAttribute(EtiVoSource.UserNameAttribute);
				this.webPasswordTextbox.Text = web.GetAttribute(EtiVoSource.PasswordAttribute);
			}

			// Setting Text may not raise TextChanged, and OK must start out disabled when the host
			// is empty.
			this.hostTextbox_TextChanged(this.hostTextbox, EventArgs.Empty);
		}

		private void hostTextbox_TextChanged(object sender, System.EventArgs e)
		{
			// Because the text is trimmed, a host made only of spaces, such as "  ", also disables
			// OK.
			this.okButton.Enabled = !Utils.IsNullOrEmpty(this.hostTextbox.Text.Trim());
		}

		/// <summary>
		/// The time table decides when the source may fetch. TimeTableForm edits the collection it
		/// is given, so a clone is kept to go back to when it is cancelled.
		/// </summary>
		private void timeTableButton_Click(object sender, System.EventArgs e)
		{
			if (m_timeTable == null)
			{
				XmlElement current = (XmlElement)m_settings.XmlElement.SelectSingleNode("timeTable");
				XmlElement copy;
				// The copy is a deep clone, or a new empty element, made from the same document as
				// the source, so that OK can later replace or append it there.
				if (current != null)
					copy = (XmlElement)current.CloneNode(true);
				else
					copy = m_settings.XmlElement.OwnerDocument.CreateElement("timeTable");
				m_timeTable = new TimeTableSettingsCollection(copy, m_settings.ConfigWriter);
			}

			// The backup is taken before every showing, so cancelling drops only that session's
			// edits and keeps accepted edits from earlier sessions.
			TimeTableSettingsCollection backup = m_timeTable.Clone();
			TimeTableForm f = new TimeTableForm(m_timeTable, m_settings.ConfigWriter);
			if (f.ShowDialog(this) == DialogResult.Cancel)
				m_timeTable = backup;
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// The source reads the port as a 16-bit number; anything else falls back to the
			// default, which is shown before closing.
			short port = DefaultPort;
			try
			{
				// Int16.Parse throws on text that is not a number or lies outside -32768 to 32767,
				// and the empty catch keeps the default. For example, "70000" throws and ends as
				// 6969, while "0" or "-5" parse but are replaced by the default below.
				port = Int16.Parse(this.portTextbox.Text.Trim(), CultureInfo.InvariantCulture);
			}
			catch
			{
			}
			if (port <= 0)
				port = DefaultPort;
			// The corrected port is written back to the box before the show limit is checked, so
			// it stays corrected even when OK returns early.
			this.portTextbox.Text = port.ToString(CultureInfo.InvariantCulture);

			// The source parses maxCount as a number and fails to start on anything else.
			string maxCount = this.maxCountTextbox.Text.Trim();
			if (!Utils.IsNullOrEmpty(maxCount))
			{
				int count;
				// Negative counts and text that is not an integer stop here with a warning, before
				// any attribute is written, so a rejected OK leaves the element unchanged. "0"
				// passes.
				if (!int.TryParse(maxCount, NumberStyles.Integer, CultureInfo.InvariantCulture, out count) || count < 0)
				{
					MessageBox.Show(this, "The maximum number of shows must be a positive number, or empty for no limit.", "EtiVo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					this.maxCountTextbox.Select();
					return;
				}
			}

			XmlElement el = m_settings.XmlElement;
			// An empty limit removes the attribute rather than storing an empty value.
			if (Utils.IsNullOrEmpty(maxCount))
				el.RemoveAttribute(EtiVoSource.MaxCountAttribute);
			else
				el.SetAttribute(EtiVoSource.MaxCountAttribute, maxCount);

			XmlElement etivo = Utils.Xml.ForceMoveToElement(el, EtiVoSource.EtiVoElement);
			etivo.SetAttribute(EtiVoSource.HostAttribute, this.hostTextbox.Text.Trim());
			etivo.SetAttribute(EtiVoSource.PortAttribute, port.ToString(CultureInfo.InvariantCulture));
			// Passwords are stored untrimmed, unlike the host.
			etivo.SetAttribute(EtiVoSource.PasswordAttribute, this.passwordTextbox.Text);

			XmlElement web = Utils.Xml.ForceMoveToElement(el, EtiVoSource.WebElement);
			web.SetAttribute(EtiVoSource.UserNameAttribute, this.webUserTextbox.Text);
			web.SetAttribute(EtiVoSource.PasswordAttribute, this.webPasswordTextbox.Text);

			// Null means the time table was never opened, and the element's existing time table is
			// left alone.
			if (m_timeTable != null)
			{
				XmlElement current = (XmlElement)el.SelectSingleNode("timeTable");
				if (current != null)
					el.ReplaceChild(m_timeTable.XmlElement, current);
				else
					el.AppendChild(m_timeTable.XmlElement);
			}

			// Marks the configuration as changed for the config writer.
			m_settings.ConfigWriter.SetDirty();
			this.DialogResult = DialogResult.OK;
		}
	}
}
