using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using EtiVo.Service.Api;
using Xunit;

namespace EtiVo.Tests
{
	/// <summary>The tray's EtiVoWeb, its add-in links and balloons.</summary>
	public partial class ControlTests
	{
		[Fact]
		public void TrayOpensTheWebAndWarnsOfProblematicShows()
		{
			int port = ServiceHost.FreePort();
			using (ServiceHost host = new ServiceHost(""))
			using (StandIn web = StandIn.Web(host.Dir, port, "/etivoweb/"))
			{
				host.WriteSettings(ServiceHost.SimulationSettings("<etiVoWebUrl>http://127.0.0.1:" + port + "/etivoweb/</etiVoWebUrl>")
					.Replace("dir=\"Shows\"", "dir=\"" + host.ShowsDir + "\""));
				host.Start();
				Run(host, "TrayShellJobs", host.ShowsDir);
				Assert.Contains("GET /etivoweb/", web.Log);
			}
		}

		/// <summary>
		/// The balloon of an empty EtiVo opens Queue Shows; EtiVoWeb opens the service's web
		/// address in the browser; the add-in links offer their sites; the daily search for
		/// problematic shows raises its balloon, which opens their window.
		/// </summary>
		public static void TrayShellJobs(Ui ui, string[] args)
		{
			// the programs the shell starts are found in the program folder, as when it is started there
			string cwd = Environment.CurrentDirectory;
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			try
			{
				Form status = ui.Open("EtiVo.Control.StatusForm");
				ui.WaitFor(() => ui.Field(status, "m_currentBaloon") != null, "the balloon of an empty EtiVo");
				ui.Click(status, "statusNotification_BalloonClick");
				ui.Window("EtiVo.Control.ManualQueueForm");
				ui.Click(status, "navigateEtiVoWebMenu_Click");
				End(WaitForProgram("explorer.exe", "/etivoweb/"));

				foreach (string addin in new[] { "runAccTiVoMenu_Click", "runEtiVoFaceMenu_Click" })
				{
					ui.ClickModal(status, addin);
					Form offer = ui.Window("System.Windows.Forms.MessageBox+MessageBoxForm");
					Assert.Equal("EtiVo", ui.Get<string>(offer, "Text"));
					ui.Press(offer, "No");
				}

				string broken = Path.Combine(args[0], "Broken.show");
				Directory.CreateDirectory(broken);
				File.WriteAllText(Path.Combine(broken, "Broken.ty"), "not a show");
				Assert.NotNull(ui.Field(status, "m_timer"));
				// the daily search, on a thread of its own as its timer runs it
				status.GetType().GetMethod("SearchJob", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(status, new object[] { null });
				object balloon = ui.Field(status, "m_currentBaloon");
				Assert.Equal("Found problematic shows", (string)ui.Field(balloon, "Title"));
				Assert.StartsWith("EtiVo has detected 1 problematic show(s). These shows are taking up 10 on your harddrive(s)", (string)ui.Field(balloon, "Text"));
				ui.Click(status, "statusNotification_BalloonClick");
				ui.Window("EtiVo.Control.BadShowsForm");
			}
			finally
			{
				Environment.CurrentDirectory = cwd;
			}
		}

		[Fact]
		public void QueueStatusPlaysAFinishedShowAndOpensItsFolder()
		{
			// the encoder element without a type, as the configuration window leaves it: the default encoder
			using (ServiceHost host = MediaTests.DefaultEncoderHost("<encoder />").Start())
			{
				string show, folder;
				using (EtiVoServer server = host.Connect())
					folder = MediaTests.EncodeShow(host, server, out show);
				Run(host, "PlayAndOpenDirectory", show, folder);
			}
		}

		/// <summary>Queue Status: Play plays the finished show's file, Open Directory shows its folder.</summary>
		public static void PlayAndOpenDirectory(Ui ui, string[] args)
		{
			string cwd = Environment.CurrentDirectory;
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			try
			{
				Form status = ui.Open("EtiVo.Control.StatusForm");
				ui.Click(status, "queueStatusMenuItem_Click");
				Form queue = ui.Window("EtiVo.Control.QueuedShowsForm");
				ui.Select(ui.WaitForItem((ListView)ui.Field(queue, "completedShowsList"), args[0], "the finished show"));
				ui.Click(queue, "completedContextMenu_Popup");
				Assert.True(ui.Get<bool>(ui.Field(queue, "playFromLanMenuItem"), "Enabled"));
				ui.Click(queue, "playFromLanMenuItem_Click");
				End(WaitForProgram("ffplay", args[1] + Path.DirectorySeparatorChar));
				ui.Click(queue, "openDirectoryMenuItem_Click");
				End(WaitForProgram("explorer.exe", args[1]));
			}
			finally
			{
				Environment.CurrentDirectory = cwd;
			}
		}

		/// <summary>
		/// Mono's installutil uninstalls EtiVoSrv.exe from a copy of the program folder, with a
		/// registry of its own holding the Run key: the running status program is closed and its Run
		/// value goes. (Its
		/// install stops at OnBeforeInstall: Mono's installutil gives the installer no Context.)
		/// </summary>
		[Fact]
		public void InstallUtilUninstallRemovesTheRunValue()
		{
			using (ServiceHost host = new ServiceHost(""))
			{
				string registry = Path.Combine(host.Dir, "registry");
				string values = Path.Combine(registry, "LocalMachine", "software", "microsoft", "windows", "currentversion", "run", "values.xml");
				Directory.CreateDirectory(Path.GetDirectoryName(values));
				File.WriteAllText(values, "<values><value name=\"EtiVoSrv.exe\" type=\"string\">" + Path.Combine(host.Dir, "EtiVoControl.exe -status") + "</value></values>");
				ProcessStartInfo info = new ProcessStartInfo("mono", "EtiVoControl.exe -status");
				info.WorkingDirectory = host.Dir;
				info.UseShellExecute = false;
				info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
				Process status = Process.Start(info);
				Thread.Sleep(3000);
				info.Arguments = "/usr/lib/mono/4.5/installutil.exe /u EtiVoSrv.exe";
				info.RedirectStandardOutput = true;
				using (Process p = Process.Start(info))
				{
					string output = p.StandardOutput.ReadToEnd();
					p.WaitForExit();
					Assert.Contains("M: OnAfterUninstall", output);
					Assert.DoesNotContain("Can not", output);
				}
				// the status program of this folder was closed before the uninstall
				Assert.True(status.WaitForExit(10000));
				Assert.DoesNotContain("EtiVoSrv.exe", File.ReadAllText(values));
			}
		}

		/// <summary>The id of a running program whose command line holds these words.</summary>
		private static int WaitForProgram(string program, string words)
		{
			int found = 0;
			new Ui().WaitFor(() => (found = FindProgram(program, words)) != 0, program + " " + words);
			return found;
		}

		/// <summary>The id of a running program whose command line holds these words, else 0.</summary>
		private static int FindProgram(string program, string words)
		{
			foreach (string dir in Directory.GetDirectories("/proc"))
			{
				int pid;
				if (!int.TryParse(Path.GetFileName(dir), out pid))
					continue;
				string line;
				try { line = File.ReadAllText(Path.Combine(dir, "cmdline")).Replace('\0', ' '); }
				catch (IOException) { continue; }
				catch (UnauthorizedAccessException) { continue; }
				if (line.Contains(program) && line.Contains(words))
					return pid;
			}
			return 0;
		}

		/// <summary>
		/// Ends a program this test started, once it has run a little; the player may have ended
		/// by itself with the three-second show.
		/// </summary>
		private static void End(int pid)
		{
			Thread.Sleep(3000);
			try { Process.GetProcessById(pid).Kill(); }
			catch (ArgumentException) { }
			catch (InvalidOperationException) { }
		}
	}
}
