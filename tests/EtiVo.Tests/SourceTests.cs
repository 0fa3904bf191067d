using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using EtiVo.Service.Api;
using Xunit;

namespace EtiVo.Tests
{
	/// <summary>
	/// The video sources of the service against the TiVo stand-in (stubs/TiVo) and, for another
	/// EtiVo, the static web server stand-in (stubs/WebServer).
	/// </summary>
	public class SourceTests
	{
		private const string Mak = "1234567890";
		private const string TiVoName = "Living Room";
		/// <summary>
		/// Signatures as the service builds them from the info files: {title}{air
		/// date}{episode}{callsign}, for example airDate 2004-11-09 becoming 11-09-2004. Tiny has
		/// no airDate, so its second part is empty.
		/// </summary>
		private const string Simpsons = "{The Simpsons}{11-09-2004}{Bart Gets Famous}{KQPC}";
		private const string News = "{Evening News}{01-04-2005}{Tuesday}{KABC}";
		private const string Tiny = "{Tiny}{}{Short}{KTIN}";

		/// <summary>The TiVo's recordings: two shows and one too small to be a show.</summary>
		private static string MakeShows()
		{
			// A new folder per call, so tests never share or clean up recordings.
			string dir = Path.Combine(Path.GetTempPath(), "tivo-shows-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			MakeShow(dir, "simpsons", 1200000, "title: The Simpsons\nepisode: Bart Gets Famous\nchannel: 5\ncallsign: KQPC\nairDate: 2004-11-09\nrecordDate: 2004-10-22 06:00\n");
			MakeShow(dir, "news", 1300000, "title: Evening News\nepisode: Tuesday\nchannel: 7\ncallsign: KABC\nairDate: 2005-01-04\nrecordDate: 2005-01-04 18:00\n");
			// Only 1000 bytes: too small to pass as a show, which SourceErrorsAreReported expects
			// to fail.
			MakeShow(dir, "tiny", 1000, "title: Tiny\nepisode: Short\nchannel: 9\ncallsign: KTIN\n");
			return dir;
		}

		private static void MakeShow(string dir, string name, int size, string info)
		{
			// The video is all zero bytes; only its size matters to the sources.
			File.WriteAllBytes(Path.Combine(dir, name + ".mpg"), new byte[size]);
			File.WriteAllText(Path.Combine(dir, name + ".info"), info);
		}

		/// <summary>The simulation settings with these sources instead of the simulation source.</summary>
		private static string Settings(string sources, string extra)
		{
			string settings = ServiceHost.SimulationSettings(extra);
			// Replaces everything from the opening sources tag to just past the closing one, so
			// the simulation settings must contain one sources element.
			int start = settings.IndexOf("<sources>");
			int end = settings.IndexOf("</sources>") + "</sources>".Length;
			return settings.Substring(0, start) + "<sources>" + sources + "</sources>" + settings.Substring(end);
		}

		private static string MfsSource(string type, int ftp)
		{
			return "<source name=\"" + type + "\" type=\"EtiVo.Service." + type + "Source\" host=\"127.0.0.1\" port=\"" + ftp + "\" passive=\"True\" />";
		}

		/// <summary>A source lists in the background: asks until it has at least count shows.</summary>
		private static ShowQueueItem[] List(ServiceHost host, EtiVoServer server, string source, int count)
		{
			ShowQueueItem[] items = null;
			// The assignment inside the lambda keeps the last list read, so the caller gets the
			// list that met the count without asking again.
			host.WaitFor(() => (items = ((QueueListResult)server.GetNotQueuedList(source)).List.Cast<ShowQueueItem>().ToArray()).Length >= count,
				60, source + " to list " + count + " shows");
			return items;
		}

		private static void AssertListed(ShowQueueItem[] items)
		{
			// Single fails if the show is missing or listed twice.
			ShowQueueItem simpsons = items.Single(i => i.ShowName == Simpsons);
			Assert.Equal("The Simpsons", simpsons.Title);
			Assert.Equal("Bart Gets Famous", simpsons.Episode);
			Assert.Equal("5", simpsons.Channel);
			Assert.Equal(new DateTime(2004, 11, 9), simpsons.AirDate);
			Assert.Equal(new DateTime(2005, 1, 4), items.Single(i => i.ShowName == News).AirDate);
		}

		/// <summary>Queues the show and waits until it leaves the pipeline; returns it as completed.</summary>
		private static ShowQueueItem Processed(ServiceHost host, EtiVoServer server, string source, string show)
		{
			Assert.Equal(100, ((CodeResult)server.UEnqueue(show, "Default.wme", source)).ResultNumber);
			return Done(host, server, show);
		}

		private static ShowQueueItem Done(ServiceHost host, EtiVoServer server, string show)
		{
			ShowQueueItem done = null;
			// The completed list holds failed shows as well as successful ones, so this returns on
			// either outcome.
			host.WaitFor(() => (done = ((QueueListResult)server.GetCompletedList()).List.Cast<ShowQueueItem>()
				.FirstOrDefault(i => i.ShowName == show)) != null, 90, show + " to be done");
			return done;
		}

		/// <summary>Processes the show and checks it finished: its folder holds its info and its video.</summary>
		private static string Finish(ServiceHost host, EtiVoServer server, string source, string show)
		{
			ShowQueueItem done = Processed(host, server, source, show);
			// FailReason becomes the message, so a failure says why.
			Assert.True(done.ItemStatusString == "Success", done.FailReason);
			// Each host is fresh, so its Shows folder holds exactly the one folder for this show.
			string folder = Directory.GetDirectories(host.ShowsDir, "*.show").Single();
			Assert.True(File.Exists(Path.Combine(folder, "EtiVoInfo.Xml")));
			Assert.Single(Directory.GetFiles(folder, "*.wmv"));
			return folder;
		}

		[Fact]
		public void TiVoToGoSourceListsAndFetchesAShow()
		{
			string shows = MakeShows();
			int beacon = ServiceHost.FreePort();
			using (StandIn tivo = StandIn.TiVo(shows, "--mak " + Mak + " --web " + ServiceHost.FreePort() + " --beacon " + beacon))
			using (ServiceHost host = new ServiceHost(Settings(
				"<source name=\"TTG\" type=\"EtiVo.Service.TiVoToGoSource\" host=\"" + TiVoName + "\" />",
				"<tivoToGo><mak>" + Mak + "</mak></tivoToGo>\n<ttgTrackerPort>" + beacon + "</ttgTrackerPort>")).Start())
			using (EtiVoServer server = host.Connect())
			{
				// the host is the TiVo's name, found through its discovery beacon
				AssertListed(List(host, server, "TTG", 3));
				Finish(host, server, "TTG", Simpsons);
				// The log proves the service downloaded that show's own file.
				Assert.Contains("GET /download/simpsons.mpg", tivo.Log);
			}
		}

		[Fact]
		public void MfsFtpSourceListsAndFetchesAShow()
		{
			string shows = MakeShows();
			int ftp = ServiceHost.FreePort();
			using (StandIn tivo = StandIn.TiVo(shows, "--ftp " + ftp))
			using (ServiceHost host = new ServiceHost(Settings(MfsSource("MfsFtp", ftp), "")).Start())
			using (EtiVoServer server = host.Connect())
			{
				AssertListed(List(host, server, "MfsFtp", 3));
				string folder = Finish(host, server, "MfsFtp", Simpsons);
				// The MFS source writes the show's details into ShowInfo.xml in the show folder.
				Assert.Contains("<Title>The Simpsons</Title>", File.ReadAllText(Path.Combine(folder, "ShowInfo.xml")));
				Assert.True(File.Exists(Path.Combine(shows, "simpsons.mpg")));
			}
		}

		[Fact]
		public void OldMfsFtpSourceListsAndFetchesAShow()
		{
			string shows = MakeShows();
			int ftp = ServiceHost.FreePort();
			using (StandIn tivo = StandIn.TiVo(shows, "--ftp " + ftp))
			using (ServiceHost host = new ServiceHost(Settings(MfsSource("OldMfsFtp", ftp), "")).Start())
			using (EtiVoServer server = host.Connect())
			{
				AssertListed(List(host, server, "OldMfsFtp", 3));
				Finish(host, server, "OldMfsFtp", News);
				// The old MFS source retrieves the show by a {title}{episode} path.
				Assert.Contains("RETR {Evening News}{Tuesday}", tivo.Log);
			}
		}

		[Fact]
		public void EtiVoSourceListsAndFetchesAShowOfAnotherEtiVo()
		{
			int web = ServiceHost.FreePort();
			using (ServiceHost remote = new ServiceHost(ServiceHost.SimulationSettings("")
				.Replace("http://localhost/Shows/", "http://127.0.0.1:" + web + "/Shows/")).Start())
			using (StandIn iis = StandIn.Web(remote.ShowsDir, web, "/Shows/"))
			{
				// a finished show of the other EtiVo
				ShowQueueItem show;
				using (EtiVoServer server = remote.Connect())
				{
					show = List(remote, server, "Simulation", 10).First(i => i.Title == "The Simpsons");
					Finish(remote, server, "Simulation", show.ShowName);
				}

				using (ServiceHost host = new ServiceHost(Settings("<source name=\"Remote\" type=\"EtiVo.Service.EtiVoSource\">" +
					"<etivo host=\"127.0.0.1\" port=\"" + remote.Port + "\" /></source>", "")).Start())
				using (EtiVoServer server = host.Connect())
				{
					// Single holds because the remote has finished exactly one show.
					ShowQueueItem listed = List(host, server, "Remote", 1).Single();
					Assert.Equal(show.ShowName, listed.ShowName);
					Assert.Equal(show.Episode, listed.Episode);
					Assert.Equal(show.Channel, listed.Channel);
					Assert.Equal(show.AirDate, listed.AirDate);
					Finish(host, server, "Remote", show.ShowName);
					Assert.Contains(".wmv", iis.Log);
				}
			}
		}

		[Fact]
		public void SourceErrorsAreReported()
		{
			string shows = MakeShows();
			int web = ServiceHost.FreePort(), ftp = ServiceHost.FreePort();
			using (StandIn tivo = StandIn.TiVo(shows, "--mak 9999999999 --web " + web + " --ftp " + ftp))
			using (ServiceHost host = new ServiceHost(Settings(
				"<source name=\"WrongKey\" type=\"EtiVo.Service.TiVoToGoSource\" host=\"127.0.0.1:" + web + "\" />" +
				"<source name=\"Unreachable\" type=\"EtiVo.Service.TiVoToGoSource\" host=\"127.0.0.1:" + ServiceHost.FreePort() + "\" />" +
				"<source name=\"Unknown\" type=\"EtiVo.Service.TiVoToGoSource\" host=\"Kitchen\" />" +
				MfsSource("MfsFtp", ftp).Replace("name=\"MfsFtp\"", "name=\"Küche\""),
				"<tivoToGo><mak>" + Mak + "</mak></tivoToGo>\n<ttgTrackerPort>" + ServiceHost.FreePort() + "</ttgTrackerPort>")).Start())
			using (EtiVoServer server = host.Connect())
			{
				// the MFS FTP source, named with a non-ASCII letter, lists; a show too small is fetched
				// again a few times before it fails; meanwhile the list errors
				List(host, server, "Küche", 3);
				Assert.Equal(100, ((CodeResult)server.UEnqueue(Tiny, "Default.wme", "Küche")).ResultNumber);

				string[] failing = { "WrongKey", "Unreachable", "Unknown" };
				foreach (string source in failing)
					Assert.Empty(((QueueListResult)server.GetNotQueuedList(source)).List);
				VideoSourceListResult sources = null;
				// Polled until every failing source reports NotOk; the assignment keeps the last
				// list so the messages can be checked.
				host.WaitFor(() => failing.All(s => (sources = (VideoSourceListResult)server.GetVideoSourceList())[s].SourceStatusString == "NotOk"),
					60, "the TiVo To Go sources to fail");
				Assert.Equal("The TiVo did not accept the media access key. Check the TiVo To Go settings.", sources["WrongKey"].Progress);
				Assert.Contains("Connection refused", sources["Unreachable"].Progress);
				Assert.Equal("Could not read the show list from the TiVo: EtiVo is still searching for this TiVo on the network...", sources["Unknown"].Progress);

				ShowQueueItem tiny = Done(host, server, Tiny);
				Assert.Equal("Failed", tiny.ItemStatusString);
				Assert.Contains("File retrieved from FTP - size is too small.", tiny.FailReason);
			}
		}

		[Fact]
		public void DeleteAfterEncodeRemovesTheShowFromTheMfsSource()
		{
			string shows = MakeShows();
			int ftp = ServiceHost.FreePort();
			using (StandIn tivo = StandIn.TiVo(shows, "--ftp " + ftp))
			using (ServiceHost host = new ServiceHost(Settings(MfsSource("MfsFtp", ftp),
				"<deleteAfterEncode>The Simpsons;Other Show</deleteAfterEncode>")).Start())
			using (EtiVoServer server = host.Connect())
			{
				// two shows of the title queued back to back: the listing of the second UENQ leaves
				// the first, still queued, on the TiVo
				MakeShow(shows, "simpsons2", 1200000, "title: The Simpsons\nepisode: Lisa's Pony\nchannel: 5\ncallsign: KQPC\nairDate: 2004-11-16\n");
				string second = "{The Simpsons}{11-16-2004}{Lisa's Pony}{KQPC}";
				List(host, server, "MfsFtp", 4);
				Assert.Equal(100, ((CodeResult)server.UEnqueue(Simpsons, "Default.wme", "MfsFtp")).ResultNumber);
				Assert.Equal(100, ((CodeResult)server.UEnqueue(second, "Default.wme", "MfsFtp")).ResultNumber);
				foreach (string show in new[] { Simpsons, second })
				{
					ShowQueueItem done = Done(host, server, show);
					Assert.True(done.ItemStatusString == "Success", done.FailReason);
				}
				// Deletion happens after processing, so it is polled.
				host.WaitFor(() => !File.Exists(Path.Combine(shows, "simpsons.mpg")) && !File.Exists(Path.Combine(shows, "simpsons2.mpg")), 30, "the shows to be deleted from the TiVo");
				// each once, by its own cleanup after it was fetched
				string log = tivo.Log;
				// Exactly one DELE for the first show, and it comes after its RETR.
				Assert.Single(log.Split('\n'), l => l.Contains("DELE /ty/{The Simpsons}{Bart Gets Famous}"));
				Assert.True(log.IndexOf("RETR /ty/{The Simpsons}{Bart Gets Famous}") < log.IndexOf("DELE /ty/{The Simpsons}{Bart Gets Famous}"), log);
				// This title is not in deleteAfterEncode, so its recording stays.
				Assert.True(File.Exists(Path.Combine(shows, "news.mpg")));
			}
		}

		[Fact]
		public void AutoDetectAddsADiscoveredTiVoAsTiVoToGoSource()
		{
			string shows = MakeShows();
			int beacon = ServiceHost.FreePort();
			using (StandIn tivo = StandIn.TiVo(shows, "--web " + ServiceHost.FreePort() + " --beacon " + beacon))
			using (ServiceHost host = new ServiceHost(Settings("",
				"<tivoToGo><mak>" + StandIn.DefaultMak + "</mak></tivoToGo>\n<ttgTrackerPort>" + beacon + "</ttgTrackerPort>")))
			{
				// The configuration program's part, here in this process: the program folder's
				// EtiVoSrvDll with its Settings.Xml; a user waits for the TiVos and answers Yes.
				Assembly dll = Assembly.LoadFrom(Path.Combine(host.Dir, "EtiVoSrvDll.dll"));
				object writer = Activator.CreateInstance(dll.GetType("EtiVo.Service.Management.ConfigWriter"));
				writer.GetType().GetMethod("Load").Invoke(writer, null);
				// Run twice; the Single assertion below then shows that a second detection adds no
				// duplicate source.
				AutoDetect(dll, writer);
				AutoDetect(dll, writer);
				// Type.EmptyTypes selects the parameterless Save overload.
				writer.GetType().GetMethod("Save", Type.EmptyTypes).Invoke(writer, null);

				XmlDocument settings = new XmlDocument();
				settings.Load(Path.Combine(host.Dir, "Settings.Xml"));
				XmlElement source = (XmlElement)settings.SelectSingleNode("/settings/sources/source");
				Assert.Single(settings.SelectNodes("/settings/sources/source"));
				Assert.Equal(TiVoName, source.GetAttribute("name"));
				Assert.Equal("EtiVo.Service.TiVoToGoSource", source.GetAttribute("type"));
				Assert.Equal(TiVoName, source.GetAttribute("host"));

				// The service with the new source finds that TiVo by its name too (its own beacon
				// port: a unicast beacon reaches one listener).
				int serviceBeacon = ServiceHost.FreePort();
				// Changed in the saved file before Start, so the service reads the new beacon
				// port.
				settings.SelectSingleNode("/settings/ttgTrackerPort").InnerText = serviceBeacon.ToString();
				settings.Save(Path.Combine(host.Dir, "Settings.Xml"));
				using (StandIn tivo2 = StandIn.TiVo(shows, "--web " + ServiceHost.FreePort() + " --beacon " + serviceBeacon))
				using (EtiVoServer server = host.Start().Connect())
					AssertListed(List(host, server, TiVoName, 3));
			}
		}

		/// <summary>Runs AutoDetectTiVoToGo.AutoDetect with no parent window, answering its dialogs.</summary>
		private static void AutoDetect(Assembly dll, object writer)
		{
			// Both methods are static and not public, so NonPublic is needed to find them.
			MethodInfo autoDetect = dll.GetType("EtiVo.Service.AutoDetectTiVoToGo").GetMethod("AutoDetect", BindingFlags.Static | BindingFlags.NonPublic);
			MethodInfo snapshot = dll.GetType("EtiVo.Service.TtgTracker").GetMethod("GetMachinesSnapshot", BindingFlags.Static | BindingFlags.NonPublic);
			Exception error = null;
			// The dialogs need their own STA thread; an exception is captured and rethrown on the
			// test thread once the thread has ended.
			Thread ui = new Thread(() =>
			{
				try { autoDetect.Invoke(null, new object[] { writer, null }); }
				catch (TargetInvocationException e) { error = e.InnerException; }
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();

			// Each dialog is answered once; later passes skip it while it closes.
			HashSet<Form> answered = new HashSet<Form>();
			DateTime end = DateTime.Now.AddSeconds(60);
			while (ui.IsAlive && DateTime.Now < end)
			{
				Form[] forms;
				// OpenForms can change while it is being copied; the resulting
				// InvalidOperationException just starts another pass.
				try { forms = System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray(); }
				catch (InvalidOperationException) { continue; }
				foreach (Form form in forms.Where(f => f.IsHandleCreated && f.Visible && !answered.Contains(f)))
				{
					// The wait for the TiVos to publish themselves: ends as its timer would, once
					// the TiVo is known.
					if (form.GetType().Name == "CancelForm")
					{
						// An empty snapshot means no recorder has been discovered yet, so the wait
						// form is left open and checked again on the next pass.
						if (((Array)snapshot.Invoke(null, null)).Length == 0)
							continue;
						// Calls the form's own Exit, as its timer would, instead of waiting for
						// the timeout.
						form.GetType().GetMethod("Exit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, null);
					}
					else
					{
						Form box = form;
						// BeginInvoke sets DialogResult on the dialog's thread; Yes closes the
						// modal box with that answer.
						box.BeginInvoke((MethodInvoker)delegate { box.DialogResult = DialogResult.Yes; });
					}
					answered.Add(form);
				}
				Thread.Sleep(200);
			}
			// Fails if the deadline passed while the detection thread was still waiting.
			Assert.False(ui.IsAlive, "AutoDetect still waits");
			if (error != null)
				throw error;
		}

		[Fact]
		public void TtgPasswordAnswersTheDecodersPasswordPrompts()
		{
			// a desktop of this test's own (the temporary folder): no other daemon of the run answers here
			string tmp = Path.Combine(Path.GetTempPath(), "desktop-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(tmp);
			using (ServiceHost host = new ServiceHost(ServiceHost.SimulationSettings("<tivoToGo><password>decoder</password></tivoToGo>")))
			{
				// Starts the service in host.Dir with -ttgpassword, which runs it as the password
				// daemon.
				ProcessStartInfo info = ServiceHost.Mono(host.Dir, "-ttgpassword");
				// TMPDIR selects the desktop the daemon watches.
				info.EnvironmentVariables["TMPDIR"] = tmp;
				using (Process daemon = Process.Start(info))
				{
					try
					{
						// A prompt expecting the configured password must log "right", and one
						// expecting another password must log "wrong"; the daemon must still be
						// running after both.
						using (StandIn prompt = StandIn.Prompt("decoder", tmp))
							Assert.True(prompt.WaitForExit(30) && prompt.Log.Contains("right"), prompt.Log);
						using (StandIn prompt = StandIn.Prompt("another", tmp))
							Assert.True(prompt.WaitForExit(30) && prompt.Log.Contains("wrong"), prompt.Log);
						Assert.False(daemon.HasExited);
					}
					finally
					{
						daemon.Kill();
					}
				}
			}
		}
	}

	/// <summary>A stand-in program of stubs/ running on loopback until disposed.</summary>
	internal sealed class StandIn : IDisposable
	{
		public const string DefaultMak = "0000000000";
		private readonly System.Diagnostics.Process m_process = new System.Diagnostics.Process();
		private readonly StringBuilder m_output = new StringBuilder();
		/// <summary>
		/// Set by Received when the process prints "ready"; the constructor waits on it.
		/// </summary>
		private readonly ManualResetEvent m_ready = new ManualResetEvent(false);

		/// <summary>The TiVo (stubs/TiVo) serving the show folder; the arguments name its ports.</summary>
		public static StandIn TiVo(string shows, string arguments)
		{
			// A beacon every second, so discovery happens well within the tests' waits.
			return new StandIn("stubs/TiVo/bin/TiVoStandIn.exe", "--shows \"" + shows + "\" --name \"Living Room\" --beacon-interval 1 " + arguments);
		}

		/// <summary>The static web server (stubs/WebServer) serving the folder at the prefix.</summary>
		public static StandIn Web(string dir, int port, string prefix)
		{
			return new StandIn("stubs/WebServer/bin/StaticWebServer.exe", "--dir \"" + dir + "\" --port " + port + " --prefix " + prefix);
		}

		/// <summary>
		/// The TiVo decoder's password prompt (stubs/Desktop) expecting the password, on the desktop
		/// of that temporary folder (null: this process's).
		/// </summary>
		public static StandIn Prompt(string password, string tmp)
		{
			return new StandIn("stubs/Desktop/bin/PasswordPrompt.exe", password, tmp);
		}

		private StandIn(string exe, string arguments, string tmp = null)
		{
			// The program runs under mono with --debug, from a path under the repository.
			ProcessStartInfo info = new ProcessStartInfo("mono", "--debug \"" + Path.Combine(ServiceHost.RepoDir, exe) + "\" " + arguments);
			if (tmp != null)
				info.EnvironmentVariables["TMPDIR"] = tmp;
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			m_process.StartInfo = info;
			// Both streams feed one log, in the order their lines arrive.
			m_process.OutputDataReceived += Received;
			m_process.ErrorDataReceived += Received;
			m_process.Start();
			m_process.BeginOutputReadLine();
			m_process.BeginErrorReadLine();
			// Waits up to 30000 ms for "ready"; on a timeout it kills the process and puts the
			// output so far in the exception.
			if (!m_ready.WaitOne(30000))
			{
				Dispose();
				throw new TimeoutException(exe + " did not start: " + Log);
			}
		}

		private void Received(object sender, DataReceivedEventArgs e)
		{
			// The handlers run on thread-pool threads, possibly at the same time for the two
			// streams, so the builder is locked here and in Log.
			lock (m_output)
				m_output.AppendLine(e.Data);
			// At the end of a stream Data is null, which adds an empty line and never signals
			// ready.
			if (e.Data == "ready")
				m_ready.Set();
		}

		/// <summary>What the stand-in printed: one line per request or command.</summary>
		public string Log
		{
			get { lock (m_output) return m_output.ToString(); }
		}

		/// <summary>Whether it ended within the seconds; then its last output is in Log too.</summary>
		public bool WaitForExit(int seconds)
		{
			// The parameterless WaitForExit then waits until the redirected output has been read,
			// so Log holds the last lines.
			if (!m_process.WaitForExit(seconds * 1000))
				return false;
			m_process.WaitForExit();
			return true;
		}

		public void Dispose()
		{
			// Kills only a process still running, then waits so it is gone before the test goes
			// on.
			if (!m_process.HasExited)
			{
				m_process.Kill();
				m_process.WaitForExit();
			}
		}
	}
}
