/*
 * Offers two diagnostic runs from the configuration UI. SourceEncodingTestForm lists every type
 * marked with SourceEncoderTestAttribute in the loaded assemblies. The chosen test yields a local
 * source file, the user picks an encoder profile, and an Encoder transcodes it while
 * TestProgressForEncoder feeds a progress dialog. TestEtiVoServer, also a TestBaseClass, starts
 * EtiVoSrv.exe first in console mode and then as a service, connects to each and maps its
 * initialization progress onto items 0 to 100. Failures travel as TestEtiVoServerException, which
 * can also be rebuilt from the server's XML error log.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using EtiVo.Service.Management;
using System.IO;
using EtiVo.Service.Addin;
using System.Xml;

namespace EtiVo.Service.UI
{
	/// <summary>
	/// Summary description for SourceEncodingTest.
	/// </summary>
	public class SourceEncodingTestForm : System.Windows.Forms.Form
	{

		#region Private Members

		/// <summary>
		/// Loaded once in the constructor and searched by the Load handler for test types.
		/// </summary>
		private AssemblyManager m_manager;
		/// <summary>
		/// Supplies the encoder method settings and is passed on to the profile picker.
		/// </summary>
		private ConfigWriter	m_writer;

		#endregion

		#region Designer Members

		private System.Windows.Forms.ColumnHeader sourceColumn;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView testListView;
		private System.Windows.Forms.TextBox descriptionTextBox;
		private System.Windows.Forms.Button testButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="writer">Holds the configuration during the EtiVo configuration. </param>
		public SourceEncodingTestForm(ConfigWriter writer) {
			InitializeComponent();
			m_writer = writer;
			m_manager = new AssemblyManager();
			// Assemblies must be loaded here, before the Load handler searches them for test
			// types.
			m_manager.LoadAssemblies();
		}

		#endregion

		#region Protected and Private Event Handlers

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SourceEncodingTestForm));
			this.testListView = new System.Windows.Forms.ListView();
			this.sourceColumn = new System.Windows.Forms.ColumnHeader();
			this.descriptionTextBox = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.testButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// testListView
			// 
			this.testListView.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.testListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						   this.sourceColumn});
			this.testListView.FullRowSelect = true;
			this.testListView.GridLines = true;
			this.testListView.Location = new System.Drawing.Point(8, 32);
			this.testListView.MultiSelect = false;
			this.testListView.Name = "testListView";
			this.testListView.Size = new System.Drawing.Size(326, 168);
			this.testListView.TabIndex = 0;
			this.testListView.View = System.Windows.Forms.View.Details;
			this.testListView.DoubleClick += new System.EventHandler(this.testListView_DoubleClick);
			this.testListView.SelectedIndexChanged += new System.EventHandler(this.testListView_SelectedIndexChanged);
			// 
			// sourceColumn
			// 
			this.sourceColumn.Text = "Test Source";
			this.sourceColumn.Width = 299;
			// 
			// descriptionTextBox
			// 
			this.descriptionTextBox.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.descriptionTextBox.Location = new System.Drawing.Point(8, 210);
			this.descriptionTextBox.Multiline = true;
			this.descriptionTextBox.Name = "descriptionTextBox";
			this.descriptionTextBox.ReadOnly = true;
			this.descriptionTextBox.Size = new System.Drawing.Size(326, 48);
			this.descriptionTextBox.TabIndex = 1;
			this.descriptionTextBox.Text = "";
			// 
			// button1
			// 
			this.button1.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button1.Location = new System.Drawing.Point(254, 266);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(80, 24);
			this.button1.TabIndex = 2;
			this.button1.Text = "&Close";
			// 
			// testButton
			// 
			this.testButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.testButton.Enabled = false;
			this.testButton.Location = new System.Drawing.Point(166, 266);
			this.testButton.Name = "testButton";
			this.testButton.Size = new System.Drawing.Size(80, 24);
			this.testButton.TabIndex = 3;
			this.testButton.Text = "&Test";
			this.testButton.Click += new System.EventHandler(this.testButton_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(328, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "Choose the source you want to test:";
			// 
			// SourceEncodingTestForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(342, 296);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.testButton);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.descriptionTextBox);
			this.Controls.Add(this.testListView);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(350, 330);
			this.Name = "SourceEncodingTestForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Source Encoding Test";
			this.Load += new System.EventHandler(this.SourceEncodingTest_Load);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Event handler for load.
		/// </summary>
		private void SourceEncodingTest_Load(object sender, System.EventArgs e) {
			// Each list item keeps its attribute and type in Tag through TestInfo, so later
			// handlers need no second reflection lookup.
			Type[] types = m_manager.GetTypesByAttribute(typeof(SourceEncoderTestAttribute));
			foreach(Type t in types) {
				SourceEncoderTestAttribute att = (SourceEncoderTestAttribute)Attribute.GetCustomAttribute(t, typeof(SourceEncoderTestAttribute), true);
				ListViewItem item = new ListViewItem(att.Name);
				item.Tag = new TestInfo(att, t);
				testListView.Items.Add(item);
			}
			UIUtils.TurnFlat(this);
		}

		private void testListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The test button is enabled only with exactly one selection, which Test relies on
			// when it reads SelectedItems[0].
			testButton.Enabled = (testListView.SelectedItems.Count == 1);
			string desc = "";
			if (testListView.SelectedItems.Count == 1) {
				ListViewItem item = testListView.SelectedItems[0];
				TestInfo info = (TestInfo)item.Tag;
				desc = info.Attribute.Description;
			}
			descriptionTextBox.Text = desc;
		}

		/// <summary>
		/// Shared by the button and double-click handlers. It builds the test, lets it produce a
		/// local source file, asks for an encoder profile, transcodes with a progress dialog, then
		/// shows the output file.
		/// </summary>
		private void Test() {
			ListViewItem item = testListView.SelectedItems[0];
			TestInfo info = (TestInfo)item.Tag;
			// The true argument allows a non-public parameterless constructor on the test type.
			object o = Activator.CreateInstance(info.Type, true);
			ISourceEncoderTest	test = o as ISourceEncoderTest;
			if (test == null) {
				MessageBox.Show(this, "The test does not support the ISourceEncoderTest interface. Please contact the author of the program and say that you are pissed.", "EtiVo", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			string localSource;
			// make calls on test.
			if (!test.Test(this, out localSource)) {
				return;
			}
			// figure out encoder settings...
			EncoderSettingPickerForm form = new EncoderSettingPickerForm(m_writer);
			// Cancelling the profile choice still lets the test release what it created.
			if (form.ShowDialog(this) == DialogResult.Cancel) {
				test.CleanUp();
				return;
			}
			// now you have all the parameters to encode
			string encoderFile		= Path.Combine(Config.EtiVoServerDirectory, form.EncoderProfileSettings.FileName);

			// A fresh GUID for each run keeps this run's result names apart from other files in
			// the temp directory.
			string privatePrefix	= Guid.NewGuid().ToString();
			try {
				Encoder encoder		= null;
				try {
					encoder = Utils.CreateEncoder(m_writer.EncoderMethodSettings.TypeName);
					encoder.Configure(m_writer.EncoderMethodSettings.SettingsElement);
					encoder.EncoderFile = encoderFile;
					encoder.LocalResultPrefix = privatePrefix;
					encoder.LocalTYFileName = localSource;
					encoder.WorkDir = Path.GetTempPath();
					encoder.ProgressReportedEvent +=new Encoder.ProgressReported(encoder_ProgressReportedEvent);
					// The encoder is started before the progress dialog, whose job only polls its
					// status.
					encoder.RunEncoder();

					TestProgressForEncoder	enctest = new TestProgressForEncoder(encoder);
					TestForm progressForm = new TestForm(enctest);
					progressForm.Text = "Transcoding...";
					progressForm.Description = "Trying to trancode the file now, this may take a while.";
					// Returning here still runs both finally blocks, so the encoder is disposed
					// and the test cleaned up.
					if (progressForm.ShowDialog(this) == DialogResult.Cancel) {
						return;
					}
					string file = encoder.OutputFileName;
					if (Utils.IsNullOrEmpty(file) || !File.Exists(file)) {
						MessageBox.Show(this, "Could not find the generated file. You may want to consult your logs.", "EtiVo", MessageBoxButtons.OK, MessageBoxIcon.Stop);
						return;
					}
					EncoderTestFileResultForm resultForm = new EncoderTestFileResultForm(file);
					resultForm.ShowDialog(this);
				} finally {
					if (encoder != null) encoder.Dispose();
				}
			} catch (Exception ex) {
				// Any failure while encoding or showing the result is reported in the error form
				// instead of reaching the caller.
				ErrorReportForm errorForm = new ErrorReportForm(ex.Message, "Unknown.", ex.ToString());
				errorForm.ShowDialog();
			} finally {
				test.CleanUp();
			}
		}

		private void testButton_Click(object sender, System.EventArgs e)
		{
			Test();
		}

		private void encoder_ProgressReportedEvent(double dblProgress) {
		}

		private void testListView_DoubleClick(object sender, System.EventArgs e)
		{
			Test();
		}

		#endregion

		#region Embedded classes

		/// <summary>
		/// Used to keep information about the type.
		/// </summary>
		private class TestInfo {

			/// <summary>
			/// Pairs the attribute shown in the list with the type that Test instantiates.
			/// </summary>
			internal SourceEncoderTestAttribute Attribute;
			internal Type	Type;

			internal TestInfo(SourceEncoderTestAttribute att, Type type) {
				Attribute = att;
				Type = type;
			}
		}

		#endregion
	}

	/// <summary>
	/// Used for encoder test.
	/// </summary>
	internal class TestProgressForEncoder : TestBaseClass {
		/// <summary>
		/// Progress arrives through the encoder's event while Job waits. Cancel sets m_cancel,
		/// which ends the wait.
		/// </summary>
		private Encoder		m_encoder;
		private bool		m_cancel;

		internal TestProgressForEncoder(Encoder encoder) {
			m_encoder = encoder;
			m_encoder.ProgressReportedEvent += new Encoder.ProgressReported(EncoderProgressReportedEvent);
		}

		internal override void Cancel() {
			base.Cancel ();
			m_cancel = true;
		}

		protected override void Job() {
			// Polls every 500 ms until the encoder reports Finished or Cancel is called; a status
			// that never reaches Finished keeps the loop running until Cancel.
			while (m_encoder.EncoderStatus != EtiVo.Lib.EncoderStatus.Finished && !m_cancel) {
				System.Threading.Thread.Sleep(500);
			}
		}
		
		/// <summary>
		/// One step of 101 items lets progress run over 0 to 100.
		/// </summary>
		internal override int TestCount {
			get { return 101; }
		}

		internal override int Steps {
			get { return 1; }
		}

		private void EncoderProgressReportedEvent(double dblProgress) {
			// Only values strictly between 0 and 1 are reported, so 0.37 becomes item 37 while 0
			// and 1 are ignored.
			if (dblProgress > 0 && dblProgress < 1) {
				SetItem((int)(dblProgress * 100));
			}
		}
	}

	/// <summary>
	/// Used for checking that EtiVoSrv.exe is working
	/// </summary>
	internal class TestEtiVoServer : TestBaseClass {

		const string	MessageBoxCaption = "EtiVo";

		private IWin32Window m_parent;
		private ConfigWriter m_writer;
		private Exception	 m_error; 
		/// <summary>
		/// Set by Dispose. Once true, PostRun shows no error forms.
		/// </summary>
		private bool		 m_cancelled = false;
		/// <summary>
		/// How long WaitForServer retries a connection before asking the user whether to continue.
		/// </summary>
		private readonly TimeSpan	CancelSpan = TimeSpan.FromSeconds(20);

		internal TestEtiVoServer(IWin32Window parent, ConfigWriter writer) : base()
		{
			m_parent = parent;
			m_writer = writer;
		}

		/// <summary>
		/// Before the test it offers to save dirty settings, makes sure no EtiVoSrv process is
		/// running, and deletes the old error log so FromLog sees only errors from this run.
		/// Returns false if the user cancels or the log cannot be deleted.
		/// </summary>
		internal override bool PreRun() {
			try {
				base.PreRun ();
				// Save unsaved changes
				if (m_writer.IsDirty) {
					DialogResult res = MessageBox.Show(m_parent, "Your settings have not been saved. Do you wish to save them before running the test?", MessageBoxCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (res == DialogResult.Yes) {
						m_writer.Save(true);
					}
				}
				// Kill EtiVos
				CheckEtiVoIsUp();
				// delete log.
				if (File.Exists(Utils.EtiVoErrorLogFile)) {
					try {
						File.Delete(Utils.EtiVoErrorLogFile);
					} catch (Exception) {
						MessageBox.Show(m_parent, "Could not delete " + Utils.EtiVoErrorLogFile + ". Make sure it's accessible", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
				}
			}catch(TestEtiVoServerCancelledException ){
				
				return false;
			}
			return true;
		}

		/// <summary>
		/// Shows a success message only when the job recorded no error. A cancellation shows
		/// nothing, and any other error shows a report form unless the test has been disposed.
		/// </summary>
		internal override void PostRun() {
			base.PostRun ();
			if (m_error == null) {
				MessageBox.Show(m_parent, "Test was successful!", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			if (m_error is TestEtiVoServerCancelledException){
				return;
			}
			if (m_error is TestEtiVoServerException) {
				TestEtiVoServerException ex = (m_error as TestEtiVoServerException);
				if (!m_cancelled) {
					ErrorReportForm form = new ErrorReportForm(ex.Message, ex.Action, ex.Details, ex.Help);
					form.ShowDialog(m_parent);
				}
			} else {
				if (!m_cancelled) {
					ErrorReportForm form = new ErrorReportForm(m_error.Message, "Unknown. Use the forums to get more information.", m_error.ToString());
					form.ShowDialog(m_parent);
				}
			}
		}

		/// <summary>
		/// Runs the two phases and records any exception in m_error instead of throwing, because
		/// PrivateJob swallows exceptions from Job and PostRun reports from m_error.
		/// </summary>
		private void TestEtiVo() {
			bool etivosup = false;
			try {
				// 1 - 49 Start EtiVo in Console and wait for initialization.
				string srvExe = Path.Combine(Config.EtiVoServerDirectory, "EtiVoSrv.exe");
				System.Diagnostics.Process process = null;
				try
				{
					System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(srvExe, "-c -test");
					psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Minimized;
					process = System.Diagnostics.Process.Start(psi);
					// From here a server may be running, so the finally block kills all EtiVoSrv
					// processes even if a later step throws.
					etivosup = true;
				}
				catch (Exception e)
				{
					throw new TestEtiVoServerException("Could not run EtiVoSrv.exe", "Error was: " + e.Message);
				}
				// The console phase covers items 0 to 49: InitComplete 0.5 maps to 0 + (int)(0.5 *
				// 49) = 24.
				WaitForServer(0, 49, "Testing EtiVo in Console mode.", process);
				KillEtiVos();
				
				// 50 - 100 Start EtiVo Service.
				EtiVoServiceSurrogate.Restart(false, true, "-test");
				System.Diagnostics.Process[]	procs = null;
				// After the service restart, the first EtiVoSrv process found is the instance
				// watched.
				if (IsEtiVoProcessDown(out procs)) {
					throw new TestEtiVoServerException("Could not start the EtiVo Service properly.", "Make sure that the EtiVo Service is properly installed.", string.Empty);
				}
				process = procs[0];
				// The service phase starts at item 50, so InitComplete 0.5 gives 50 + 24 = 74.
				WaitForServer(50, 49, "Testing EtiVo in Service mode.", process);
				KillEtiVos();

			}catch(Exception e) {
				m_error = e;
			}finally{
				if (etivosup) KillEtiVos();
			}
		}

		/// <summary>
		/// Connects to the server on localhost and polls its status until it is ready or reports a
		/// failure, mapping InitComplete onto countSteps items after fromStep. A server error log
		/// or an InitFailReason becomes a thrown TestEtiVoServerException, and the connection is
		/// disposed either way.
		/// </summary>
		private void WaitForServer(int fromStep, int countSteps, string description, System.Diagnostics.Process etivo) {
			Api.EtiVoServer	server = null;
			try {

				DateTime start = DateTime.Now;
				SetInnerText("Trying to connect to EtiVo Server.");
				// actual 
				DialogResult keepconnecting;
				// Retries every 500 ms until a connection succeeds or the process exits;
				// connection exceptions are ignored and the attempt is repeated.
				while (server == null && !etivo.HasExited) {
					try{
						server = Api.EtiVoServer.CreateEtiVoServer("localhost", m_writer.ListenPort, 10000, m_writer.Password);
					}catch(Exception) {}
					// After CancelSpan without success the user is asked: Yes restarts the
					// 20-second window, and No aborts with an exception.
					if (server == null && !etivo.HasExited && DateTime.Now - start > CancelSpan) {
						keepconnecting = MessageBox.Show(m_parent, "Unable to connect to EtiVo, do you wish to keep trying?", MessageBoxCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
						if (keepconnecting == DialogResult.No) {
							throw new TestEtiVoServerException("Could not connect to EtiVo.", "EtiVo was running, but we were unable to connect to it.");
						}
						start = DateTime.Now;
					}
					System.Threading.Thread.Sleep(500);
				}
				Api.StatusResult result = null;
				if (server != null) {
					SetInnerText(description);
					do {
						result = (Api.StatusResult)server.GetStatus();
						// Only fractions strictly between 0 and 1 move the progress bar.
						if (result.InitComplete > 0 && result.InitComplete < 1) {
							SetItem(fromStep + (int)(result.InitComplete * countSteps));
						}
						System.Threading.Thread.Sleep(500);
					} while (!result.IsReady && Utils.IsNullOrEmpty(result.InitFailReason));
				}
				// Checked even when no connection was made, since a server that exited may have
				// left its error log.
				TestEtiVoServerException ex = TestEtiVoServerException.FromLog();
				if (ex != null) {
					throw ex;
				}
				if (result != null && !Utils.IsNullOrEmpty(result.InitFailReason)) {
					throw new TestEtiVoServerException("There was an erorr while loading EtiVo.", "Look at EtiVo.Log to see more details about the failure.", result.InitFailReason);
				}
			} finally {
				if (server != null) {
					server.Dispose();
				}
			}
		}

		public override void Dispose()
		{
			m_cancelled = true;
			base.Dispose ();
		}

		 internal override int Steps {
			get { return 1; } 
		}

		 internal override int TestCount { 
			get { return 101; }
		}

		 protected override void Job() {
			 TestEtiVo();
		 }

		#region Kill the bastards!
		#region EtiVo Process Stuff
		/// <summary>
		/// Returns the running EtiVoSrv processes through the out parameter; true means none are
		/// running.
		/// </summary>
		private bool IsEtiVoProcessDown(out System.Diagnostics.Process[] list) {
			list = Processes.GetProcessesByName("EtiVoSrv");
			return (list.Length == 0);
		}
		/// <summary>
		/// Kills each EtiVoSrv process, waiting up to 10 seconds for each and ignoring failures,
		/// then reports whether none remain.
		/// </summary>
		private bool KillEtiVos() {
			System.Diagnostics.Process[]	procList;
			if (IsEtiVoProcessDown(out procList)) return true;
			foreach(System.Diagnostics.Process p in procList) {
				try {
					// Kill only starts the end of the process; the check below waits for it.
					p.Kill();
					p.WaitForExit(10000);
				}catch{}
			}
			return IsEtiVoProcessDown(out procList);
		}
		
		/// <summary>
		/// Makes sure no EtiVoSrv process is running. If the service is not stopped, the user may
		/// stop it or cancel, and other service-control errors are ignored. Any processes still
		/// left are killed on request. Cancelling throws TestEtiVoServerCancelledException, and a
		/// failed kill throws TestEtiVoServerException.
		/// </summary>
		private void CheckEtiVoIsUp() {
			DialogResult result = DialogResult.OK;
			System.Diagnostics.Process[]	procList;
			if (IsEtiVoProcessDown(out procList)) return;
			// 1. Check the EtiVo Service.
			System.ServiceProcess.ServiceController sc = null;
			try {
				sc = new System.ServiceProcess.ServiceController("EtiVoServer");
				sc.Refresh();
				if (sc.Status != System.ServiceProcess.ServiceControllerStatus.Stopped) {
					result = MessageBox.Show(m_parent, "Cannot test EtiVo while the service is running.\r\nOk: Shut down the service and test EtiVo.\r\nCancel: Cancel the test.", MessageBoxCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
					if (result == DialogResult.Cancel) {
						throw new TestEtiVoServerCancelledException();
					}
					sc.Stop();
				}
			} catch (TestEtiVoServerCancelledException) {
				// Rethrown so the catch-all below does not swallow the user's cancellation.
				throw;
			} catch {}
			
			if (IsEtiVoProcessDown(out procList)) return;
			result = MessageBox.Show(m_parent, "There seem to still be EtiVo instances running.\r\nOk: Kill all the EtiVo processes.\r\nCancel: Cancel the test.", MessageBoxCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
			if (result == DialogResult.Cancel) {
				throw new TestEtiVoServerCancelledException();
			}
			if (KillEtiVos()) return;
			throw new TestEtiVoServerException("Could not kill all EtiVo instances.");
		}
		#endregion
		#endregion
						
	}

	/// <summary>
	/// An exception that said EtiVo failed somewhere.
	/// </summary>
	internal class TestEtiVoServerException : Exception {
		/// <summary>
		/// Empty by default, and the shorter constructors pass empty strings for the parts they
		/// omit.
		/// </summary>
		private string	m_action = string.Empty;
		private string	m_details = string.Empty;
		private string	m_help = string.Empty;

		#region Constructor
		internal TestEtiVoServerException(string msg, string action, string details, string help) : base(msg) {
			m_details = details;
			m_action = action;
			m_help = help;
		}
		internal TestEtiVoServerException(string msg, string action, string details) : this(msg, action, details, string.Empty) {}
		internal TestEtiVoServerException(string msg, string details) : this(msg, string.Empty, details, string.Empty) {}
		internal TestEtiVoServerException(string msg) : this(msg, string.Empty) {}
		#endregion

		#region Properties
		internal string Details { get { return m_details; } }
		internal string Action { get { return m_action; } }
		internal string Help {get{return m_help;}}
		#endregion

		#region Statics
		/// <summary>
		/// Create an exception from the error log.
		/// </summary>
		/// <remarks>
		/// if there is no error log, the method returns null;
		/// </remarks>
		internal static TestEtiVoServerException FromLog() {
			// Reads the Message, Action, Details and Help elements under the log's root element,
			// using "Unknown Error." as the fallback message and empty strings for the rest.
			if (!File.Exists(Utils.EtiVoErrorLogFile)) return null;
			XmlDocument doc = new XmlDocument();
			doc.Load(Utils.EtiVoErrorLogFile);
			string Err = Utils.Xml.GetSelectedElementValue(doc.DocumentElement, "Message", "Unknown Error.");
			string Act = Utils.Xml.GetSelectedElementValue(doc.DocumentElement, "Action", string.Empty);
			string Det = Utils.Xml.GetSelectedElementValue(doc.DocumentElement, "Details", string.Empty);
			string He =  Utils.Xml.GetSelectedElementValue(doc.DocumentElement, "Help", string.Empty);
			return new TestEtiVoServerException(Err, Act, Det, He);
		}
		#endregion
	}

	/// <summary>
	/// Exception thrown if tests are cancelled
	/// </summary>
	internal class TestEtiVoServerCancelledException : TestEtiVoServerException {
		/// <summary>
		/// Derives from TestEtiVoServerException, so PostRun has to check for this type before the
		/// general one.
		/// </summary>
		internal TestEtiVoServerCancelledException() : base("Test was cancelled due to user request.") {}
	}
}
