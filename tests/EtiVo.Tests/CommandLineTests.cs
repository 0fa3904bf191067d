/*
 * Runs EtiVoSrv.exe through a ServiceHost built from simulation settings and checks its
 * command-line modes: usage, restore, maintenance, resignature, add-in compile, test mode, and its
 * run under mono-service. Each test makes its own host in a using block. Run takes the options and
 * the text fed to standard input as the user's answers, and returns the output and the exit code.
 * Start and Stop decide whether a copy is running, and maintenance asks one more question when one
 * is. The mono-service tests find the service's process by the id in EtiVoServer.lock and watch
 * /proc for it to end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using EtiVo.Service.Api;
using Xunit;

namespace EtiVo.Tests
{
	/// <summary>EtiVoSrv.exe's command-line modes and its run as a service under mono-service.</summary>
	public class CommandLineTests
	{
		/// <summary>
		/// The empty string adds nothing to the simulation settings, so every test starts from the
		/// same plain configuration and a host that is not started.
		/// </summary>
		private static ServiceHost Host()
		{
			return new ServiceHost(ServiceHost.SimulationSettings(""));
		}

		/// <summary>
		/// The folder is named after the show plus ".show", so "Broken" gives Broken.show under
		/// ShowsDir; it holds the one file written, and its path is returned for later checks.
		/// </summary>
		private static string MakeShowFolder(ServiceHost host, string name, string file, string content)
		{
			string folder = Path.Combine(host.ShowsDir, name + ".show");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, file), content);
			return folder;
		}

		[Fact]
		public void UsageAndRestoreRunAndEnd()
		{
			using (ServiceHost host = Host())
			{
				int exit;
				Assert.Contains("Usage: EtiVoSrv", host.Run("-?", null, out exit));
				Assert.Equal(0, exit);
				// A restore with a path must end with exit code 0 as well; its output is not
				// checked.
				host.Run("-restore:somewhere", null, out exit);
				Assert.Equal(0, exit);
			}
		}

		[Fact]
		public void MaintenanceFixesBareAmpersands()
		{
			using (ServiceHost host = Host().Start())
			{
				// The title holds one bare ampersand, which is not well-formed XML, and one
				// already escaped; after the fix the document must load, and its text must read
				// "Tom & Jerry & co", so the escaped one is not escaped twice.
				string folder = MakeShowFolder(host, "Broken", "EtiVoInfo.Xml", "<?xml version=\"1.0\"?><ShowInfo><Title>Tom & Jerry &amp; co</Title></ShowInfo>");
				int exit;
				// while the service runs, maintenance asks first, and "n" leaves the shows alone
				Assert.Contains("EtiVo detected another copy running", host.Run("-m:a", "n", out exit));
				Assert.Contains("Tom & Jerry &amp;", File.ReadAllText(Path.Combine(folder, "EtiVoInfo.Xml")));
				// With the service stopped, maintenance asks nothing first, so no input is given.
				host.Stop();
				Assert.Contains("Invalid file was found and fixed", host.Run("-m:a", null, out exit));
				XmlDocument doc = new XmlDocument();
				doc.Load(Path.Combine(folder, "EtiVoInfo.Xml"));
				Assert.Equal("Tom & Jerry & co", doc.DocumentElement.InnerText);
			}
		}

		[Fact]
		public void MaintenanceDeletesBadShowFoldersOnYesOnly()
		{
			using (ServiceHost host = Host())
			{
				// A show folder whose only file is an empty .ty file is what maintenance is
				// expected to list as bad.
				string folder = MakeShowFolder(host, "{Lost}{Show}", "{Lost}{Show}.ty", "");
				int exit;
				string output = host.Run("-m:i", "n", out exit);
				Assert.Contains("Do you wish to delete these 1 directories?", output);
				Assert.True(Directory.Exists(folder));
				host.Run("-m:i", "y", out exit);
				Assert.False(Directory.Exists(folder));

				// with the service running: yes to go on, then yes to delete
				host.Start();
				folder = MakeShowFolder(host, "{Lost}{Show}", "{Lost}{Show}.ty", "");
				// Two answers on standard input: the first goes on despite the running copy, the
				// second confirms the delete.
				Assert.Contains("Do you wish to delete these 1 directories?", host.Run("-m:i", "y\ny\n", out exit));
				Assert.False(Directory.Exists(folder));
			}
		}

		[Fact]
		public void ResignatureRenamesShowsOrReportsClashes()
		{
			using (ServiceHost host = Host().Start())
			{
				using (EtiVoServer server = host.Connect())
				{
					// The first two not-queued shows of the Simulation source whose names begin
					// with "{The Simpsons}" are encoded, so there are two folders to rename.
					string[] shows = ((QueueListResult)server.GetNotQueuedList("Simulation")).List.Cast<ShowQueueItem>()
						.Select(i => i.ShowName).Where(s => s.StartsWith("{The Simpsons}")).Take(2).ToArray();
					foreach (string show in shows)
						server.UEnqueue(show, "Default.wme", "Simulation");
					host.WaitFor(() => ((QueueListResult)server.GetFinishedList()).Count == 2, 60, "the shows to finish");
				}
				host.Stop();
				int exit;
				// Under {Title} alone both shows would get the same name, so the folders must keep
				// their title-and-date names, and the results page must still be written.
				host.Run("-resig \"-title:The Simpsons\" -sig:{Title}", "y\n", out exit);
				Assert.True(File.Exists(Path.Combine(host.Dir, "ResigResults.htm")));
				Assert.Equal(2, Directory.GetDirectories(host.ShowsDir, "{The Simpsons}{11-23-2004}*").Length);

				// With {Episode} added the names differ, and both folders must be renamed to the
				// pattern below, ending in Episode 0 or Episode 1.
				host.Run("-resig \"-title:The Simpsons\" -sig:{Title}{Episode}", "y\n", out exit);
				string[] renamed = Directory.GetDirectories(host.ShowsDir).Select(Path.GetFileName).OrderBy(n => n).ToArray();
				Assert.Equal(2, renamed.Length);
				Assert.All(renamed, n => Assert.Matches(@"^\{The Simpsons\}\{x+Episode [01]\}\.show$", n));
			}
		}

		[Fact]
		public void CompileReportsTheErrorsOfAddinScripts()
		{
			using (ServiceHost host = Host())
			{
				// The "// Addin" first line marks the file as an add-in; assigning a string to an
				// int is the one compile error the output must report.
				File.WriteAllText(Path.Combine(host.Dir, "Addins", "Broken.cs"), "// Addin\npublic class Broken { int x = \"text\"; }\n");
				int exit;
				string output = host.Run("-compile", null, out exit);
				Assert.Contains("error CS29: Cannot implicitly convert", output);
				Assert.Contains("Build complete -- 1 errors", output);
			}
		}

		[Fact]
		public void TestModeWritesTheStartupFailure()
		{
			using (ServiceHost host = Host())
			{
				// Without the Shows folder the startup fails, and -c -test must write that failure
				// to EtiVoError.log.
				Directory.Delete(host.ShowsDir, true);
				int exit;
				host.Run("-c -test", null, out exit);
				string log = File.ReadAllText(Path.Combine(host.Dir, "EtiVoError.log"));
				Assert.Contains("Could not copy file to Shows", log);

				// the port taken: its failure, the first, stays in the log
				Directory.CreateDirectory(host.ShowsDir);
				System.Net.Sockets.TcpListener taken = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Any, host.Port);
				taken.Start();
				// The listener is stopped in finally, so the port is freed even if Run throws.
				try { host.Run("-c -test", null, out exit); }
				finally { taken.Stop(); }
				Assert.Contains("The port seems to be in use", File.ReadAllText(Path.Combine(host.Dir, "EtiVoError.log")));
			}
		}

		[Fact]
		public void ServiceModeRestartsAndRefusesShutdown()
		{
			using (ServiceHost host = Host())
			{
				string lockFile = Path.Combine(host.Dir, "EtiVoServer.lock");
				// started as README says, in the program folder
				ProcessStartInfo readme = new ProcessStartInfo("mono-service", "-l:EtiVoServer.lock EtiVoSrv.exe");
				readme.WorkingDirectory = host.Dir;
				readme.UseShellExecute = false;
				Process.Start(readme).WaitForExit();
				host.WaitFor(() => ((StatusResult)host.Connect().GetStatus()).IsReady, 60, "the service");
				// The lock file holds the service's process id; it is kept to tell when that first
				// process has ended.
				string first = File.ReadAllText(lockFile).Trim();
				int exit;
				Assert.Contains("Service restarted successfuly", host.Run("-restart", null, out exit));
				// the first one ends (a process that ended and is not yet reaped has no command line)
				host.WaitFor(() => !Directory.Exists("/proc/" + first) || File.ReadAllText("/proc/" + first + "/cmdline") == "", 30, "the first service to end");
				host.WaitFor(() => ((StatusResult)host.Connect().GetStatus()).IsReady, 60, "the service");
				// Over the raw protocol SHUTDOWN is refused with code 407, while RESTART is
				// accepted with code 100 and shows up as a new process id in the lock file.
				Assert.Contains("Code=\"407\"", host.Raw("SHUTDOWN"));
				string pid = File.ReadAllText(lockFile);
				Assert.Contains("Code=\"100\"", host.Raw("RESTART"));
				host.WaitFor(() => File.Exists(lockFile) && File.ReadAllText(lockFile) != pid, 60, "the restart");
				host.WaitFor(() => ((StatusResult)host.Connect().GetStatus()).IsReady, 60, "the restarted service");
			}
		}

		[Fact]
		public void ServiceInTestModeStopsItselfOnStartupFailure()
		{
			using (ServiceHost host = Host())
			{
				Directory.Delete(host.ShowsDir, true);
				string lockFile = Path.Combine(host.Dir, "EtiVoServer.lock");
				// The lock file, working folder and service name are given explicitly here; with
				// Shows missing, -test must write the error log and then the process must vanish
				// from /proc.
				ServiceHost.Exec("mono-service", "-l:" + lockFile + " -d:" + host.Dir + " -n:EtiVoServer EtiVoSrv.exe -test");
				string errorLog = Path.Combine(host.Dir, "EtiVoError.log");
				host.WaitFor(() => File.Exists(errorLog), 60, "the error log");
				host.WaitFor(() => !Directory.Exists("/proc/" + File.ReadAllText(lockFile).Trim()), 60, "the service to stop");
			}
		}
	}
}
