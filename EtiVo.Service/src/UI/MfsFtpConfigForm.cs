/*
 * Modal dialog that edits the host, port and passive flag of an MfsFtp video source, kept as
 * attributes on the settings' XmlElement. Load reads the attributes into the controls; OK reads
 * them back through ReadInfo, writes them and marks the configuration dirty. Test runs an
 * MfsFtpTest on a pool thread that reports back through AddText, ShowGenericMessage and
 * FinalizeTest, each of which hands the work to the UI thread with Invoke. The Test button stays
 * disabled from the start of a test until FinalizeTest runs, so only one test runs at a time.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using EnterpriseDT.Net.Ftp;
using System.Threading;
using System.Globalization;

using EtiVo.Service.Management;

namespace EtiVo.Service.UI
{
	internal class MfsFtpConfigForm : Form
	{
		/// <summary>
		/// Values last read from the controls by ReadInfo; both the test and the OK button use
		/// them.
		/// </summary>
		private	string m_hostName;
		private short m_port;
		/// <summary>
		/// The running test, or null when none is running.
		/// </summary>
		private MfsFtpTest m_test;
		private VideoSourceSettings m_settings;
		private bool m_passive;
		/// <summary>
		/// Whether the passive option is shown at all.
		/// </summary>
		private bool m_allowPassive;
		private Label label1;
		private TextBox hostName;
		private Label label2;
		private TextBox portTextbox;
		private Button testButton;
		private ListBox testListbox;
		private Label label3;
		private Button okButton;
		private Button cancelButton;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.CheckBox passiveCheckbox;
		private System.Windows.Forms.Label passiveLabel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MfsFtpConfigForm( VideoSourceSettings settings, bool allowPassive )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_settings = settings;
			m_allowPassive = allowPassive;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( m_test != null )
				{
					// Detaches the test from this form so its worker skips the reports that check
					// for a form.
					m_test.Dispose();
					m_test = null;
				}
				if(components != null)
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MfsFtpConfigForm));
			label1 = new System.Windows.Forms.Label();
			hostName = new System.Windows.Forms.TextBox();
			label2 = new System.Windows.Forms.Label();
			portTextbox = new System.Windows.Forms.TextBox();
			okButton = new System.Windows.Forms.Button();
			cancelButton = new System.Windows.Forms.Button();
			testButton = new System.Windows.Forms.Button();
			testListbox = new System.Windows.Forms.ListBox();
			label3 = new System.Windows.Forms.Label();
			pictureBox1 = new System.Windows.Forms.PictureBox();
			passiveCheckbox = new System.Windows.Forms.CheckBox();
			passiveLabel = new System.Windows.Forms.Label();
			SuspendLayout();
			// 
			// label1
			// 
			label1.Location = new System.Drawing.Point(200, 8);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(96, 16);
			label1.TabIndex = 0;
			label1.Text = "&TiVo Host Name:";
			// 
			// hostName
			// 
			hostName.Location = new System.Drawing.Point(288, 8);
			hostName.Name = "hostName";
			hostName.Size = new System.Drawing.Size(168, 20);
			hostName.TabIndex = 1;
			hostName.Text = "";
			hostName.TextChanged += new System.EventHandler(this.hostName_TextChanged);
			// 
			// label2
			// 
			label2.Location = new System.Drawing.Point(224, 40);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(72, 16);
			label2.TabIndex = 2;
			label2.Text = "MfsFtp &Port:";
			// 
			// portTextbox
			// 
			portTextbox.Location = new System.Drawing.Point(288, 40);
			portTextbox.Name = "portTextbox";
			portTextbox.Size = new System.Drawing.Size(48, 20);
			portTextbox.TabIndex = 3;
			portTextbox.Text = "";
			// 
			// okButton
			// 
			okButton.Location = new System.Drawing.Point(432, 240);
			okButton.Name = "okButton";
			okButton.Size = new System.Drawing.Size(72, 24);
			okButton.TabIndex = 10;
			okButton.Text = "OK";
			okButton.Click += new System.EventHandler(okButton_Click);
			// 
			// cancelButton
			// 
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Location = new System.Drawing.Point(352, 240);
			cancelButton.Name = "cancelButton";
			cancelButton.Size = new System.Drawing.Size(72, 23);
			cancelButton.TabIndex = 9;
			cancelButton.Text = "Cancel";
			cancelButton.Click += new System.EventHandler(cancelButton_Click);
			// 
			// testButton
			// 
			testButton.Location = new System.Drawing.Point(264, 240);
			testButton.Name = "testButton";
			testButton.Size = new System.Drawing.Size(80, 23);
			testButton.TabIndex = 8;
			testButton.Text = "&Test";
			testButton.Click += new System.EventHandler(this.testButton_Click);
			// 
			// testListbox
			// 
			testListbox.Location = new System.Drawing.Point(208, 144);
			testListbox.Name = "testListbox";
			testListbox.Size = new System.Drawing.Size(296, 82);
			testListbox.TabIndex = 7;
			testListbox.DoubleClick += new System.EventHandler(this.testListbox_DoubleClick);
			// 
			// label3
			// 
			label3.Location = new System.Drawing.Point(208, 128);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(168, 16);
			label3.TabIndex = 6;
			label3.Text = "Test results:";
			// 
			// pictureBox1
			// 
			pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			pictureBox1.Location = new System.Drawing.Point(0, 0);
			pictureBox1.Name = "pictureBox1";
			pictureBox1.Size = new System.Drawing.Size(192, 272);
			pictureBox1.TabIndex = 9;
			pictureBox1.TabStop = false;
			// 
			// passiveCheckbox
			// 
			passiveCheckbox.Location = new System.Drawing.Point(216, 72);
			passiveCheckbox.Name = "passiveCheckbox";
			passiveCheckbox.Size = new System.Drawing.Size(288, 16);
			passiveCheckbox.TabIndex = 4;
			passiveCheckbox.Text = "&Connect in passive mode";
			// 
			// passiveLabel
			// 
			passiveLabel.Location = new System.Drawing.Point(240, 88);
			passiveLabel.Name = "passiveLabel";
			passiveLabel.Size = new System.Drawing.Size(264, 40);
			passiveLabel.TabIndex = 0;
			passiveLabel.Text = "Slower but... Using passive mode may work on SP2 without adding exceptions in you" +
				"r firewall. It may also work better with some MfsFtp installations.";
			// 
			// MfsFtpConfigForm
			// 
			AcceptButton = this.okButton;
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			CancelButton = this.cancelButton;
			ClientSize = new System.Drawing.Size(514, 272);
			Controls.Add(this.passiveLabel);
			Controls.Add(this.passiveCheckbox);
			Controls.Add(this.pictureBox1);
			Controls.Add(this.label3);
			Controls.Add(this.testListbox);
			Controls.Add(this.testButton);
			Controls.Add(this.cancelButton);
			Controls.Add(this.okButton);
			Controls.Add(this.portTextbox);
			Controls.Add(this.hostName);
			Controls.Add(this.label2);
			Controls.Add(this.label1);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "MfsFtpConfigForm";
			ShowInTaskbar = false;
			SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "MfsFtp Configuration";
			Load += new System.EventHandler(this.MfsFtpConfigForm_Load);
			ResumeLayout(false);

		}
		#endregion

		private void MfsFtpConfigForm_Load(object sender, System.EventArgs e)
		{
			Utils.TurnFlat( this );
			string port = m_settings.XmlElement.GetAttribute( "port" );
			// GetAttribute gives an empty string for a missing attribute, so a new source starts
			// with port 3105.
			if( Utils.IsNullOrEmpty( port ) )
				port = "3105";
			portTextbox.Text = port;
			string host = m_settings.XmlElement.GetAttribute( "host" );
			this.hostName.Text = host;
			// Called by hand so the OK button state matches the loaded host even when setting Text
			// raised no event.
			this.hostName_TextChanged( this.hostName, EventArgs.Empty );

			passiveCheckbox.Visible = this.m_allowPassive;
			passiveLabel.Visible = this.m_allowPassive;
			string p = m_settings.XmlElement.GetAttribute( "passive" );
			// The flag is stored as bool.ToString(), so only the exact text "True" checks the box;
			// a missing attribute leaves it unchecked.
			passiveCheckbox.Checked = p == true.ToString();
		}


		/// <summary>
		/// Any unparsable or out-of-range port, such as "abc", "0" or "70000", becomes 3105 and is
		/// written back so the box shows the value that will be used.
		/// </summary>
		private void ReadInfo()
		{
			this.m_hostName = hostName.Text;
			this.m_port = 3105;
			try
			{
				short port = Int16.Parse( portTextbox.Text );
				if( port > 0 )
					this.m_port = port;
			}
			catch 
			{
			}
			hostName.Text = this.m_hostName;
			portTextbox.Text = this.m_port.ToString( CultureInfo.InvariantCulture );
			// Read even when the checkbox is hidden, so a stored passive flag survives saving.
			m_passive = this.passiveCheckbox.Checked;
		}

		private void testButton_Click(object sender, System.EventArgs e)
		{
			ReadInfo();
			testListbox.Items.Clear();
			// The test gets copies of the values, so later edits in the dialog do not change a
			// running test.
			m_test = new MfsFtpTest( this, this.m_port, this.m_hostName, this.m_passive );
			m_test.RunTest();
			this.testButton.Enabled = false;
		}

		internal void AddText( string text )
		{
			// Invoke blocks the worker thread until the UI thread has added the line; WaitCallback
			// is only used as a delegate type taking one object.
			this.Invoke( new WaitCallback( this.PrivateAddText ), new object[]{ text } );	
		}

		private void PrivateAddText( object o )
		{
			testListbox.Items.Add( o );
			// Selecting the last entry scrolls the list to the newest line.
			testListbox.SelectedIndex = testListbox.Items.Count -1;
		}

		internal void ShowGenericMessage()
		{
			this.Invoke( new WaitCallback( this.PrivateShowGenericMessage ), new object[] { null } );
		}

		private void PrivateShowGenericMessage( object o )
		{
			MessageBox.Show( this, "Test failed - please make sure that the TiVo you specified has MfsFtp running.\r\n"+
				"Note that errors can also happen because of the following reasons:\r\n"+
				"- Some other software is downloading shows from the TiVo, blocking it.\r\n"+
				"- MfsFtp or EtiVo were having a temporary tproblem.\r\n"+
				"- The show name the test procedure tried downloading had invalid characters in it.\r\n\r\n"+
				"You may want to retry the test a few times to see if it works." );
		}

		internal void FinalizeTest()
		{
			this.Invoke( new WaitCallback( this.PrivateFinalizeTest ), new object[] { null } );
		}

		internal void PrivateFinalizeTest( object o )
		{
			if( m_test != null )
				m_test.Dispose();
			m_test = null;
			this.testButton.Enabled = true;
			this.PrivateAddText( "Tests ended." );
		}

		private void testListbox_DoubleClick(object sender, System.EventArgs e)
		{
			if( testListbox.SelectedIndex < 0 )
				return;
			// Shows the whole line, since long messages may not fit the list's width; every item
			// added is a string.
			MessageBox.Show( this, (string) testListbox.Items[ testListbox.SelectedIndex ] );
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			ReadInfo();
			m_settings.XmlElement.SetAttribute( "port", this.m_port.ToString( CultureInfo.InvariantCulture ) );
			m_settings.XmlElement.SetAttribute( "host", this.m_hostName );
			// Written as "True" or "False", the format Load checks for.
			m_settings.XmlElement.SetAttribute( "passive", this.m_passive.ToString() );
			// Marks the configuration as changed so the new values are saved.
			m_settings.ConfigWriter.SetDirty();
			this.DialogResult = DialogResult.OK;
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void hostName_TextChanged(object sender, System.EventArgs e)
		{
			// A host of only spaces counts as empty and keeps OK disabled.
			this.okButton.Enabled = ! Utils.IsNullOrEmpty( this.hostName.Text.Trim() );
		}
	}
}
