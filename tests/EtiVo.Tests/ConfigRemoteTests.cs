/*
 * Drives the configuration window and the Regenerate Metadata window of EtiVo through the Ui
 * helper and checks what they save. Each [Fact] prepares a ServiceHost, runs one of the public
 * static scenarios by name with string arguments, then reads Settings.Xml or the shows in the
 * host's folder. The scenarios take the program folder from the application base directory, and
 * the facts find the same files under host.Dir. A scenario edits, applies, disposes the window,
 * then opens it again to see the values read back. The Press, TimeTable, AddEncoder, Column and
 * RunValue helpers keep the scenarios short.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using EtiVo.Interop;
using EtiVo.Service.Api;
using Xunit;

namespace EtiVo.Tests
{
	/// <summary>
	/// The configuration window's remote encoders, general options, hover help and reload, and
	/// the Regenerate Metadata window.
	/// </summary>
	public partial class ControlTests
	{
		/// <summary>
		/// Message boxes are found by this full type name, both to press their buttons and to check
		/// that none is open.
		/// </summary>
		private const string MessageBoxForm = "System.Windows.Forms.MessageBox+MessageBoxForm";

		[Fact]
		public void RemoteEncodersAreEditedTimedAndTested()
		{
			// The remote host's settings and its Password carry the same password, so the encoder
			// added with "remote" is accepted and the one with "wrong" is refused; the local host
			// is never started, since only its settings are edited.
			using (ServiceHost remote = new ServiceHost(ServiceHost.SimulationSettings("<password>remote</password>")))
			using (ServiceHost host = new ServiceHost(ServiceHost.SimulationSettings("")))
			{
				remote.Password = "remote";
				remote.Start();
				// The remote service's port reaches the scenario as args[0].
				Run(host, "RemoteEncodersEdited", remote.Port.ToString());
				XmlDocument doc = new XmlDocument();
				doc.Load(Path.Combine(host.Dir, "Settings.Xml"));
				XmlNodeList encoders = doc.SelectNodes("/settings/remoteEncoders/remoteEncoder");
				// Worked order: Remote, Refused and Gone are added; removing one leaves Remote,
				// Refused, and moving row 1 up gives Refused, Remote.
				Assert.Equal(new[] { "Refused", "Remote" }, encoders.Cast<XmlElement>().Select(e => e.GetAttribute("friendlyName")).ToArray());
				// Only the second encoder, Remote, gets a time table; unchecking Sunday and
				// Saturday leaves Mon to Fri, saved as "23456".
				XmlElement slot = (XmlElement)Assert.Single(encoders[1].SelectNodes("timeTable/timeSlot"));
				Assert.Equal("23456", slot.GetAttribute("days"));
				Assert.Equal("08:00", slot.GetAttribute("from"));
				// The 17:30 end comes from the second edit, which the cancelled clear must not
				// undo.
				Assert.Equal("17:30", slot.GetAttribute("to"));
				Assert.Equal(remote.Port.ToString(), ((XmlElement)encoders[1]).GetAttribute("port"));
				Assert.Equal("remote", ((XmlElement)encoders[1]).GetAttribute("password"));
			}
		}

		/// <summary>
		/// Adds three remote encoders (one with a wrong password), removes one, moves one up, gives
		/// one a time table, tests them against the other service; applies, reopens, and a
		/// cancelled time table edit leaves the table as it was.
		/// </summary>
		public static void RemoteEncodersEdited(Ui ui, string[] args)
		{
			Form config = OpenConfig(ui);
			ListView list = (ListView)ui.Field(config, "remoteEncodersList");
			Tab(ui, config, "Remote Encoders");
			AddEncoder(ui, config, "Remote", args[0], "remote");
			AddEncoder(ui, config, "Refused", args[0], "wrong");
			AddEncoder(ui, config, "Gone", args[0], "");
			ui.ClickModal(config, "removeEncoderButton_Click");
			// The test expects this removal to take out "Gone", as the order checked below shows.
			Press(ui, ui.Window(MessageBoxForm), "Yes");
			// After the removal row 1 is "Refused", which moves above "Remote".
			ui.Select((ListViewItem)ui.On(() => list.Items[1]));
			ui.Click(config, "remoteEncoderMoveUpButton_Click");
			Assert.Equal(new[] { "Refused", "Remote" }, Column(ui, list, 0));

			// TimeTable always picks row 1, which after the move is "Remote", the encoder checked
			// as the second remoteEncoder in the saved settings.
			Form table = TimeTable(ui, config, list);
			ui.Click(table, "addTimetableButton_Click");
			// The new slot starts with every day checked, as the list showing Mon to Fri after
			// these two clicks implies.
			ui.Call(ui.Field(table, "sundayCheckbox"), "OnClick", EventArgs.Empty);
			ui.Call(ui.Field(table, "saturdayCheckbox"), "OnClick", EventArgs.Empty);
			SetText(ui, table, "fromTextbox", "08:00");
			Assert.Equal(new[] { "Mon,Tue,Wed,Thu,Fri" }, Column(ui, (ListView)ui.Field(table, "timeList"), 0));
			Press(ui, table, "OK");

			ui.ClickModal(config, "testEncodersButton_Click");
			Press(ui, ui.Window(MessageBoxForm), "OK");
			// Column 2 holds each encoder's test result, in list order: Refused first, then
			// Remote.
			Assert.Equal(new[] { "The password was refused by the EtiVo service.", "Success!" }, Column(ui, list, 2));
			ui.Click(config, "applyButton_Click");
			ui.Dispose(config);

			config = OpenConfig(ui);
			list = (ListView)ui.Field(config, "remoteEncodersList");
			Tab(ui, config, "Remote Encoders");
			Assert.Equal(new[] { "Refused", "Remote" }, Column(ui, list, 0));
			table = TimeTable(ui, config, list);
			// Only the start time was entered, so the slot ends at 23:59.
			Assert.Equal(new[] { "08:00 - 23:59" }, Column(ui, (ListView)ui.Field(table, "timeList"), 1));
			ui.Select((ListViewItem)ui.On(() => ((ListView)ui.Field(table, "timeList")).Items[0]));
			SetText(ui, table, "toTextbox", "17:30");
			Press(ui, table, "OK");
			table = TimeTable(ui, config, list);
			Assert.Equal(new[] { "08:00 - 17:30" }, Column(ui, (ListView)ui.Field(table, "timeList"), 1));
			// Clear then Cancel must leave the table as it was, so the apply below still saves
			// 08:00 to 17:30.
			ui.Click(table, "clearButton_Click");
			Press(ui, table, "Cancel");
			ui.Click(config, "applyButton_Click");
		}

		/// <summary>Presses a button of a modal window and waits until the window is gone.</summary>
		private static void Press(Ui ui, Form form, string button)
		{
			ui.Press(form, button);
			// The wait ends when the window's Visible is false; the text names the form's type for
			// the timeout message.
			ui.WaitFor(() => !ui.Get<bool>(form, "Visible"), form.GetType().Name + " to close");
		}

		/// <summary>The time table of the second remote encoder.</summary>
		private static Form TimeTable(Ui ui, Form config, ListView list)
		{
			// Row 1 is selected first because the time table button works on the selected encoder.
			ui.Select((ListViewItem)ui.On(() => list.Items[1]));
			ui.ClickModal(config, "remoteEncoderTimeTable_Click");
			return ui.Window("EtiVo.Service.UI.TimeTableForm");
		}

		private static void AddEncoder(Ui ui, Form config, string name, string port, string password)
		{
			ui.Click(config, "addNewEncoderButton_Click");
			SetText(ui, config, "encoderNameTextbox", name);
			SetText(ui, config, "encoderHostTextbox", "127.0.0.1");
			SetText(ui, config, "encoderPortTextbox", port);
			SetText(ui, config, "encoderPasswordTextbox", password);
		}

		private static string[] Column(Ui ui, ListView list, int column)
		{
			// One string per row, from the given sub-item: 0 is the name, 1 the time range in the
			// time table, 2 the test result.
			return (string[])ui.On(() => list.Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text).ToArray());
		}

		[Fact]
		public void GeneralOptionsHelpAndOutsideEdits()
		{
			using (ServiceHost host = new ServiceHost(ServiceHost.SimulationSettings("")).Start())
			{
				// The template starts outside the program folder; after the Yes in the scenario it
				// must be copied in as Ready.txt with the same text, and the field must show only
				// the file name.
				string mail = Path.Combine(host.Dir, "Shows", "Ready.txt");
				File.WriteAllText(mail, "Your show {0} is ready.");
				Run(host, "GeneralOptions", mail);
				Assert.Equal("Your show {0} is ready.", File.ReadAllText(Path.Combine(host.Dir, "Ready.txt")));
				// The scenario unchecks the run-at-startup option at its end, so the Run value
				// must be gone.
				Assert.Null(Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").GetValue("EtiVoSrv.exe"));
			}
		}

		/// <summary>
		/// Each of these checkboxes is clicked once, so on reopening every one must show the
		/// opposite of its first state.
		/// </summary>
		private static readonly string[] Options = { "bridgeModeCheckbox", "logToFileCheckbox", "encodeOnIdleCheckbox", "keepSourceFilesCheckBox",
			"checkNewVersionCheckBox", "startupInIdleCheckBox", "autoTiVoOnCheckbox", "transcodeAllCheckbox", "autoResizePreviewImageCheckbox" };

		/// <summary>
		/// The General and Basic options, the mail template copied in and edited, the logs, the
		/// Run key; the hover help; applied and read back; an outside edit is offered for reload.
		/// </summary>
		public static void GeneralOptions(Ui ui, string[] args)
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			string settings = Path.Combine(dir, "Settings.Xml");
			Form config = OpenConfig(ui);
			bool[] before = Options.Select(o => ui.Get<bool>(ui.Field(config, o), "Checked")).ToArray();
			foreach (string option in Options)
				ui.Call(ui.Field(config, option), "OnClick", EventArgs.Empty);
			SetText(ui, config, "etivoWebAddress", "http://127.0.0.1:8080/EtiVoWeb");
			ui.Click(config, "etivoWebAddress_Leave");
			SetText(ui, config, "previewImagesTextBox", "7");
			ui.Click(config, "previewImagesTextBox_Leave");
			SetText(ui, config, "notificationEmailContents", args[0]);
			ui.ClickModal(config, "notificationEmailContents_Leave");
			Press(ui, ui.Window(MessageBoxForm), "Yes");
			ui.WaitFor(() => Ui.Text(config, "notificationEmailContents") == "Ready.txt", "the template to be copied");
			// Checking the option must write the Run value at once, without Apply: the quoted
			// EtiVoControl.exe path followed by -status.
			ui.On(() => ((CheckBox)ui.Field(config, "runStatusOnStartupCheckbox")).Checked = true);
			Assert.Equal("\"" + Path.Combine(dir, "EtiVoControl.exe") + "\" -status", RunValue());

			// the stand-in notepad.exe is found in the working directory, the program folder
			string cwd = Environment.CurrentDirectory;
			// The working directory is put back in finally, so a failing click does not leave it
			// changed for later scenarios.
			try
			{
				Environment.CurrentDirectory = dir;
				ui.Click(config, "editReadyMailButton_Click");
				ui.Call(config, "viewEtiVoLogLink_LinkClicked", config, null);
				ui.Call(config, "viewSlaveEncoderLogLink_LinkClicked", config, null);
			}
			finally
			{
				Environment.CurrentDirectory = cwd;
			}
			// Each of the three files must have been opened in its own notepad process, which is
			// then killed.
			foreach (string file in new[] { "Ready.txt", "EtiVo.Log", "SlaveEncoder.Log" })
				CloseNotepad(ui, Path.Combine(dir, file));

			TabControl tabs = (TabControl)ui.Field(config, "mainTab");
			ui.On(() => tabs.SelectedIndex = 1);
			Control address = (Control)ui.Field(config, "etivoWebAddress");
			// Entering the address box shows its help text, and leaving it brings back the tab's
			// general help.
			ui.Call(address, "OnMouseEnter", EventArgs.Empty);
			Assert.StartsWith("The address of EtiVoWeb", Ui.Text(config, "helpLabel"));
			ui.Call(address, "OnMouseLeave", EventArgs.Empty);
			Assert.StartsWith("Basic settings:", Ui.Text(config, "helpLabel"));

			ui.Click(config, "applyButton_Click");
			XmlDocument doc = new XmlDocument();
			doc.Load(settings);
			Assert.Equal("http://127.0.0.1:8080/EtiVoWeb", doc.SelectSingleNode("/settings/etiVoWebUrl").InnerText);
			Assert.Equal("Ready.txt", doc.SelectSingleNode("/settings/readyMailFile").InnerText);
			// before[5] is startupInIdleCheckBox, saved as idleStartup: if it was unchecked before
			// the click, it is saved as "true".
			Assert.Equal(before[5] ? "false" : "true", doc.SelectSingleNode("/settings/idleStartup").InnerText);
			// our own save is no outside edit
			System.Threading.Thread.Sleep(2000);
			Assert.Null(ui.On(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().FullName == MessageBoxForm)));

			// A change saved by another program must raise the reload question; Yes must bring the
			// new address into the open window.
			doc.SelectSingleNode("/settings/etiVoWebUrl").InnerText = "http://localhost/Elsewhere";
			doc.Save(settings);
			Press(ui, ui.Window(MessageBoxForm), "Yes");
			ui.WaitFor(() => Ui.Text(config, "etivoWebAddress") == "http://localhost/Elsewhere", "the outside edit to be reloaded");
			ui.Dispose(config);

			config = OpenConfig(ui);
			// Every option must now read the opposite of its state before the clicks.
			Assert.Equal(before.Select(b => !b).ToArray(), Options.Select(o => ui.Get<bool>(ui.Field(config, o), "Checked")).ToArray());
			Assert.Equal("7", Ui.Text(config, "previewImagesTextBox"));
			Assert.Equal("Ready.txt", Ui.Text(config, "notificationEmailContents"));
			Assert.True(ui.Get<bool>(ui.Field(config, "runStatusOnStartupCheckbox"), "Checked"));
			ui.On(() => ((CheckBox)ui.Field(config, "runStatusOnStartupCheckbox")).Checked = false);
			Assert.Null(RunValue());
		}

		private static object RunValue()
		{
			return Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").GetValue("EtiVoSrv.exe");
		}

		/// <summary>Waits for the stand-in notepad.exe with that file and ends it.</summary>
		private static void CloseNotepad(Ui ui, string file)
		{
			// WaitForProgram gives the id of the process started for the file.
			Process.GetProcessById(WaitForProgram("notepad.exe", file)).Kill();
		}

		[Fact]
		public void RedoMetadataFormRegeneratesAFinishedShow()
		{
			using (ServiceHost host = MediaTests.DefaultEncoderHost().Start())
			{
				string show, wmv;
				using (EtiVoServer server = host.Connect())
					wmv = Directory.GetFiles(MediaTests.EncodeShow(host, server, out show), "*.wmv").Single();
				using (MetaDataEditor editor = new MetaDataEditor())
				{
					editor.Open(wmv);
					// A wrong title is written so that only a regeneration can give back one
					// starting with "Demo".
					editor.SetAttribute(WMAttributes.Title, "stale");
				}
				Run(host, "RedoMetadata");
				Assert.StartsWith("Demo", MediaTests.Attribute(wmv, WMAttributes.Title));
			}
		}

		/// <summary>Regenerate Metadata of all shows, as the tray menu opens it.</summary>
		public static void RedoMetadata(Ui ui, string[] args)
		{
			Form redo = ui.Open("EtiVo.Service.UI.RedoMetadataForm, EtiVoSrvDll");
			// Regenerating all shows must be the default choice.
			Assert.True(ui.Get<bool>(ui.Field(redo, "regenAllShowsCheckbox"), "Checked"));
			ui.ClickModal(redo, "okayButton_Click");
			// The window is disposed when the regeneration is over, so this wait covers the whole
			// run.
			ui.WaitFor(() => redo.IsDisposed, "the regeneration to finish");
		}
	}
}
