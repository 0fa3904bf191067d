/*
 * Checks the service end to end in console mode: status and general commands, the password gate,
 * listing the simulation source, the queue from enqueue to a finished show folder, and the queue
 * management commands. It also covers restarting and shutting down. Each test starts a ServiceHost
 * from the simulation settings. It connects an EtiVoServer client for typed calls and uses
 * host.Raw for the text protocol, whose replies are Result elements with a numeric Code. Find and
 * WaitFinished poll the typed lists, because shows move from queued to finished in the background.
 */
using System;
using System.IO;
using System.Linq;
using EtiVo.Service.Api;
using Xunit;
using WebLocation = EtiVo.Service.Api.WebService.LocationInfo;

namespace EtiVo.Tests
{
	/// <summary>The service in console mode, driven through its protocol.</summary>
	public class ServiceTests
	{
		private const string Source = "Simulation";

		private static ServiceHost StartSimulation(string extra = "")
		{
			return new ServiceHost(ServiceHost.SimulationSettings(extra)).Start();
		}

		private static string[] Signatures(Result result)
		{
			return ((QueueListResult)result).List.Cast<ShowQueueItem>().Select(i => i.ShowName).ToArray();
		}

		/// <summary>
		/// Returns null rather than throwing when the signature is absent, so tests can also assert
		/// that a show has left a list.
		/// </summary>
		private static ShowQueueItem Find(Result result, string signature)
		{
			return ((QueueListResult)result).List.Cast<ShowQueueItem>().FirstOrDefault(i => i.ShowName == signature);
		}

		private static void WaitFinished(ServiceHost host, EtiVoServer server, string signature)
		{
			host.WaitFor(() => Find(server.GetFinishedList(), signature) != null, 60, signature + " to finish");
		}

		[Fact]
		public void StatusAndGeneralCommandsAnswer()
		{
			using (ServiceHost host = StartSimulation())
			using (EtiVoServer server = host.Connect())
			{
				StatusResult status = (StatusResult)server.GetStatus();
				Assert.True(status.IsReady);
				Assert.Equal(new Version(1, 0, 1924, 2), status.ServerVersion);
				// A single entry, from the one location element in the simulation settings (the
				// element removed further down).
				WebLocation location = (WebLocation)Assert.Single(status.LocationList);
				Assert.Equal("Shows", location.LocationDir);
				// Free comes from the drive holding Shows, so any positive value passes.
				Assert.True(location.Free > 0);

				VideoSourceListResult sources = (VideoSourceListResult)server.GetVideoSourceList();
				Assert.Equal("NullSource", sources[Source].Type);
				EncoderSettingListResult profiles = (EncoderSettingListResult)server.GetEncoderSettingList();
				Assert.Equal("Default.wme", profiles[0].Name);

				// Raw's reply starts with the session prompt, ">" by default.
				Assert.StartsWith("><Result Code=\"100\">", host.Raw("NOOP"));
				// PROMPT alone answers with the old prompt and then clears it, so the next NOOP
				// reply has none; PROMPT * makes "*" the prompt.
				Assert.Equal("><Result Code=\"100\">CommandOkay</Result>\n", host.Raw("PROMPT"));
				Assert.StartsWith("<Result Code=\"100\">", host.Raw("PROMPT", "NOOP"));
				Assert.StartsWith("*<Result Code=\"100\">", host.Raw("PROMPT *", "NOOP"));
				// QUIT ends the session with code 999.
				Assert.Contains("Code=\"999\"", host.Raw("QUIT"));

				// with no locations the service starts all the same
				host.Stop();
				// Removes the whole locations element, so the restarted service has no location at
				// all.
				host.WriteSettings(ServiceHost.SimulationSettings("").Replace("<locations><location dir=\"Shows\" http=\"http://localhost/Shows/\" /></locations>", ""));
				host.Start();
				using (EtiVoServer bare = host.Connect())
					Assert.Empty(((StatusResult)bare.GetStatus()).LocationList);
			}
		}

		[Fact]
		public void PasswordGuardsTheSession()
		{
			using (ServiceHost host = new ServiceHost(ServiceHost.SimulationSettings("<password>secret</password>")))
			{
				host.Password = "secret";
				host.Start();
				// A wrong password is refused when the client connects, which surfaces as an
				// EtiVoException.
				Assert.Throws<EtiVoException>(() => EtiVoServer.CreateEtiVoServer("127.0.0.1", host.Port, 20000, "wrong"));
				// Without PASSWORD first, commands in the session get 406.
				Assert.Contains("Code=\"406\"", host.Raw("STAT"));
				// The commands share one session, so STAT succeeds once PASSWORD has been
				// accepted.
				Assert.Contains("<Status>", host.Raw("PASSWORD secret", "STAT"));
				using (EtiVoServer server = host.Connect())
					Assert.True(((StatusResult)server.GetStatus()).IsReady);
			}
		}

		[Fact]
		public void SourceListsItsShows()
		{
			using (ServiceHost host = StartSimulation())
			using (EtiVoServer server = host.Connect())
			{
				string[] all = Signatures(ServiceHost.Parse(host.Raw("LIST")));
				Assert.Equal(10, all.Length);
				// The filter word matches the title regardless of case: 5 of the 10 shows.
				Assert.Equal(5, Signatures(ServiceHost.Parse(host.Raw("LIST simpsons"))).Length);
				Assert.Equal(all, Signatures(server.GetNotQueuedList(Source)));
				// An unknown SOURCE in ULIST still yields the simulation's list.
				Assert.Equal(all, Signatures(ServiceHost.Parse(host.Raw("ULIST SOURCE=nosuchsource&"))));
			}
		}

		[Fact]
		public void QueuedShowsTravelThePipeline()
		{
			using (ServiceHost host = StartSimulation())
			using (EtiVoServer server = host.Connect())
			{
				string[] shows = Signatures(server.GetNotQueuedList(Source));
				CodeResult queued = (CodeResult)server.UEnqueue(shows[0], "Default.wme", Source);
				Assert.Equal(100, queued.ResultNumber);
				// Queuing a show that is already queued answers 402.
				Assert.Equal(402, ((CodeResult)server.UEnqueue(shows[0], "Default.wme", Source)).ResultNumber);
				ShowQueueItem pending = Find(server.GetQueueList(), shows[0]);
				Assert.NotNull(pending);
				// Checked before the pipeline can finish the show.
				Assert.NotEqual("Success", pending.ItemStatusString);
				WaitFinished(host, server, shows[0]);

				// Enqueue without profile or source relies on the service's defaults.
				Assert.Equal(100, ((CodeResult)server.Enqueue(shows[1])).ResultNumber);
				WaitFinished(host, server, shows[1]);

				ShowQueueItem done = Find(server.GetCompletedList(), shows[0]);
				Assert.Equal("Success", done.ItemStatusString);
				Assert.Null(Find(server.GetQueueList(), shows[0]));
				// TotalCount counts both finished shows.
				Assert.Equal(2, ((QueueListResult)ServiceHost.Parse(host.Raw("ULR"))).TotalCount);
				Assert.Contains(shows[1], Signatures(ServiceHost.Parse(host.Raw("LR simpsons"))));
				Assert.Contains(">The Simpsons</Title>", host.Raw("LT"));
				// written without whitespace between the elements, the replies read the same
				Assert.Equal(2, ((TitleListResult)ServiceHost.Parse(ServiceHost.Compact(host.Raw("LT")))).Count);
				QueueListResult compact = (QueueListResult)ServiceHost.Parse(ServiceHost.Compact(host.Raw("LR")));
				Assert.Equal(Signatures(server.GetFinishedList()), Signatures(compact));
				// Compares each compact item's URI count with the one read from the typed finished
				// list.
				Assert.All(compact.List.Cast<ShowQueueItem>(), i => Assert.Equal(
					Find(server.GetFinishedList(), i.ShowName).VideoFileCollection[0].ShowUriCollection.Count, i.VideoFileCollection[0].ShowUriCollection.Count));
				// A finished show is no longer offered by its source.
				Assert.DoesNotContain(shows[0], Signatures(server.GetNotQueuedList(Source)));

				// Show folders are named after their shows; exactly one contains "Demo".
				string folder = Directory.GetDirectories(host.ShowsDir).Single(d => d.Contains("Demo"));
				Assert.True(File.Exists(Path.Combine(folder, "EtiVoInfo.Xml")));
				Assert.Single(Directory.GetFiles(folder, "*.wmv"));
			}
		}

		[Fact]
		public void QueueCommandsPrioritizeAbortDeleteAndBan()
		{
			using (ServiceHost host = StartSimulation())
			using (EtiVoServer server = host.Connect())
			{
				string[] shows = Signatures(server.GetNotQueuedList(Source));
				foreach (string show in shows.Take(3))
					server.UEnqueue(show, "Default.wme", Source);
				// PRI on a queued show answers 100, and on an unknown show 402.
				Assert.Contains("Code=\"100\"", host.Raw("PRI " + shows[2]));
				Assert.Contains("Code=\"402\"", host.Raw("PRI {no such show}"));
				// Aborting moves the show straight to the completed list as Failed, with a reason
				// naming the abort.
				Assert.Equal(100, ((CodeResult)server.Abort(shows[1])).ResultNumber);
				ShowQueueItem aborted = Find(server.GetCompletedList(), shows[1]);
				Assert.Equal("Failed", aborted.ItemStatusString);
				Assert.Contains("aborted", aborted.FailReason);
				// ClearFailed removes failed entries from the completed list.
				server.ClearFailed();
				Assert.Null(Find(server.GetCompletedList(), shows[1]));

				WaitFinished(host, server, shows[0]);
				WaitFinished(host, server, shows[2]);
				// An unknown show answers 412; lowercase "perm" answers 404, so the mode keyword
				// is case-sensitive.
				Assert.Contains("Code=\"412\"", host.Raw("DEL REMOVE {no such show}"));
				Assert.Contains("Code=\"404\"", host.Raw("DEL perm " + shows[0]));
				// REMOVE drops the finished show and makes it listable again, while PERM also
				// keeps it out of the source's list.
				Assert.Contains("Code=\"100\"", host.Raw("DEL REMOVE " + shows[0]));
				Assert.Null(Find(server.GetFinishedList(), shows[0]));
				Assert.Contains(shows[0], Signatures(server.GetNotQueuedList(Source)));
				Assert.Contains("Code=\"100\"", host.Raw("DEL PERM " + shows[2]));
				Assert.DoesNotContain(shows[2], Signatures(server.GetNotQueuedList(Source)));

				// BAN SPEC hides only that one show; shows[4] is still offered.
				Assert.Contains("Code=\"100\"", host.Raw("BAN SPEC " + shows[3]));
				string[] listed = Signatures(server.GetNotQueuedList(Source));
				Assert.DoesNotContain(shows[3], listed);
				Assert.Contains(shows[4], listed);
			}
		}

		[Fact]
		public void RestartReadsTheShowFoldersBack()
		{
			using (ServiceHost host = StartSimulation())
			{
				string show;
				using (EtiVoServer server = host.Connect())
				{
					show = Signatures(server.GetNotQueuedList(Source))[0];
					server.UEnqueue(show, "Default.wme", Source);
					WaitFinished(host, server, show);
				}
				// After a restart the finished list is rebuilt from the show folders on disk.
				host.Stop();
				host.Start();
				using (EtiVoServer server = host.Connect())
				{
					Assert.Equal("Success", Find(server.GetFinishedList(), show).ItemStatusString);
					Assert.DoesNotContain(show, Signatures(server.GetNotQueuedList(Source)));
				}
			}
		}

		[Fact]
		public void ShutdownEndsConsoleMode()
		{
			using (ServiceHost host = StartSimulation())
			{
				host.Raw("SHUTDOWN");
				// The process output is the failure message, so a hang shows what the service
				// printed.
				Assert.True(host.WaitForExit(30), host.Output.ToString());
			}
		}
	}
}
