using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using EtiVo.Service.Api;
using Xunit;

namespace EtiVo.Tests
{
	/// <summary>The service's other jobs: notifications, AutoTiVo, add-ins, search, the version check.</summary>
	public class ServiceJobTests
	{
		/// <summary>
		/// Every queue and list call names this source, so the service fetches from the simulation.
		/// </summary>
		private const string Source = "Simulation";

		/// <summary>
		/// Throws InvalidCastException if the reply is not a queue list, for example an error code
		/// reply.
		/// </summary>
		private static string[] Signatures(Result result)
		{
			return ((QueueListResult)result).List.Cast<ShowQueueItem>().Select(i => i.ShowName).ToArray();
		}

		private static void Finish(ServiceHost host, EtiVoServer server, string show)
		{
			server.UEnqueue(show, "Default.wme", Source);
			// Polled rather than checked once, because the show moves through the pipeline in the
			// background after UEnqueue returns.
			host.WaitFor(() => Signatures(server.GetFinishedList()).Contains(show), 60, show + " to finish");
		}

		[Fact]
		public void FinishedShowIsMailedToItsNotification()
		{
			// A folder unique to this run, so the single file read later can only be this run's
			// mail.
			string mails = Path.Combine(Path.GetTempPath(), "etivo-mail-" + Guid.NewGuid().ToString("N"));
			Process mailServer = ServiceHost.StartStandIn("MailServer", "--port 25 --dir " + mails);
			try
			{
				using (ServiceHost host = new ServiceHost(ServiceHost.SimulationSettings(
					"<readyMailFile>ReadyMail.txt</readyMailFile><sendUsing>127.0.0.1</sendUsing><notificationFrom>etivo@localhost</notificationFrom>")).Start())
				using (EtiVoServer server = host.Connect())
				{
					// the first one's mail can't be sent: the others are mailed all the same
					string bad = ((NotificationCodeResult)ServiceHost.Parse(host.Raw("CN"))).Id;
					// This notification matches the title but has an address that cannot be
					// mailed; it must still be listed at the end, so the failed send neither
					// removes it nor stops the other mail.
					host.Raw("SN " + bad + " TITLE The Simpsons", "SN " + bad + " EMAIL not an address", "SN " + bad + " ACTIVE True");
					string once = ((NotificationCodeResult)ServiceHost.Parse(host.Raw("CN"))).Id;
					string other = ((NotificationCodeResult)ServiceHost.Parse(host.Raw("CN"))).Id;
					// Created only so it can be deleted twice: the first DN answers 100, the
					// second 402 because the id no longer exists.
					string dropped = ((NotificationCodeResult)ServiceHost.Parse(host.Raw("CN"))).Id;
					host.Raw("SN " + once + " TITLE The Simpsons", "SN " + once + " EMAIL me@localhost", "SN " + once + " ACTIVE True");
					// Permanent, unlike the once notification, which is expected to disappear
					// after it fires.
					host.Raw("SN " + other + " TITLE Other Show", "SN " + other + " OPTIONS Permanent", "SN " + other + " ACTIVE True");
					// A valid id with an unknown field name is answered with 404.
					Assert.Contains("Code=\"404\"", host.Raw("SN " + other + " COLOR red"));
					Assert.Contains("Code=\"100\"", host.Raw("DN " + dropped));
					Assert.Contains("Code=\"402\"", host.Raw("DN " + dropped));
					NotificationEntry entry = ((NotificationListResult)ServiceHost.Parse(host.Raw("LN"))).List.Cast<NotificationEntry>().Single(n => n.Id == once);
					Assert.True(entry.Active);
					Assert.Equal("me@localhost", entry.Email);

					// Signatures begin with the bracketed title, so the prefix picks a not-queued
					// show with that title.
					string show = Signatures(server.GetNotQueuedList(Source)).First(s => s.StartsWith("{The Simpsons}"));
					Finish(host, server, show);
					host.WaitFor(() => Directory.Exists(mails) && Directory.GetFiles(mails).Length > 0, 30, "the mail");
					// Single holds because only the good address produced a message.
					string mail = File.ReadAllText(Directory.GetFiles(mails).Single());
					Assert.Contains("RCPT TO: <me@localhost>", mail);
					Assert.Contains("The Simpsons", mail);
					// The mail links to the show's info page by its name.
					Assert.Contains("DisplayShowInfo.aspx?ShowName=", mail);
					// The once notification is removed after its mail is sent, so its removal is
					// polled too.
					host.WaitFor(() => !host.Raw("LN").Contains(once), 10, "the Once notification to go");
					Assert.Contains(other, host.Raw("LN"));
					Assert.Contains(bad, host.Raw("LN"));
				}
			}
			finally
			{
				mailServer.Kill();
			}
		}

		[Fact]
		public void AutoTiVoQueuesTheShowsItsRulesAccept()
		{
			using (ServiceHost host = new ServiceHost(ServiceHost.SimulationSettings("<autoTiVo>true</autoTiVo>")).Start())
			using (EtiVoServer server = host.Connect())
			{
				// autoTiVo true in the settings turns the feature on at start.
				Assert.Contains("<AutoTivo>On</AutoTivo>", host.Raw("AUTOTIVO"));
				string id = ((AutoTiVoEntryCreatedResult)ServiceHost.Parse(host.Raw("CAT"))).Id;
				// SAT takes key=value pairs, each ended by &; a known ID answers 100, and an
				// unknown one answers 402 on the next line.
				Assert.Contains("Code=\"100\"", host.Raw("SAT ID=" + id + "&TITLE=The Simpsons&ACTIVE=True&INCLUDE=True&WMEFILE=Default.wme&"));
				Assert.Contains("Code=\"402\"", host.Raw("SAT ID=nosuchid&ACTIVE=True&"));
				AutoTiVoEntry rule = (AutoTiVoEntry)Assert.Single(((AutoTiVoListResult)ServiceHost.Parse(host.Raw("LAT"))).List);
				Assert.True(rule.Active);
				Assert.False(((AutoTiVoInfoResult)ServiceHost.Parse(host.Raw("SETAUTOTIVO"))).QueueByDefault);

				// RESAUTOTIVO runs the rules over the listed shows; five is the number of
				// simulation shows with that title, the same count LIST gives for it in
				// ServiceTests.
				host.Raw("RESAUTOTIVO");
				host.WaitFor(() => Signatures(server.GetFinishedList()).Length == 5, 120, "the rule's shows to finish");
				Assert.All(Signatures(server.GetFinishedList()), s => Assert.StartsWith("{The Simpsons}", s));
				// Every accepted show has finished, so nothing is left waiting in the queue.
				Assert.Empty(Signatures(server.GetQueueList()));

				Assert.Contains("Code=\"100\"", host.Raw("DAT " + id));
				Assert.Empty(((AutoTiVoListResult)ServiceHost.Parse(host.Raw("LAT"))).List);
				host.Raw("AUTOTIVO OFF");
				Assert.Contains("<AutoTivo>Off</AutoTivo>", host.Raw("AUTOTIVO"));

				// a rule written without FilterIn takes its shows in
				host.Stop();
				// The entry has a Filter with a title pattern and an episode but no FilterIn
				// element; the test expects it to take matching shows in.
				File.WriteAllText(Path.Combine(host.Dir, "AutoTiVoSettings.xml"), "<AutoTiVoSettings><AutoTiVoEntryCollection><AutoTiVoEntry Id=\"demo\" Active=\"True\">" +
					"<Filter><Title>Demo*</Title><Episode>Episode 0</Episode></Filter></AutoTiVoEntry></AutoTiVoEntryCollection></AutoTiVoSettings>");
				host.Start();
				using (EtiVoServer restarted = host.Connect())
				{
					// Switched on explicitly, since it was turned off above.
					host.Raw("AUTOTIVO ON");
					host.Raw("RESAUTOTIVO");
					host.WaitFor(() => Signatures(restarted.GetFinishedList()).Any(s => s.StartsWith("{Demo")), 60, "the rule's show to finish");
				}
			}
		}

		[Fact]
		public void AddinScriptIsCompiledAndReachesTheService()
		{
			// Not started yet: the script must be in the Addins folder before the service starts
			// and compiles it.
			using (ServiceHost host = new ServiceHost(ServiceHost.SimulationSettings("")))
			{
				// The add-in opens an API connection once startup completes and writes the
				// service's IsReady value to probe.txt, relative to the service's working folder,
				// host.Dir.
				File.WriteAllText(Path.Combine(host.Dir, "Addins", "Probe.cs"),
					"// Addin\nusing System.IO;\nusing EtiVo.Service.Addin;\n[EtiVoAddin]\npublic class Probe : IEtiVoAddin {\n" +
					"  Application m_app;\n  public void Initialize(Application app) { m_app = app; }\n" +
					"  public void StartupComplete() {\n    using (EtiVo.Service.Api.EtiVoServer s = m_app.CreateApiConnection())\n" +
					"      File.WriteAllText(\"probe.txt\", ((EtiVo.Service.Api.StatusResult)s.GetStatus()).IsReady.ToString());\n  }\n}\n");
				host.Start();
				string probe = Path.Combine(host.Dir, "probe.txt");
				host.WaitFor(() => File.Exists(probe), 30, "the add-in");
				Assert.Equal("True", File.ReadAllText(probe));
			}
		}

		[Fact]
		public void SearchFindsWordsAndHonoursExclusions()
		{
			using (ServiceHost host = new ServiceHost(ServiceHost.SimulationSettings("")).Start())
			using (EtiVoServer server = host.Connect())
			{
				string[] shows = Signatures(server.GetNotQueuedList(Source));
				Finish(host, server, shows[0]);
				Finish(host, server, shows[1]);
				// shows[1] is the only finished show with the word; shows[0] lacks it, but both
				// contain "episode".
				Assert.Equal(new[] { shows[1] }, Signatures(ServiceHost.Parse(host.Raw("ULR SEARCH=simpsons"))));
				Assert.Equal(2, Signatures(ServiceHost.Parse(host.Raw("ULR SEARCH=episode"))).Length);
				// A leading minus excludes shows containing the word, leaving only shows[0].
				Assert.Equal(new[] { shows[0] }, Signatures(ServiceHost.Parse(host.Raw("ULR SEARCH=episode -simpsons"))));
				// %22 is an encoded quote, so the words form a phrase; the reversed phrase on the
				// next line finds nothing, so word order counts.
				Assert.Equal(new[] { shows[1] }, Signatures(ServiceHost.Parse(host.Raw("ULR SEARCH=%22the simpsons%22"))));
				Assert.Empty(Signatures(ServiceHost.Parse(host.Raw("ULR SEARCH=%22simpsons the%22"))));
				Assert.Equal(new[] { shows[1] }, Signatures(ServiceHost.Parse(host.Raw("ULR SEARCH=%22the simpsons%22 -demo"))));
			}
		}

		[Fact]
		public void VersionCheckReportsTheNewerVersion()
		{
			int port = ServiceHost.FreePort();
			Process updates = ServiceHost.StartStandIn("UpdateService", "--port " + port + " --product EtiVo2 --version 9.0 --text Newer --html <b>new</b> --link http://127.0.0.1/new");
			try
			{
				using (ServiceHost host = new ServiceHost(ServiceHost.SimulationSettings("").Replace("<checkVersion>false</checkVersion>",
					"<checkVersion>true</checkVersion><infoWebService>http://127.0.0.1:" + port + "/Info.asmx</infoWebService>")).Start())
				using (EtiVoServer server = host.Connect())
				{
					// The check runs in the background after start, so the status is polled until
					// it reports the newer version.
					host.WaitFor(() => ((StatusResult)server.GetStatus()).HasNewVersion, 30, "the version check");
					StatusResult status = (StatusResult)server.GetStatus();
					Assert.Equal("9.0", status.NewVersion);
					Assert.Equal("Newer", status.NewVersionDescription);
					Assert.Equal("<b>new</b>", status.NewVersionHtml);
					Assert.Equal("http://127.0.0.1/new", status.NewVersionLink);
				}
			}
			finally
			{
				updates.Kill();
			}
		}
	}
}
