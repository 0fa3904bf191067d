using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace EtiVo.Tests
{
	/// <summary>The Video Sources tab of the configuration window and its tests.</summary>
	public partial class ControlTests
	{
		[Fact]
		public void VideoSourcesAreAddedConfiguredDetectedAndRemoved()
		{
			// A unique temp folder with one show: 1,200,000 zero bytes as video and an info file
			// with its title, episode and channel.
			string shows = Path.Combine(Path.GetTempPath(), "tivo-shows-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(shows);
			File.WriteAllBytes(Path.Combine(shows, "simpsons.mpg"), new byte[1200000]);
			File.WriteAllText(Path.Combine(shows, "simpsons.info"), "title: The Simpsons\nepisode: Bart Gets Famous\nchannel: 5\ncallsign: KQPC\n");
			int ftp = ServiceHost.FreePort(), web = ServiceHost.FreePort(), beacon = ServiceHost.FreePort();
			using (StandIn tivo = StandIn.TiVo(shows, "--ftp " + ftp + " --web " + web + " --beacon " + beacon))
			using (ServiceHost host = new ServiceHost(ServiceHost.SimulationSettings("")).Start())
			{
				// the window's tracker hears the TiVo's beacon on a port of its own
				host.WriteSettings(ServiceHost.SimulationSettings("<ttgTrackerPort>" + beacon + "</ttgTrackerPort>"));
				// args[0] is the FTP port, args[1] the web port and args[2] this host's port, so
				// the EtiVo source points at the running host itself.
				Run(host, "SourcesAddConfigureDetectRemove", ftp.ToString(), web.ToString(), host.Port.ToString());
				Assert.Contains("RETR", tivo.Log);

				XmlDocument doc = new XmlDocument();
				doc.Load(Path.Combine(host.Dir, "Settings.Xml"));
				Assert.Equal("1234567890", doc.SelectSingleNode("/settings/tivoToGo/mak").InnerText);
				Assert.Equal("decoder", doc.SelectSingleNode("/settings/tivoToGo/password").InnerText);
				// Simulation comes from the settings, Living Room from auto detect, then the three
				// sources added; "Old" was removed before Apply.
				Assert.Equal(new[] { "Simulation", "Living Room", "FTP", "TTG", "Remote" },
					doc.SelectNodes("/settings/sources/source/@name").Cast<XmlNode>().Select(n => n.Value).ToArray());
				XmlElement mfs = (XmlElement)doc.SelectSingleNode("/settings/sources/source[@name='FTP']");
				Assert.Equal("EtiVo.Service.MfsFtpSource", mfs.GetAttribute("type"));
				Assert.Equal(ftp.ToString(), mfs.GetAttribute("port"));
				Assert.Equal("True", mfs.GetAttribute("passive"));
				// The detected TiVo is saved as a TiVo To Go source whose name and host are both
				// "Living Room".
				Assert.Equal("Living Room", doc.SelectSingleNode("/settings/sources/source[@name='Living Room' and @type='EtiVo.Service.TiVoToGoSource']/@host").Value);
				Assert.Equal("127.0.0.1:" + web, doc.SelectSingleNode("/settings/sources/source[@name='TTG']/@host").Value);
				Assert.Equal(host.Port.ToString(), doc.SelectSingleNode("/settings/sources/source[@name='Remote' and @type='EtiVo.Service.EtiVoSource']/etivo/@port").Value);
			}
		}

		/// <summary>
		/// TiVo To Go Info, Auto Detect adding the TiVo heard, a source of each kind Add New...
		/// offers with its dialog (the MFS FTP test against the TiVo), removing one; Apply, and
		/// the window opened again reads it all back.
		/// </summary>
		public static void SourcesAddConfigureDetectRemove(Ui ui, string[] args)
		{
			Form config = OpenConfig(ui);
			Tab(ui, config, "Video Sources");
			// The MAK and the password typed here are saved under tivoToGo as mak and password.
			ui.ClickModal(config, "tivoToGoInfoButton_Click");
			Form info = ui.Window("EtiVo.Service.UI.TiVoToGoInfoConfigForm");
			SetText(ui, info, "makTextbox", "1234567890");
			SetText(ui, info, "passwordTextbox", "decoder");
			ui.Press(info, "OK");

			ui.ClickModal(config, "autoDetectButton_Click");
			Form wait = ui.Window("EtiVo.Service.UI.CancelForm");
			// ends as its timer would, once the TiVo was heard
			System.Reflection.MethodInfo heard = System.Type.GetType("EtiVo.Service.TtgTracker, EtiVoSrvDll", true)
				.GetMethod("GetMachinesSnapshot", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
			// GetMachinesSnapshot is a static non-public method of TtgTracker, reached by
			// reflection; the wait ends when it returns a non-empty array, after which Exit is
			// called on the wait window.
			ui.WaitFor(() => ((Array)heard.Invoke(null, null)).Length > 0, "the TiVo's beacon");
			ui.Call(wait, "Exit");
			// Yes adds the TiVo that was heard, so the list grows from one source to two.
			ui.Press(ui.Window("System.Windows.Forms.MessageBox+MessageBoxForm"), "Yes");
			ListView sources = (ListView)ui.Field(config, "sourcesList");
			ui.WaitFor(() => ui.Get<int>(ui.Get<object>(sources, "Items"), "Count") == 2, "the detected TiVo");

			Form mfs = AddSource(ui, config, "FTP", "MfsFtp Data Source", "EtiVo.Service.UI.MfsFtpConfigForm");
			SetText(ui, mfs, "hostName", "127.0.0.1");
			SetText(ui, mfs, "portTextbox", args[0]);
			ui.On(() => ((CheckBox)ui.Field(mfs, "passiveCheckbox")).Checked = true);
			ui.Click(mfs, "testButton_Click");
			ListBox results = (ListBox)ui.Field(mfs, "testListbox");
			// The test writes its lines into the list box; once "Tests ended." appears, a download
			// success and no "Failed!" are required, and the lines are shown if not.
			ui.WaitFor(() => ((string[])ui.On(() => results.Items.Cast<string>().ToArray())).Contains("Tests ended."), "the MFS FTP test");
			string[] lines = (string[])ui.On(() => results.Items.Cast<string>().ToArray());
			Assert.True(lines.Contains("File downloaded successfully.") && !lines.Contains("Failed!"), string.Join("\n", lines));
			// a click on the dialog's background starts no test
			ui.Call(mfs, "OnClick", EventArgs.Empty);
			// The button must still be enabled and the results unchanged.
			Assert.True(ui.Get<bool>(ui.Field(mfs, "testButton"), "Enabled"));
			Assert.Contains("Tests ended.", (string[])ui.On(() => results.Items.Cast<string>().ToArray()));
			ui.Press(mfs, "OK");

			// This source is added only to be removed, so the remove button is tested too.
			Form old = AddSource(ui, config, "Old", "Old MfsFtp Source", "EtiVo.Service.UI.MfsFtpConfigForm");
			SetText(ui, old, "hostName", "127.0.0.1");
			ui.Press(old, "OK");
			Form ttg = AddSource(ui, config, "TTG", "TiVo To Go", "EtiVo.Service.UI.TiVoToGoStationConfigForm");
			SetText(ui, ttg, "hostName", "127.0.0.1:" + args[1]);
			ui.Press(ttg, "OK");
			Form etivo = AddSource(ui, config, "Remote", "EtiVo Over EtiVo source", "EtiVo.Service.UI.EtiVoConfigForm");
			SetText(ui, etivo, "hostTextbox", "127.0.0.1");
			SetText(ui, etivo, "portTextbox", args[2]);
			ui.Press(etivo, "OK");

			ui.Select((ListViewItem)ui.On(() => sources.Items.Cast<ListViewItem>().Single(i => i.Text == "Old")));
			// The remove is done through PerformClick on the button itself.
			ui.On(() => { ((Button)ui.Field(config, "removeSourceButton")).PerformClick(); return null; });
			ui.Click(config, "applyButton_Click");
			ui.Dispose(config);

			config = OpenConfig(ui);
			Tab(ui, config, "Video Sources");
			sources = (ListView)ui.Field(config, "sourcesList");
			Assert.Equal(new[] { "Simulation", "Living Room", "FTP", "TTG", "Remote" },
				(string[])ui.On(() => sources.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray()));
			// Row 2 is FTP and row 3 TTG; each dialog opened again must show what was entered, and
			// Cancel changes nothing.
			ui.Select((ListViewItem)ui.On(() => sources.Items[2]));
			ui.ClickModal(config, "sourcesList_DoubleClick");
			mfs = ui.Window("EtiVo.Service.UI.MfsFtpConfigForm");
			Assert.Equal(args[0], Ui.Text(mfs, "portTextbox"));
			Assert.True(ui.Get<bool>(ui.Field(mfs, "passiveCheckbox"), "Checked"));
			ui.Press(mfs, "Cancel");
			ui.Select((ListViewItem)ui.On(() => sources.Items[3]));
			ui.ClickModal(config, "configureVideoButton_Click");
			ttg = ui.Window("EtiVo.Service.UI.TiVoToGoStationConfigForm");
			Assert.Equal("127.0.0.1:" + args[1], Ui.Text(ttg, "hostName"));
			ui.Press(ttg, "Cancel");
			ui.ClickModal(config, "tivoToGoInfoButton_Click");
			info = ui.Window("EtiVo.Service.UI.TiVoToGoInfoConfigForm");
			Assert.Equal("1234567890", Ui.Text(info, "makTextbox"));
			ui.Press(info, "Cancel");
			ui.Dispose(config);
		}

		[Fact]
		public void TestEtiVoAndTheSourceEncodingTestPass()
		{
			// No extra settings here; WriteSettings below gives the full settings before the
			// start.
			using (ServiceHost host = new ServiceHost(""))
			{
				// the default encoder: no encoder element, as installed; the location by its full
				// path, as Test EtiVo starts the service from this process's directory
				host.WriteSettings(ServiceHost.SimulationSettings("<password>secret</password>").Replace("dir=\"Shows\"", "dir=\"" + host.ShowsDir + "\"")
					.Replace("<encoder type=\"EtiVo.Service.NullEncoder\"><settings fail=\"0\" time=\"1\" /></encoder>\n", ""));
				host.Password = "secret";
				host.Start();
				// The "// Addin" and "// Import:" header lines come first; the test copies
				// sample.mpg to a new temp name ending in .mpg, returns that name, and CleanUp
				// deletes the copy.
				File.WriteAllText(Path.Combine(host.Dir, "Addins", "SimulationShowTest.cs"),
					"// Addin\n// Import:System.Windows.Forms.dll\nusing System.IO;\nusing EtiVo.Service.Addin;\n" +
					"[SourceEncoderTest(\"Simulation show\", \"The show of the simulation source.\")]\n" +
					"public class SimulationShowTest : ISourceEncoderTest {\n  string m_file = Path.GetTempFileName() + \".mpg\";\n" +
					"  public bool Test(System.Windows.Forms.IWin32Window parent, out string fileName) {\n" +
					"    File.Copy(\"" + Path.Combine(host.Dir, "sample.mpg") + "\", m_file);\n    fileName = m_file;\n    return true;\n  }\n" +
					"  public void CleanUp() { File.Delete(m_file); }\n}\n");
				Run(host, "TestEtiVoAndSourceEncoding");
				// Test EtiVo is expected to stop the running service.
				Assert.True(host.HasExited, "Test EtiVo stops the running service");
				// the EtiVo the failed test started is ended too
				string program = Path.Combine(host.Dir, "EtiVoSrv.exe");
				// Up to 20 checks 500 ms apart, about 10 seconds, for no process running
				// EtiVoSrv.exe; FindProgram gives 0 when none is found.
				for (int i = 0; i < 20 && FindProgram(program, "") != 0; i++)
					System.Threading.Thread.Sleep(500);
				Assert.Equal(0, FindProgram(program, ""));
			}
		}

		/// <summary>
		/// Test... (source encoding) encodes the add-in's show with the default encoder and the
		/// profile picked; Test EtiVo stops the running service, then runs EtiVo in console and
		/// in service mode.
		/// </summary>
		public static void TestEtiVoAndSourceEncoding(Ui ui, string[] args)
		{
			Form config = OpenConfig(ui);
			ui.ClickModal(config, "testSourceEncodingButton_Click");
			Form test = ui.Window("EtiVo.Service.UI.SourceEncodingTestForm");
			ListView tests = (ListView)ui.Field(test, "testListView");
			// The row is found by the name given in the add-in's SourceEncoderTest attribute.
			ui.Select((ListViewItem)ui.On(() => tests.Items.Cast<ListViewItem>().Single(i => i.Text == "Simulation show")));
			ui.ClickModal(test, "testButton_Click");
			ui.Press(ui.Window("EtiVo.Service.UI.EncoderSettingPickerForm"), "OK");
			Form result = ui.Window("EtiVo.Service.UI.EncoderTestFileResultForm");
			string file = (string)ui.Field(result, "m_file");
			Assert.Equal(".wmv", Path.GetExtension(file));
			// an ASF file (its header object) with the show in it
			Assert.Equal(new byte[] { 0x30, 0x26, 0xB2, 0x75 }, File.ReadAllBytes(file).Take(4).ToArray());
			// Besides the header, the file must be larger than 10000 bytes, with the file named if
			// it is not.
			Assert.True(new FileInfo(file).Length > 10000, file);
			File.Delete(file);
			ui.Press(result, "OK");
			ui.Close(test);

			ui.ClickModal(config, "testEtiVoButton_Click");
			Form box = ui.Window("System.Windows.Forms.MessageBox+MessageBoxForm");
			// The running service is reported first, and OK lets the test go on past it.
			Assert.StartsWith("There seem to still be EtiVo instances running.", (string)ui.Field(box, "msgbox_text"));
			ui.Press(box, "OK");
			ui.WaitFor(() => !ui.Get<bool>(box, "Visible"), "the question to close");
			Form end = null;
			// The test ends in either an error report or a message box other than the
			// configuration window; if it is the error report, the texts of its controls are shown
			// as the failure message.
			ui.WaitFor(() => (end = (Form)ui.On(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f != config &&
				(f.GetType().Name == "ErrorReportForm" || f.GetType().Name == "MessageBoxForm")))) != null, "the test's end");
			Assert.True(end.GetType().Name == "MessageBoxForm", string.Join("\n", (string[])ui.On(() => end.Controls.Cast<Control>().Select(c => c.Text).ToArray())));
			Assert.Equal("Test was successful!", (string)ui.Field(end, "msgbox_text"));
			ui.Press(end, "OK");
			ui.WaitFor(() => !ui.Get<bool>(end, "Visible"), "the test to end");

			// a password not saved: EtiVo can't be reached, and the user stops trying
			SetText(ui, config, "passwordTextbox", "unsaved");
			ui.Click(config, "passwordTextbox_Leave");
			ui.ClickModal(config, "testEtiVoButton_Click");
			box = ui.Window("System.Windows.Forms.MessageBox+MessageBoxForm");
			Assert.StartsWith("Your settings have not been saved.", (string)ui.Field(box, "msgbox_text"));
			// No at the unsaved-settings question, then No at the connection question ends the
			// retries, and the error report that follows is closed with OK.
			ui.Press(box, "No");
			ui.WaitFor(() => !ui.Get<bool>(box, "Visible"), "the question to close");
			box = ui.Window("System.Windows.Forms.MessageBox+MessageBoxForm");
			Assert.StartsWith("Unable to connect to EtiVo", (string)ui.Field(box, "msgbox_text"));
			ui.Press(box, "No");
			ui.Press(ui.Window("EtiVo.Service.UI.ErrorReportForm"), "OK");
			ui.Dispose(config);
		}

		/// <summary>Add New... with a name and a kind of source; returns the source's configuration dialog.</summary>
		private static Form AddSource(Ui ui, Form config, string name, string kind, string dialog)
		{
			ui.ClickModal(config, "addSourceButton_Click");
			Form add = ui.Window("EtiVo.Service.UI.AddNewSourceForm");
			SetText(ui, add, "nameTextbox", name);
			ComboBox types = (ComboBox)ui.Field(add, "typeCombo");
			// The kind is picked by the text each combo item shows.
			ui.On(() => types.SelectedItem = types.Items.Cast<object>().Single(t => t.ToString() == kind));
			ui.Press(add, "OK");
			return ui.Window(dialog);
		}
	}
}
