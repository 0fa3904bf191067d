// Stand-in for the TiVo DVR (a device), for tests on this machine only. It serves on loopback what
// EtiVo asks of a TiVo: the TiVo To Go web server (WebServer.cs), the MFS FTP server of a hacked
// TiVo (FtpServer.cs) and the TiVo Connect discovery beacon (Beacon.cs), all from one folder of
// show files (ShowFolder.cs).
using System;
using System.Globalization;
using System.Threading;

namespace TiVoStandIn
{
	static class Program
	{
		const string Usage =
			"TiVo stand-in: serves a folder of show files like a TiVo, on 127.0.0.1 only.\n" +
			"usage: mono TiVoStandIn.exe --shows DIR [--mak KEY] [--web PORT] [--ftp PORT]\n" +
			"         [--beacon PORT] [--beacon-interval SECONDS] [--name NAME] [--page-max N]\n" +
			"  --shows DIR        folder of show files; <name>.info beside a file holds its data\n" +
			"  --mak KEY          media access key = digest password of user 'tivo' (default 0000000000)\n" +
			"  --web PORT         TiVo To Go web server, HTTP and HTTPS on the same port (0 = any free)\n" +
			"  --ftp PORT         MFS FTP server with /ty and /xml (0 = any free)\n" +
			"  --beacon PORT      send the discovery beacon to 127.0.0.1:PORT (the TiVo's is 2190)\n" +
			"  --beacon-interval  seconds between beacons (default 5)\n" +
			"  --name NAME        the TiVo's machine name in the beacon (default 'TiVo Stand-In')\n" +
			"  --page-max N       most items one NowPlaying page returns (default 50)\n" +
			"Services without a port are not started. Prints 'web|ftp|beacon 127.0.0.1:PORT' and 'ready'.";

		static int Main(string[] args)
		{
			string shows = null, mak = "0000000000", name = "TiVo Stand-In";
			int web = -1, ftp = -1, beacon = -1, interval = 5, pageMax = 50;
			try {
				for (int i = 0; i < args.Length; i++) {
					switch (args[i]) {
						case "--shows": shows = args[++i]; break;
						case "--mak": mak = args[++i]; break;
						case "--name": name = args[++i]; break;
						case "--web": web = Number(args[++i]); break;
						case "--ftp": ftp = Number(args[++i]); break;
						case "--beacon": beacon = Number(args[++i]); break;
						case "--beacon-interval": interval = Number(args[++i]); break;
						case "--page-max": pageMax = Number(args[++i]); break;
						default: throw new ArgumentException("unknown option " + args[i]);
					}
				}
			} catch (Exception e) {
				Console.Error.WriteLine(e is ArgumentException ? e.Message : "missing or bad option value");
				shows = null;
			}
			if (shows == null) {
				Console.Error.WriteLine(Usage);
				return 2;
			}

			ShowFolder folder = new ShowFolder(shows);
			WebServer webServer = null;
			if (web >= 0) {
				webServer = new WebServer(folder, mak, web, pageMax);
				Console.WriteLine("web 127.0.0.1:{0}", webServer.Port);
			}
			if (ftp >= 0) {
				FtpServer ftpServer = new FtpServer(folder, ftp);
				Console.WriteLine("ftp 127.0.0.1:{0}", ftpServer.Port);
			}
			if (beacon >= 0) {
				new Beacon(name, webServer == null ? 80 : webServer.Port, beacon, interval);
				Console.WriteLine("beacon 127.0.0.1:{0}", beacon);
			}
			Console.WriteLine("ready");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		static int Number(string st)
		{
			return int.Parse(st, CultureInfo.InvariantCulture);
		}

		// One line per request or command, so a test's output shows what the TiVo was asked.
		internal static void Log(string format, params object[] args)
		{
			lock (typeof(Program)) {
				Console.WriteLine(format, args);
			}
		}
	}
}
