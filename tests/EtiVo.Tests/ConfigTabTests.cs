/*
 * Drives the control program's configuration window through the Ui helper to check that edits on
 * its list tabs are saved and used by the service. Each fact builds a ServiceHost, then calls Run
 * with the name of a static scenario method and its string arguments. The scenario opens the
 * window, clicks handlers by name and answers modal dialogs. It then applies, disposes the window
 * and reopens it to read the values back. Afterwards the fact reads Settings.Xml directly, then
 * starts the service and queries it through its API, so each change is checked in the window, in
 * the file and in the running service.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using EtiVo.Service.Api;
using Xunit;

namespace EtiVo.Tests
{
	/// <summary>The configuration window's list tabs: Locations, Signatures, Encoding Profiles, Formats.</summary>
	public partial class ControlTests
	{
		[Fact]
		public void ConfigLocationsAndSignaturesReachTheService()
		{
			// The host starts with empty settings; the simulation settings written next give the
			// existing Shows location an absolute folder and drop its http attribute.
			using (ServiceHost host = new ServiceHost(""))
			{
				string old = Path.Combine(host.Dir, "Shows");
				string added = Path.Combine(host.Dir, "New");
				Directory.CreateDirectory(added);
				host.WriteSettings(ServiceHost.SimulationSettings("").Replace("dir=\"Shows\" http=\"http://localhost/Shows/\"", "dir=\"" + old + "\""));
				int port = ServiceHost.FreePort();
				// StandIn.Web serves the added folder under /New/ on a free port and logs each
				// request, so the location test can be seen fetching over HTTP.
				using (StandIn web = StandIn.Web(added, port, "/New/"))
				{
					// The scenario gets args[0] as the new folder and args[1] as its web address.
					Run(host, "LocationsAndSignatures", added, "http://127.0.0.1:" + port + "/New/");
					// The log is read inside the using block, while the web server still exists.
					Assert.Contains("GET /New/EtiVoTest", web.Log);
				}
				XmlDocument doc = new XmlDocument();
				doc.Load(Path.Combine(host.Dir, "Settings.Xml"));
				// SelectSingleNode takes the first location, so an old location left ahead of the
				// added one would fail here.
				Assert.Equal(added, doc.SelectSingleNode("/settings/locations/location/@dir").Value);
				Assert.Equal("{Title}-{Episode}", doc.SelectSingleNode("/settings/showSignatures/showSignature[@title='The Simpsons']/@signature").Value);

				// The service is started only after the window has saved, so it loads the changed
				// settings.
				host.Start();
				using (EtiVoServer server = host.Connect())
				{
					StatusResult status = (StatusResult)server.GetStatus();
					// Assert.Single fails unless the service reports exactly one location.
					Assert.Equal(added, ((EtiVo.Service.Api.WebService.LocationInfo)Assert.Single(status.LocationList)).LocationDir);
					string[] shows = ((QueueListResult)server.GetNotQueuedList(Source)).List.Cast<ShowQueueItem>().Select(i => i.ShowName).ToArray();
					// Not-queued shows are named by the saved signature, each field in braces and
					// joined by a hyphen, so the configured title appears as a braced prefix.
					Assert.Contains(shows, s => s.StartsWith("{The Simpsons}-{"));
				}
			}
		}

		/// <summary>
		/// Locations: adds one (its folder by the browser), tests both (files and HTTP), removes the
		/// old one; Signatures: adds one, a custom pattern and its example; Apply, then read back.
		/// </summary>
		public static void LocationsAndSignatures(Ui ui, string[] args)
		{
			Form config = OpenConfig(ui);
			ListView locations = (ListView)ui.Field(config, "locationsList");
			Tab(ui, config, "Locations");
			// Add New is a plain click; the dir and http boxes are then filled with the scenario's
			// arguments.
			ui.Click(config, "locationsAddNewButton_Click");
			SetText(ui, config, "locationDirTextbox", args[0]);
			SetText(ui, config, "locationHttpTextbox", args[1]);
			// The browse button opens a modal folder dialog, so ClickModal is used; OK keeps the
			// folder already typed, which the read-back after reopening expects to equal args[0].
			ui.ClickModal(config, "locationBrowseFolderButton_Click");
			ui.Press(ui.Window("System.Windows.Forms.CommonDialog+DialogForm"), "OK");
			ui.ClickModal(config, "locationsTestButton_Click");
			ui.Press(ui.Window("System.Windows.Forms.MessageBox+MessageBoxForm"), "OK");
			// The location test writes its result into the third column of each row; after the one
			// message box closes, both rows must read Success!.
			Assert.Equal(new[] { "Success!", "Success!" }, (string[])ui.On(() => locations.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text).ToArray()));
			// Item 0 is the old location, listed before the added one.
			ui.Select((ListViewItem)ui.On(() => locations.Items[0]));
			ui.ClickModal(config, "removeLocationButton_Click");
			// Removal asks for confirmation, and Yes confirms it.
			ui.Press(ui.Window("System.Windows.Forms.MessageBox+MessageBoxForm"), "Yes");
			// the handler removes it once the question has closed
			ui.WaitFor(() => ui.Get<int>(ui.Get<object>(locations, "Items"), "Count") == 1, "the old location to go");

			Tab(ui, config, "Signatures");
			ui.Click(config, "signatureAddNewButton_Click");
			SetText(ui, config, "signatureTitleTextbox", "The Simpsons");
			// Choosing the custom pattern fills its textbox with the default pattern of all four
			// fields, which is checked before it is replaced.
			ui.On(() => ((RadioButton)ui.Field(config, "otherSignatureRadio")).Checked = true);
			Assert.Equal("{Title}{AirDate}{Episode}{Channel}", Ui.Text(config, "otherSignatureTextbox"));
			SetText(ui, config, "otherSignatureTextbox", "{Title}-{Episode}");
			// The example box follows the pattern: {Title}-{Episode} gives the sample title and
			// episode, each in braces, joined by a hyphen.
			Assert.Equal("{The Simpsons}-{Bart does something funny}", Ui.Text(config, "signatureExampleTextbox"));
			// Apply is what saves. The window is then disposed so that the next OpenConfig shows
			// what was stored.
			ui.Click(config, "applyButton_Click");
			ui.Dispose(config);

			config = OpenConfig(ui);
			locations = (ListView)ui.Field(config, "locationsList");
			Tab(ui, config, "Locations");
			Assert.Equal(args[0], (string)ui.On(() => locations.Items.Cast<ListViewItem>().Single().Text));
			ListView signatures = (ListView)ui.Field(config, "signaturesList");
			Tab(ui, config, "Signatures");
			// Selecting the saved signature loads it into the editor, so the radio button and the
			// example reflect the stored pattern.
			ui.Select((ListViewItem)ui.On(() => signatures.Items.Cast<ListViewItem>().Single(i => i.Text == "The Simpsons")));
			Assert.True(ui.Get<bool>(ui.Field(config, "otherSignatureRadio"), "Checked"));
			Assert.Equal("{The Simpsons}-{Bart does something funny}", Ui.Text(config, "signatureExampleTextbox"));
			// with no signature selected the title is not asked for: Cancel closes the window
			ui.On(() => { signatures.SelectedItems.Clear(); return null; });
			Assert.False(ui.Get<bool>(ui.Field(config, "signatureTitleTextbox"), "Enabled"));
			ui.Click(config, "cancelButton_Click");
			// Visible being false shows that Cancel closed the window without any prompt.
			Assert.False(ui.Get<bool>(config, "Visible"));
		}

		[Fact]
		public void ConfigProfilesAndFormatsAreTestedAndReachTheService()
		{
			// The profile to add is a copy of Default.wme placed in a Profiles folder outside
			// host.Dir, so adding it has to bring it into the program folder.
			using (ServiceHost host = new ServiceHost(ServiceHost.SimulationSettings("")))
			{
				string outside = Path.Combine(host.Dir, "Profiles");
				Directory.CreateDirectory(outside);
				File.Copy(Path.Combine(host.Dir, "Default.wme"), Path.Combine(outside, "Fast.wme"));
				// the preview test counts every image in its folder: none left from before
				string previews = Path.Combine(Path.GetTempPath(), "EtiVoTest");
				if (Directory.Exists(previews))
					Directory.Delete(previews, true);
				// args[0] is the outside profile, and args[1] is the movie used for the format's
				// preview test.
				Run(host, "ProfilesAndFormats", Path.Combine(outside, "Fast.wme"), Path.Combine(host.Dir, "sample.mpg"));

				XmlDocument doc = new XmlDocument();
				doc.Load(Path.Combine(host.Dir, "Settings.Xml"));
				// The saved profile names only the bare file, not the outside path, and the file
				// itself must now be in host.Dir.
				Assert.Equal("Fast.wme", doc.SelectSingleNode("/settings/encoderSettings/encoderSetting/@file").Value);
				Assert.Equal("Fast", doc.SelectSingleNode("/settings/encoderSettings/encoderSetting/@description").Value);
				Assert.True(File.Exists(Path.Combine(host.Dir, "Fast.wme")));
				XmlElement format = (XmlElement)doc.SelectSingleNode("/settings/formats/format[@ext='mpg']");
				Assert.Equal("MPEG", format.GetAttribute("name"));
				// The check box is saved as the text True.
				Assert.Equal("True", format.GetAttribute("avoidPreviews"));

				host.Start();
				// Only Fast.wme is listed by the running service, so the removed Default profile
				// is gone there too.
				using (EtiVoServer server = host.Connect())
					Assert.Equal(new[] { "Fast.wme" }, ((EncoderSettingListResult)server.GetEncoderSettingList()).Cast<EncoderSettingItem>().Select(p => p.Name).ToArray());
			}
		}

		/// <summary>
		/// Encoding Profiles: adds one (browsed outside the program folder, copied in), moves it up,
		/// tests the files, removes the old one; Formats: adds one, avoids its previews, tests its
		/// preview images; Apply, then read back.
		/// </summary>
		public static void ProfilesAndFormats(Ui ui, string[] args)
		{
			Form config = OpenConfig(ui);
			ListView profiles = (ListView)ui.Field(config, "encoderProfileList");
			Tab(ui, config, "Encoding Profiles");
			// Add New opens a file dialog modally. ChooseFile enters the outside file, and Yes
			// answers the question that follows it.
			ui.ClickModal(config, "encoderProfileAddNewButton_Click");
			ChooseFile(ui, config, "openEncoderProfileFileDialog", args[0]);
			ui.Press(ui.Window("System.Windows.Forms.MessageBox+MessageBoxForm"), "Yes");
			// The file name box turns to the bare name only after the copy, so the scenario waits
			// for it instead of reading it at once.
			ui.WaitFor(() => Ui.Text(config, "encoderProfileFileNameTextbox") == "Fast.wme", "the profile to be copied");
			SetText(ui, config, "encoderProfileDescriptionTextBox", "Fast");
			// Moving up puts the new profile first, so the expected rows are Fast, then Default.
			ui.Click(config, "profileMoveUpButton_Click");
			ui.ClickModal(config, "encoderProfileTestButton_Click");
			ui.Press(ui.Window("System.Windows.Forms.MessageBox+MessageBoxForm"), "OK");
			// Each row is joined as file:description:result, for example Fast.wme:Fast:Success!.
			Assert.Equal(new[] { "Fast.wme:Fast:Success!", "Default.wme:Default:Success!" }, (string[])ui.On(() => profiles.Items.Cast<ListViewItem>()
				.Select(i => i.Text + ":" + i.SubItems[1].Text + ":" + i.SubItems[2].Text).ToArray()));
			// After the move, item 1 is Default, the profile to remove.
			ui.Select((ListViewItem)ui.On(() => profiles.Items[1]));
			ui.ClickModal(config, "encoderProfileRemoveButton_Click");
			ui.Press(ui.Window("System.Windows.Forms.MessageBox+MessageBoxForm"), "Yes");
			ui.WaitFor(() => ui.Get<int>(ui.Get<object>(profiles, "Items"), "Count") == 1, "the old profile to go");

			Tab(ui, config, "Formats");
			ui.Click(config, "videoFormatAddButton_Click");
			SetText(ui, config, "videoFormatExtensionTextbox", "mpg");
			SetText(ui, config, "videoFormatNameTextbox", "MPEG");
			ui.On(() => ((CheckBox)ui.Field(config, "videoFormatAvoidPreviewCheckbox")).Checked = true);
			// Testing a format first shows a message box, then a file dialog asking for a movie to
			// make previews from.
			ui.ClickModal(config, "testFormat_Click");
			ui.Press(ui.Window("System.Windows.Forms.MessageBox+MessageBoxForm"), "OK");
			ChooseFile(ui, config, "openFormatTestFile", args[1]);
			// The image viewer must hold at least one preview; the fact cleared the temporary
			// EtiVoTest folder, so only images from this run count.
			Form images = ui.Window("EtiVo.Service.UI.ImageViewerForm");
			Assert.NotEqual(0, ui.Get<int>(ui.Get<object>(ui.Field(images, "imageList"), "Items"), "Count"));
			ui.Press(images, "OK");
			ui.Click(config, "applyButton_Click");
			ui.Dispose(config);

			config = OpenConfig(ui);
			profiles = (ListView)ui.Field(config, "encoderProfileList");
			Tab(ui, config, "Encoding Profiles");
			// Single fails unless exactly one profile is left after reopening.
			Assert.Equal("Fast.wme", (string)ui.On(() => profiles.Items.Cast<ListViewItem>().Single().Text));
			ListView formats = (ListView)ui.Field(config, "videoFormatList");
			Tab(ui, config, "Formats");
			ui.Select((ListViewItem)ui.On(() => formats.Items.Cast<ListViewItem>().Single(i => i.Text == "mpg")));
			Assert.True(ui.Get<bool>(ui.Field(config, "videoFormatAvoidPreviewCheckbox"), "Checked"));
		}

		/// <summary>Picks a file in an open file dialog of the window: its name typed, then Open.</summary>
		private static void ChooseFile(Ui ui, Form config, string dialog, string file)
		{
			// The dialog object comes from a field of the window; its common dialog form is looked
			// up before the name is typed into its combo box.
			object files = ui.Field(config, dialog);
			ui.Window("System.Windows.Forms.CommonDialog+DialogForm");
			SetText(ui, files, "fileNameComboBox", file);
			// Open is clicked with PerformClick inside ui.On, and the delegate returns null to fit
			// that call.
			ui.On(delegate { ((Button)ui.Field(files, "openSaveButton")).PerformClick(); return null; });
		}

		/// <summary>Starts the control program without arguments and returns its configuration window.</summary>
		private static Form OpenConfig(Ui ui)
		{
			ui.Start();
			// The window is found by its type name.
			return ui.Window("EtiVo.Service.UI.ConfigForm");
		}

		/// <summary>Shows a tab of the configuration window, as a click on it does.</summary>
		private static void Tab(Ui ui, Form config, string text)
		{
			TabControl tabs = (TabControl)ui.Field(config, "mainTab");
			// Single fails when no tab, or more than one tab, has this text; setting SelectedTab
			// does what a click on the tab would.
			ui.On(() => tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(t => t.Text == text));
		}
	}
}
