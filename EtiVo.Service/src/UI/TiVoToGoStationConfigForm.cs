using System;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using EtiVo.Service.Management;

namespace EtiVo.Service.UI
{
	/// <summary>
	/// Configures one TiVo To Go source (a TiVo, "station"): the host attribute, a name or an IP
	/// address, with a test that reaches the TiVo the way the source does. The TiVo To Go settings
	/// every source shares (the media access key...) are asked for first when they are missing.
	/// </summary>
	internal class TiVoToGoStationConfigForm : System.Windows.Forms.Form
	{
		private VideoSourceSettings m_settings;
		private bool m_testing = false;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox hostName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button tivoToGoInfoButton;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ListBox testListbox;
		private System.Windows.Forms.Button testButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		internal TiVoToGoStationConfigForm(VideoSourceSettings settings)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_settings = settings;
		}

		/// <summary>
		/// Shows the TiVo To Go information dialog when no media access key is set. OK means the
		/// key is there (now); Cancel that it is still missing.
		/// </summary>
		internal static DialogResult PopDialogIfNoInfo(ConfigWriter writer, Form parent)
		{
			if (HasInfo(writer))
				return DialogResult.OK;

			TiVoToGoInfoConfigForm form = new TiVoToGoInfoConfigForm(writer);
			if (form.ShowDialog(parent) != DialogResult.OK)
				return DialogResult.Cancel;

			return HasInfo(writer) ? DialogResult.OK : DialogResult.Cancel;
		}

		private static bool HasInfo(ConfigWriter writer)
		{
			TiVoToGoInfo info = new TiVoToGoInfo(writer.GetElement("tivoToGo", false), false);
			return !Utils.IsNullOrEmpty(info.Mak.Trim());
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
			this.hostName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.tivoToGoInfoButton = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.testListbox = new System.Windows.Forms.ListBox();
			this.testButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 11);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(104, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "&TiVo name or IP:";
			// 
			// hostName
			// 
			this.hostName.Location = new System.Drawing.Point(112, 8);
			this.hostName.Name = "hostName";
			this.hostName.Size = new System.Drawing.Size(200, 20);
			this.hostName.TabIndex = 1;
			this.hostName.Text = "";
			this.hostName.TextChanged += new System.EventHandler(this.hostName_TextChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(112, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(200, 44);
			this.label2.TabIndex = 2;
			this.label2.Text = "A name is the one the TiVo announces on the network; EtiVo finds its address when it hears it.";
			// 
			// tivoToGoInfoButton
			// 
			this.tivoToGoInfoButton.Location = new System.Drawing.Point(320, 8);
			this.tivoToGoInfoButton.Name = "tivoToGoInfoButton";
			this.tivoToGoInfoButton.Size = new System.Drawing.Size(104, 24);
			this.tivoToGoInfoButton.TabIndex = 3;
			this.tivoToGoInfoButton.Text = "TiVo To Go &Info...";
			this.tivoToGoInfoButton.Click += new System.EventHandler(this.tivoToGoInfoButton_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(168, 16);
			this.label3.TabIndex = 4;
			this.label3.Text = "Test results:";
			// 
			// testListbox
			// 
			this.testListbox.HorizontalScrollbar = true;
			this.testListbox.Location = new System.Drawing.Point(8, 96);
			this.testListbox.Name = "testListbox";
			this.testListbox.Size = new System.Drawing.Size(416, 108);
			this.testListbox.TabIndex = 5;
			this.testListbox.DoubleClick += new System.EventHandler(this.testListbox_DoubleClick);
			// 
			// testButton
			// 
			this.testButton.Location = new System.Drawing.Point(184, 216);
			this.testButton.Name = "testButton";
			this.testButton.Size = new System.Drawing.Size(80, 24);
			this.testButton.TabIndex = 6;
			this.testButton.Text = "T&est";
			this.testButton.Click += new System.EventHandler(this.testButton_Click);
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(272, 216);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(72, 24);
			this.okButton.TabIndex = 7;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(352, 216);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(72, 24);
			this.cancelButton.TabIndex = 8;
			this.cancelButton.Text = "Cancel";
			// 
			// TiVoToGoStationConfigForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(434, 248);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.testButton);
			this.Controls.Add(this.testListbox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.tivoToGoInfoButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.hostName);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TiVoToGoStationConfigForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "TiVo To Go Configuration";
			this.Load += new System.EventHandler(this.TiVoToGoStationConfigForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void TiVoToGoStationConfigForm_Load(object sender, System.EventArgs e)
		{
			Utils.TurnFlat(this);
			this.hostName.Text = m_settings.XmlElement.GetAttribute(TiVoToGoSource.HostAttribute);
			// Setting Text may not raise TextChanged, and OK must start out disabled when the host
			// is empty.
			this.hostName_TextChanged(this.hostName, EventArgs.Empty);
		}

		private void hostName_TextChanged(object sender, System.EventArgs e)
		{
			this.okButton.Enabled = !Utils.IsNullOrEmpty(this.hostName.Text.Trim());
			this.testButton.Enabled = !m_testing && this.okButton.Enabled;
		}

		private void tivoToGoInfoButton_Click(object sender, System.EventArgs e)
		{
			TiVoToGoInfoConfigForm form = new TiVoToGoInfoConfigForm(m_settings.ConfigWriter);
			form.ShowDialog(this);
		}

		/// <summary>
		/// The test runs on a pool thread, as the source's own Test does network calls that may
		/// take up to 20 seconds each. It reports back through AddText and FinalizeTest.
		/// </summary>
		private void testButton_Click(object sender, System.EventArgs e)
		{
			if (PopDialogIfNoInfo(m_settings.ConfigWriter, this) != DialogResult.OK)
				return;

			this.testListbox.Items.Clear();
			m_testing = true;
			this.testButton.Enabled = false;
			ThreadPool.QueueUserWorkItem(new WaitCallback(TestJob), this.hostName.Text.Trim());
		}

		private void TestJob(object o)
		{
			string host = (string)o;
			try
			{
				AddText("Starting test.");
				TiVoToGoInfo info = new TiVoToGoInfo(m_settings.ConfigWriter.GetElement("tivoToGo", false), false);
				TiVoToGoSource source = new TiVoToGoSource(host, info);

				Exception error = null;
				if (source.Test(ref error, new TiVoToGoSource.AddStringMethod(AddText)))
					AddText("The TiVo answered: the source is set up right.");
				else if (error != null)
					AddText("Failed: " + error.Message);
				else
					AddText("Failed.");
			}
			catch (Exception ex)
			{
				AddText("Failed: " + ex.Message);
			}
			finally
			{
				FinalizeTest();
			}
		}

		/// <summary>
		/// Called from the test's pool thread. A form closed in the meantime takes no more text.
		/// </summary>
		private void AddText(string text)
		{
			try
			{
				this.Invoke(new WaitCallback(this.PrivateAddText), new object[] { text });
			}
			catch
			{
			}
		}

		private void PrivateAddText(object o)
		{
			this.testListbox.Items.Add(o);
			this.testListbox.SelectedIndex = this.testListbox.Items.Count - 1;
		}

		private void FinalizeTest()
		{
			try
			{
				this.Invoke(new WaitCallback(this.PrivateFinalizeTest), new object[] { null });
			}
			catch
			{
			}
		}

		private void PrivateFinalizeTest(object o)
		{
			m_testing = false;
			this.hostName_TextChanged(this.hostName, EventArgs.Empty);
			this.PrivateAddText("Tests ended.");
		}

		private void testListbox_DoubleClick(object sender, System.EventArgs e)
		{
			if (this.testListbox.SelectedIndex < 0)
				return;
			MessageBox.Show(this, (string)this.testListbox.Items[this.testListbox.SelectedIndex]);
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			m_settings.XmlElement.SetAttribute(TiVoToGoSource.HostAttribute, this.hostName.Text.Trim());
			// Marks the configuration as changed for the config writer.
			m_settings.ConfigWriter.SetDirty();
			this.DialogResult = DialogResult.OK;
		}
	}
}
