using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using EtiVo.Service.Api;
using Xunit;

namespace EtiVo.Tests
{
	/// <summary>
	/// The control program (EtiVoControl.exe): its windows run in an application domain based on
	/// a copy of the program folder, with the service of that copy running, and are driven by
	/// calling their handlers on their own thread.
	/// </summary>
	public partial class ControlTests
	{
		private const string Source = "Simulation";

		/// <summary>Runs one of the scenarios below in a domain based on the host's folder.</summary>
		internal static void Run(ServiceHost host, string scenario, params string[] args)
		{
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationBase = host.Dir;
			AppDomain domain = AppDomain.CreateDomain("EtiVoControl", null, setup);
			try
			{
				Ui ui = (Ui)domain.CreateInstanceFromAndUnwrap(Ui.TestAssembly, typeof(Ui).FullName);
				string failure = ui.Run(scenario, args);
				if (failure != null)
					throw new Exception(failure + "\nService output:\n" + host.Output);
			}
			finally
			{
				// a thread of the domain may still wait on the service, which ends after this: the
				// unload finishes then
				Thread unload = new Thread(() => AppDomain.Unload(domain));
				unload.IsBackground = true;
				unload.Start();
				unload.Join(10000);
			}
		}

		[Fact]
		public void StatusTrayFollowsTheServiceAndStartsAndStopsIt()
		{
			using (ServiceHost host = new ServiceHost(ServiceHost.SimulationSettings("")))
			{
				// shows enough that reading them keeps the service starting up for some seconds
				for (int i = 0; i < 1000; i++)
				{
					string folder = Path.Combine(host.ShowsDir, "Show " + i + ".show");
					Directory.CreateDirectory(folder);
					File.WriteAllText(Path.Combine(folder, "EtiVoInfo.Xml"), "<?xml version=\"1.0\"?><ShowInfo><Title>Show " + i + "</Title></ShowInfo>");
				}
				Run(host, "StatusStartsAndStops", host.Port.ToString());
			}
		}

		/// <summary>
		/// The tray with the service down, Start (the service runs under mono-service), starting
		/// up with the loading icons, running with the service's figures, Stop.
		/// </summary>
		public static void StatusStartsAndStops(Ui ui, string[] args)
		{
			Form status = ui.Open("EtiVo.Control.StatusForm");
			ui.WaitFor(() => Ui.Text(status, "statusLabel") == "EtiVo is currently down", "the tray to show the service down");
			Assert.Equal("EtiVo is currently down", ui.Get<string>(ui.Field(status, "statusNotification"), "Text"));
			Assert.Same(ui.TrayIcon("Stopped"), ui.Get<object>(ui.Field(status, "statusNotification"), "Icon"));
			Assert.True(ui.Get<bool>(ui.Field(status, "startServiceButton"), "Enabled"));
			// Show Status shows the window and it stays shown, the second time too
			for (int i = 0; i < 2; i++)
			{
				ui.Click(status, "trayShowStatus_Click");
				Thread.Sleep(500);
				Assert.True(ui.Get<bool>(status, "Visible"));
			}
			// Queue Status with the service down offers nothing until the service is up
			ui.Click(status, "queueStatusMenuItem_Click");
			Form queue = ui.Window("EtiVo.Control.QueuedShowsForm");
			Assert.False(ui.Get<bool>(ui.Field(queue, "clearFailedButton"), "Enabled"));

			ui.Click(status, "startServiceButton_Click");
			ui.WaitFor(() => Ui.Text(status, "statusLabel") == "EtiVo is starting up", "the service to start up");
			Assert.StartsWith("EtiVo is starting up", ui.Get<string>(ui.Field(status, "statusNotification"), "Text"));
			Assert.Contains(ui.Get<object>(ui.Field(status, "statusNotification"), "Icon"), new[] { ui.TrayIcon("Loading1"), ui.TrayIcon("Loading2"), ui.TrayIcon("Loading3") });
			ui.WaitFor(() => Ui.Text(status, "statusLabel") == "EtiVo is up and running", "the service to run");
			Assert.StartsWith("EtiVo is up and running - Uptime is: 0 days, 00:", ui.Get<string>(ui.Field(status, "statusNotification"), "Text"));
			Assert.Same(ui.TrayIcon("Running"), ui.Get<object>(ui.Field(status, "statusNotification"), "Icon"));
			using (EtiVoServer server = EtiVoServer.CreateEtiVoServer("127.0.0.1", int.Parse(args[0]), 20000, ""))
			{
				StatusResult figures = (StatusResult)server.GetStatus();
				Assert.Equal(figures.TotalEncodedShows.ToString(), Ui.Text(status, "totalShowsTextbox"));
				Assert.Equal(figures.SuccessfulEncodings.ToString(), Ui.Text(status, "processedShowsTextbox"));
			}
			ui.WaitFor(() => ui.Get<bool>(ui.Field(status, "stopServiceButton"), "Enabled"), "Stop to be offered");
			ui.WaitFor(() => ui.Get<bool>(ui.Field(queue, "clearFailedButton"), "Enabled"), "Queue Status to be offered");

			ui.Click(status, "stopServiceButton_Click");
			ui.WaitFor(() => Ui.Text(status, "statusLabel") == "EtiVo is currently down", "the service to stop");

			// started elsewhere meanwhile: Start tells why it can't start it
			string dir = AppDomain.CurrentDomain.BaseDirectory, lockFile = Path.Combine(dir, "EtiVoServer.lock");
			ServiceHost.Exec("mono-service", "-l:" + lockFile + " -d:" + dir + " -n:EtiVoServer EtiVoSrv.exe");
			int pid = 0;
			ui.WaitFor(() => File.Exists(lockFile) && int.TryParse(File.ReadAllText(lockFile).Trim(), out pid) && Directory.Exists("/proc/" + pid), "the service started elsewhere");
			ui.ClickModal(status, "startServiceButton_Click");
			Form box = ui.Window("System.Windows.Forms.MessageBox+MessageBoxForm");
			Assert.Contains("already running", (string)ui.Field(box, "msgbox_text"));
			ui.Press(box, "OK");
			ui.Click(status, "exitMenuItem_Click");
			ui.WaitFor(() => status.IsDisposed, "Exit to close the tray");
		}

		[Fact]
		public void QueueWindowsQueueAbortRequeueAndClear()
		{
			string settings = ServiceHost.SimulationSettings("").Replace("fail=\"0\" time=\"1\" />", "fail=\"100\" time=\"1\" />")
				.Replace("fail=\"0\" time=\"1\" fileToCopy", "fail=\"0\" time=\"5\" fileToCopy");
			using (ServiceHost host = new ServiceHost(settings).Start())
			{
				Run(host, "QueueAbortRequeueClear", host.Port.ToString());
				using (EtiVoServer server = host.Connect())
				{
					Assert.Empty(((QueueListResult)server.GetQueueList()).List);
					Assert.Empty(((QueueListResult)server.GetCompletedList()).List.Cast<ShowQueueItem>().Where(i => i.FailReason.Length > 0 && !i.FailReason.Contains("bort")));
				}
			}
		}

		/// <summary>
		/// Queue Shows queues a show with the profile (every encoding fails); Queue Status shows it
		/// failed with its reason, requeues it and clears it once it failed again; a second show is
		/// aborted while it is fetched.
		/// </summary>
		public static void QueueAbortRequeueClear(Ui ui, string[] args)
		{
			Form status = ui.Open("EtiVo.Control.StatusForm");
			ui.Click(status, "queueShowsMenuItem_Click");
			Form manual = ui.Window("EtiVo.Control.ManualQueueForm");
			ListView sources = (ListView)ui.Field(manual, "sourceList");
			ui.WaitFor(() => ui.Get<bool>(sources, "Enabled") && ui.Get<int>(ui.Get<object>(sources, "Items"), "Count") == 1, "the source");
			Assert.Equal("Default.wme", ui.Get<string>(ui.Field(manual, "profileCombo"), "Text"));
			string failing = Queue(ui, manual, 0);

			ui.Click(status, "queueStatusMenuItem_Click");
			Form queue = ui.Window("EtiVo.Control.QueuedShowsForm");
			ListView queued = (ListView)ui.Field(queue, "processingShowsList");
			ListView completed = (ListView)ui.Field(queue, "completedShowsList");
			ui.Select(ui.WaitForItem(completed, failing, "the failed show"));
			ui.Click(queue, "completedContextMenu_Popup");
			Assert.True(ui.Get<bool>(ui.Field(queue, "requeueShowMenuItem"), "Enabled"));
			ui.ClickModal(queue, "failureInfoMenuItem_Click");
			Form info = ui.Window("EtiVo.Control.FailureInfoForm");
			Assert.Contains("Simulated", Ui.Text(info, "reasonTextbox"));
			ui.Close(info);

			ui.Click(queue, "requeueShowMenuItem_Click");
			ui.WaitForItem(queued, failing, "the requeued show");
			ui.WaitFor(() => ui.Find(queued, failing) == null && ui.Find(completed, failing) != null, "the requeued show to fail again");
			ui.Click(queue, "clearFailedButton_Click");
			ui.WaitFor(() => ui.Find(completed, failing) == null, "Clear Failed");

			string aborted = Queue(ui, manual, 1);
			ui.Select(ui.WaitForItem(queued, aborted, "the second show"));
			ui.WaitFor(() => ui.Get<bool>(ui.Find(queued, aborted).Tag, "Abortable"), "the second show to fetch");
			ui.Click(queue, "queuedContextMenu_Popup");
			Assert.True(ui.Get<bool>(ui.Field(queue, "abortQueuedMenuItem"), "Enabled"));
			ui.Click(queue, "abortQueuedMenuItem_Click");
			ui.WaitFor(() => ui.Find(queued, aborted) == null, "the second show to abort");
		}

		[Fact]
		public void ConfigurationWindowSavesTheSettingsAndReadsThemBack()
		{
			using (ServiceHost host = new ServiceHost(ServiceHost.SimulationSettings("")))
				Run(host, "ConfigurationSavesAndReadsBack", ServiceHost.FreePort().ToString());
		}

		/// <summary>EtiVoControl.exe without arguments: the configuration window with its tabs.</summary>
		public static void ConfigurationSavesAndReadsBack(Ui ui, string[] args)
		{
			Form config = OpenConfig(ui);
			TabControl tabs = (TabControl)ui.Field(config, "mainTab");
			Assert.Equal(new[] { "General", "Basic", "Video Sources", "Locations", "Signatures", "Encoding Profiles", "Formats", "Remote Encoders" },
				(string[])ui.On(() => tabs.TabPages.Cast<TabPage>().Select(t => t.Text).ToArray()));
			SetText(ui, config, "listenTextbox", args[0]);
			ui.Click(config, "listenTextbox_Leave");
			SetText(ui, config, "passwordTextbox", "secret");
			ui.Click(config, "passwordTextbox_Leave");
			ui.Click(config, "applyButton_Click");
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.Xml"));
			Assert.Equal(args[0], doc.SelectSingleNode("/settings/listenPort").InnerText);
			Assert.Equal("secret", doc.SelectSingleNode("/settings/password").InnerText);
			ui.Dispose(config);

			config = OpenConfig(ui);
			Assert.Equal(args[0], Ui.Text(config, "listenTextbox"));
			Assert.Equal("secret", Ui.Text(config, "passwordTextbox"));
		}

		[Fact]
		public void TrayMenusOpenTheirWindows()
		{
			int port = ServiceHost.FreePort();
			Process updates = ServiceHost.StartStandIn("UpdateService", "--port " + port + " --product EtiVo2 --version 9.0 --text Newer --html <b>new</b>&nbsp;things --link http://127.0.0.1/new");
			try
			{
				using (ServiceHost host = new ServiceHost(""))
				{
					// the location by its full path: the windows run in this process, elsewhere
					host.WriteSettings(ServiceHost.SimulationSettings("<tivoToGo><mak>0123456789</mak><password>decoder</password></tivoToGo>")
						.Replace("<checkVersion>false</checkVersion>", "<checkVersion>true</checkVersion><infoWebService>http://127.0.0.1:" + port + "/Info.asmx</infoWebService>")
						.Replace("dir=\"Shows\"", "dir=\"" + host.ShowsDir + "\""));
					host.Start();
					Run(host, "TrayMenus", host.ShowsDir);
				}
			}
			finally
			{
				updates.Kill();
			}
		}

		/// <summary>
		/// The balloon of an empty EtiVo, the new version and its window, About, Configure,
		/// Regenerate Metadata, AutoPassword, Find problematic shows (deleting one).
		/// </summary>
		public static void TrayMenus(Ui ui, string[] args)
		{
			Form status = ui.Open("EtiVo.Control.StatusForm");
			ui.WaitFor(() => Ui.Text(status, "newVersionLink") == "Version 9.0 of EtiVo is available!", "the new version");
			ui.Click(status, "statusNotification_BalloonClick");
			ui.Close(ui.Window("EtiVo.Control.ManualQueueForm"));

			ui.Call(status, "newVersionLink_LinkClicked", status, null);
			Form version = ui.Window("EtiVo.Control.NewVersionForm");
			Assert.Equal("New Version Information - 9.0", ui.Get<string>(version, "Text"));
			Control page = (Control)ui.Field(ui.Field(version, "webBrowser"), "m_view");
			ui.WaitFor(() => ui.Get<string>(page, "Text") == "new\u00a0things", "the release notes");
			ui.On(() => ((CheckBox)ui.Field(version, "noThisVersionCheckbox")).Checked = true);
			Assert.Equal("9.0", Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Fennonix\EtiVo\MessageControl").GetValue("DontInfromThisVersion"));
			ui.On(() => ((CheckBox)ui.Field(version, "noThisVersionCheckbox")).Checked = false);
			Assert.Null(Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Fennonix\EtiVo\MessageControl").GetValue("DontInfromThisVersion"));
			ui.Click(version, "closeButton_Click");

			ui.ClickModal(status, "aboutMenu_Click");
			Form about = ui.Window("EtiVo.Control.AboutForm");
			Assert.Equal("Version 1.0.1924.2", Ui.Text(about, "versionLabel"));
			ui.Press(about, "OK");

			ui.Click(status, "configureMenu_Click");
			ui.Dispose(ui.Window("EtiVo.Service.UI.ConfigForm"));
			ui.Click(status, "regenMetaDataMenuItem_Click");
			ui.Close(ui.Window("EtiVo.Service.UI.RedoMetadataForm"));

			// AutoPassword answers the decoder's prompt with the settings' password; off, it does not
			MenuItem autoPassword = (MenuItem)ui.Field(status, "autoPasswordMenu");
			ui.Click(status, "autoPasswordMenu_Click");
			Assert.True(ui.Get<bool>(autoPassword, "Checked"));
			using (StandIn prompt = StandIn.Prompt("decoder", null))
				Assert.True(prompt.WaitForExit(30) && prompt.Log.Contains("right"), prompt.Log);
			ui.Click(status, "autoPasswordMenu_Click");
			Assert.False(ui.Get<bool>(autoPassword, "Checked"));
			using (StandIn prompt = StandIn.Prompt("decoder", null))
				Assert.False(prompt.WaitForExit(3));

			string broken = Path.Combine(args[0], "Broken.show");
			Directory.CreateDirectory(broken);
			File.WriteAllText(Path.Combine(broken, "Broken.ty"), "not a show");
			ui.Click(status, "findProblematicShowsMenuItem_Click");
			Form bad = ui.Window("EtiVo.Control.BadShowsForm");
			ListView list = (ListView)ui.Field(bad, "showList");
			Assert.Equal(broken, (string)ui.On(() => list.Items.Cast<ListViewItem>().Single().Text));
			ui.On(() => list.Items[0].Checked = true);
			ui.ClickModal(bad, "deleteButton_Click");
			ui.Press(ui.Window("System.Windows.Forms.MessageBox+MessageBoxForm"), "Yes");
			ui.WaitFor(() => !Directory.Exists(broken), "the problematic show to be deleted");
		}

		[Fact]
		public void InitialConfigWritesAWorkingSettingsFile()
		{
			using (ServiceHost host = new ServiceHost(""))
			{
				// the settings as installed, on a port of the test
				string settings = Path.Combine(host.Dir, "Settings.Xml");
				File.Copy(Path.Combine(ServiceHost.ProgramDir, "Settings.Xml"), settings, true);
				XmlDocument doc = new XmlDocument();
				doc.Load(settings);
				doc.SelectSingleNode("/settings/listenPort").InnerText = host.Port.ToString();
				doc.Save(settings);
				string shows = Path.Combine(host.Dir, "Recordings");
				Run(host, "InitialConfigSaves", shows);

				doc.Load(settings);
				Assert.Equal(shows, doc.SelectSingleNode("/settings/locations/location/@dir").Value);
				Assert.Equal("0123456789", doc.SelectSingleNode("/settings/tivoToGo/mak").InnerText);
				Assert.True(Directory.Exists(shows));
				host.Start();
				using (EtiVoServer server = host.Connect())
				{
					StatusResult status = (StatusResult)server.GetStatus();
					Assert.Equal(shows, ((EtiVo.Service.Api.WebService.LocationInfo)Assert.Single(status.LocationList)).LocationDir);
				}

				// no settings at all: the window makes the file before reading it; Find TiVos finds none
				host.Stop();
				File.Delete(settings);
				Run(host, "InitialConfigSaves", shows, "find");
				doc.Load(settings);
				Assert.Equal("Default.wme", doc.SelectSingleNode("/settings/encoderSettings/encoderSetting/@file").Value);
				Assert.Equal(shows, doc.SelectSingleNode("/settings/locations/location/@dir").Value);
				Assert.Empty(doc.SelectNodes("/settings/sources/source"));
				(doc.SelectSingleNode("/settings/listenPort") ?? doc.DocumentElement.AppendChild(doc.CreateElement("listenPort"))).InnerText = host.Port.ToString();
				doc.Save(settings);
				host.Start();
				using (EtiVoServer server = host.Connect())
					Assert.Equal(0, ((VideoSourceListResult)server.GetVideoSourceList()).Count);
			}
		}

		/// <summary>
		/// Change... chooses the add-in's encoder, Configure... opens its dialog, OK saves.
		/// </summary>
		public static void SampleEncoderIsConfigured(Ui ui, string[] args)
		{
			Form config = OpenConfig(ui);
			ui.ClickModal(config, "changeEncoderButton_Click");
			Form change = ui.Window("EtiVo.Service.UI.ChangeEncoderForm");
			ComboBox classes = (ComboBox)ui.Field(change, "classNameCombo");
			ui.On(() => classes.SelectedItem = classes.Items.Cast<object>().Single(i => i.ToString() == "SampleAddin.SampleEncoder, SampleAddin.dll"));
			ui.Press(change, "OK");
			ui.WaitFor(() => Ui.Text(config, "encoderShortNameLabel") == "Sample Encoder", "the sample encoder");
			ui.ClickModal(config, "configureEncoderButton_Click");
			Form dialog = ui.Window("SampleAddin.ConfigEncoder");
			ui.On(() => dialog.DialogResult = DialogResult.OK);
			// OK: no going back to define remote encoders, then the change is to be saved
			ui.ClickModal(config, "okayButton_Click");
			Form verify = ui.Window("System.Windows.Forms.MessageBox+MessageBoxForm");
			ui.Press(verify, "No");
			Form save = null;
			ui.WaitFor(() => (save = (Form)ui.On(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f != verify && f.GetType().Name == "MessageBoxForm"))) != null, "the question to save");
			ui.Press(save, "Yes");
			ui.WaitFor(() => !ui.Get<bool>(config, "Visible"), "the window to close");
		}

		/// <summary>
		/// The first-run window: the directory, the media access key through the TiVo To Go dialog,
		/// OK without starting the service.
		/// </summary>
		public static void InitialConfigSaves(Ui ui, string[] args)
		{
			Form initial = ui.Open("EtiVo.Service.UI.InitialConfig, EtiVoSrvDll");
			Assert.Equal("Default.wme", Ui.Text(initial, "profileCombo"));
			SetText(ui, initial, "directoryTextbox", args[0]);
			ui.ClickModal(initial, "tivoToGoButton_Click");
			Form tivoToGo = ui.Window("EtiVo.Service.UI.TiVoToGoInfoConfigForm");
			SetText(ui, tivoToGo, "makTextbox", "0123456789");
			ui.Click(tivoToGo, "okButton_Click");
			ui.WaitFor(() => Ui.Text(initial, "makLabel") == "set", "the key to be set");
			if (args.Length > 1)
			{
				ui.ClickModal(initial, "findTiVosButton_Click");
				ui.Call(ui.Window("EtiVo.Service.UI.CancelForm"), "Exit");
				ui.Press(ui.Window("System.Windows.Forms.MessageBox+MessageBoxForm"), "OK");
				ui.WaitFor(() => Ui.Text(initial, "sourcesLabel") == "none", "no TiVo to be found");
			}
			ui.On(() => ((CheckBox)ui.Field(initial, "startServiceCheckbox")).Checked = false);
			ui.Click(initial, "okButton_Click");
			Assert.Equal(DialogResult.OK, ui.Get<DialogResult>(initial, "DialogResult"));
		}

		/// <summary>Types the text into a control of the window, as a user does.</summary>
		private static void SetText(Ui ui, object window, string control, string text)
		{
			ui.On(() => ((Control)ui.Field(window, control)).Text = text);
		}

		/// <summary>
		/// Selects the source in Queue Shows, checks one of its shows and processes it; all ten
		/// shows are unqueued then (a show that failed and was cleared is unqueued again).
		/// </summary>
		private static string Queue(Ui ui, Form manual, int show)
		{
			ListView sources = (ListView)ui.Field(manual, "sourceList");
			ListView shows = (ListView)ui.Field(manual, "showList");
			ui.Select((ListViewItem)ui.On(() => sources.Items[0]));
			ui.WaitFor(() => ui.Get<int>(ui.Get<object>(shows, "Items"), "Count") == 10, "the unqueued shows of the source");
			// a refresh may rebuild the list meanwhile: check the show until Process is offered
			ListViewItem item = null;
			ui.WaitFor(() => (bool)ui.On(delegate
			{
				item = shows.Items[show];
				item.Checked = true;
				return ((Button)ui.Field(manual, "processButton")).Enabled;
			}), "Process to be offered");
			ui.Click(manual, "processButton_Click");
			return ui.Get<string>(item.Tag, "ShowName");
		}
	}

	/// <summary>The sample add-in (SampleAddin) as the configuration window shows it.</summary>
	public class SampleAddinConfigTests
	{
		[Fact]
		public void ConfigFormShowsAndConfiguresTheSampleEncoder()
		{
			using (ServiceHost host = new ServiceHost(ServiceHost.SimulationSettings("")))
			{
				ControlTests.Run(host, "SampleEncoderIsConfigured");
				XmlDocument doc = new XmlDocument();
				doc.Load(Path.Combine(host.Dir, "Settings.Xml"));
				Assert.Equal("SampleAddin.SampleEncoder, SampleAddin.dll", doc.SelectSingleNode("/settings/encoder/@type").Value);
			}
		}
	}

	/// <summary>
	/// Runs scenarios in the control program's domain: a thread with a message loop for the
	/// windows, reflection on their fields and handlers.
	/// </summary>
	public class Ui : MarshalByRefObject
	{
		/// <summary>The test assembly where the build put it (the runner runs a shadow copy).</summary>
		public static string TestAssembly
		{
			get { return new Uri(typeof(Ui).Assembly.CodeBase).LocalPath; }
		}

		private Control m_invoker;
		private Assembly m_control;

		/// <summary>Runs the scenario; null when it passed, else what failed.</summary>
		public string Run(string scenario, string[] args)
		{
			m_control = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EtiVoControl.exe"));
			ManualResetEvent ready = new ManualResetEvent(false);
			Thread thread = new Thread(delegate()
			{
				m_invoker = new Control();
				m_invoker.CreateControl();
				ready.Set();
				Application.Run();
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			ready.WaitOne();
			try
			{
				typeof(ControlTests).GetMethod(scenario).Invoke(null, new object[] { this, args });
				return null;
			}
			catch (TargetInvocationException e)
			{
				return e.InnerException.ToString();
			}
			finally
			{
				On(delegate
				{
					foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
						form.Dispose();
					Application.ExitThread();
					return null;
				});
				thread.Join(10000);
			}
		}

		/// <summary>Runs code on the windows' thread; a minute at most, in case a window went modal.</summary>
		public object On(Func<object> code)
		{
			if (!m_invoker.InvokeRequired)
				return code();
			IAsyncResult call = m_invoker.BeginInvoke(code);
			if (!call.AsyncWaitHandle.WaitOne(60000))
				throw new TimeoutException("The windows' thread is busy (a modal window?)");
			return m_invoker.EndInvoke(call);
		}

		/// <summary>Creates a window of EtiVoControl.exe (or another loaded assembly) and shows it.</summary>
		public Form Open(string type, params object[] args)
		{
			return (Form)On(delegate
			{
				Type t = m_control.GetType(type) ?? Type.GetType(type, true);
				Form form = (Form)Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
				form.Show();
				return form;
			});
		}

		/// <summary>A private field of an object.</summary>
		public object Field(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (field != null)
					return field.GetValue(o);
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		/// <summary>A property, read on the windows' thread.</summary>
		public T Get<T>(object o, string property)
		{
			return (T)On(() => o.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o, null));
		}

		public static string Text(Form form, string control)
		{
			Control c = null;
			form.Invoke(new MethodInvoker(delegate { c = form.Controls.Find(control, true).FirstOrDefault(); }));
			return (string)form.Invoke(new Func<object>(() => c.Text));
		}

		/// <summary>Calls a handler (sender, EventArgs) and waits for it.</summary>
		public void Click(object o, string handler)
		{
			On(() => o.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
				.Invoke(o, new object[] { o, EventArgs.Empty }));
		}

		/// <summary>Calls a method with these arguments and waits for it.</summary>
		public object Call(object o, string method, params object[] args)
		{
			return On(() => o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args));
		}

		/// <summary>Starts EtiVoControl.exe without arguments (Startup.Main), which shows a modal window.</summary>
		public void Start(params string[] args)
		{
			MethodInfo main = m_control.GetType("EtiVo.Control.Startup").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
			m_invoker.BeginInvoke(new MethodInvoker(delegate { main.Invoke(null, new object[] { args }); }));
		}

		/// <summary>Presses the button of a window with that text.</summary>
		public void Press(Form form, string text)
		{
			On(delegate
			{
				Button button = AllControls(form).OfType<Button>().First(b => b.Text.Replace("&", "") == text);
				button.PerformClick();
				return null;
			});
		}

		private static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				yield return c;
				foreach (Control child in AllControls(c))
					yield return child;
			}
		}

		/// <summary>Calls a handler without waiting: it opens a modal window.</summary>
		public void ClickModal(object o, string handler)
		{
			m_invoker.BeginInvoke(new MethodInvoker(delegate
			{
				o.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
					.Invoke(o, new object[] { o, EventArgs.Empty });
			}));
		}

		/// <summary>The open window of that type.</summary>
		public Form Window(string type)
		{
			Form form = null;
			WaitFor(() => (form = (Form)On(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().FullName == type && f.Visible))) != null, type + " to open");
			return form;
		}

		public void Close(Form form)
		{
			On(() => { form.Close(); return null; });
		}

		/// <summary>Closes a window without its closing questions.</summary>
		public void Dispose(Form form)
		{
			On(() => { form.Dispose(); return null; });
		}

		public void Select(ListViewItem item)
		{
			On(() => item.Selected = true);
		}

		/// <summary>
		/// The row of a show list whose ShowQueueItem has that name, or null. The rows' items are
		/// read by name, here and in the scenarios: Mono shares a library among the domains, so the
		/// windows' client library may be another domain's copy than this code's.
		/// </summary>
		public ListViewItem Find(ListView list, string showName)
		{
			return (ListViewItem)On(() => list.Items.Cast<ListViewItem>().FirstOrDefault(i => Get<string>(i.Tag, "ShowName") == showName));
		}

		public ListViewItem WaitForItem(ListView list, string showName, string what)
		{
			ListViewItem item = null;
			WaitFor(() => (item = Find(list, showName)) != null, what);
			return item;
		}

		/// <summary>The tray icon IconCollection holds for a state.</summary>
		public object TrayIcon(string name)
		{
			Type icons = m_control.GetType("EtiVo.Control.IconCollection");
			object state = Enum.Parse(m_control.GetType("EtiVo.Control.TrayIcons"), name);
			return icons.GetMethod("GetIcon", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { state });
		}

		public void WaitFor(Func<bool> condition, string what)
		{
			DateTime end = DateTime.Now.AddSeconds(60);
			while (!condition())
			{
				if (DateTime.Now > end)
					throw new TimeoutException("Timed out waiting for " + what);
				Thread.Sleep(200);
			}
		}
	}
}
