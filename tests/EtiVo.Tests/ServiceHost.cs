using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using EtiVo.Service.Api;

namespace EtiVo.Tests
{
	/// <summary>
	/// A copy of the program folder in a temporary directory, with its own Settings.Xml, running
	/// `mono EtiVoSrv.exe -c` on a free loopback port.
	/// </summary>
	public sealed class ServiceHost : IDisposable
	{
		public static readonly string ProgramDir = Path.GetFullPath(Path.Combine(
			Path.GetDirectoryName(new Uri(typeof(ServiceHost).Assembly.CodeBase).LocalPath), "..", "..", "..", "bin"));

		public static readonly string RepoDir = Path.GetDirectoryName(ProgramDir);

		/// <summary>Starts a stand-in of stubs/ (built into stubs/NAME/bin/NAME.exe) and waits for its "ready".</summary>
		public static Process StartStandIn(string name, string arguments)
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", Path.Combine(RepoDir, "stubs", name, "bin", name + ".exe") + " " + arguments);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			Process process = Process.Start(info);
			string line;
			while ((line = process.StandardOutput.ReadLine()) != null && line != "ready")
			{
			}
			if (line == null)
				throw new InvalidOperationException("The stand-in " + name + " did not start.");
			return process;
		}

		public string Dir { get; private set; }
		public int Port { get; private set; }
		public string ShowsDir { get { return Path.Combine(Dir, "Shows"); } }
		public string Password = "";
		private Process m_process;
		public readonly StringBuilder Output = new StringBuilder();

		/// <summary>Copies the program folder; settings holds the body of &lt;settings&gt; without the port.</summary>
		public ServiceHost(string settings)
		{
			Dir = Path.Combine(Path.GetTempPath(), "etivo-" + Guid.NewGuid().ToString("N"));
			CopyDirectory(ProgramDir, Dir);
			Port = FreePort();
			WriteSettings(settings);
		}

		public void WriteSettings(string settings)
		{
			File.WriteAllText(Path.Combine(Dir, "Settings.Xml"),
				"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<settings>\n<listenPort>" + Port + "</listenPort>\n" + settings + "\n</settings>\n");
		}

		/// <summary>Settings with the simulation source and encoder, one location and one profile.</summary>
		public static string SimulationSettings(string extra)
		{
			return "<simulate>true</simulate>\n<waitTime>500</waitTime>\n<checkVersion>false</checkVersion>\n" +
				"<locations><location dir=\"Shows\" http=\"http://localhost/Shows/\" /></locations>\n" +
				"<encoderSettings><encoderSetting file=\"Default.wme\" description=\"Default\" /></encoderSettings>\n" +
				"<sources><source name=\"Simulation\" type=\"EtiVo.Service.NullSource\" fail=\"0\" time=\"1\" fileToCopy=\"sample.mpg\" /></sources>\n" +
				"<encoder type=\"EtiVo.Service.NullEncoder\"><settings fail=\"0\" time=\"1\" /></encoder>\n" +
				extra;
		}

		/// <summary>Runs a program of this machine and waits for it.</summary>
		public static void Exec(string file, string arguments)
		{
			ProcessStartInfo info = new ProcessStartInfo(file, arguments);
			info.UseShellExecute = false;
			Process.Start(info).WaitForExit();
		}

		public static ProcessStartInfo Mono(string dir, string arguments)
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", "--debug EtiVoSrv.exe " + arguments);
			info.WorkingDirectory = dir;
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			info.RedirectStandardInput = true;
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			return info;
		}

		/// <summary>Runs a command-line mode of EtiVoSrv.exe in the copy and returns its output.</summary>
		public string Run(string arguments, string input, out int exitCode)
		{
			using (Process p = Process.Start(Mono(Dir, arguments)))
			{
				if (input != null)
					p.StandardInput.Write(input);
				p.StandardInput.Close();
				string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
				if (!p.WaitForExit(120000))
					p.Kill();
				exitCode = p.ExitCode;
				return output;
			}
		}

		/// <summary>Starts console mode and waits until the service answers STAT as ready.</summary>
		public ServiceHost Start()
		{
			m_process = new Process();
			m_process.StartInfo = Mono(Dir, "-c");
			m_process.OutputDataReceived += delegate(object s, DataReceivedEventArgs e) { lock (Output) Output.AppendLine(e.Data); };
			m_process.ErrorDataReceived += delegate(object s, DataReceivedEventArgs e) { lock (Output) Output.AppendLine(e.Data); };
			m_process.Start();
			m_process.BeginOutputReadLine();
			m_process.BeginErrorReadLine();
			WaitFor(delegate
			{
				using (EtiVoServer server = Connect())
					return server != null && ((StatusResult)server.GetStatus()).IsReady;
			}, 60, "the service to start");
			return this;
		}

		public EtiVoServer Connect()
		{
			return EtiVoServer.CreateEtiVoServer("127.0.0.1", Port, 20000, Password);
		}

		public bool HasExited { get { return m_process.WaitForExit(0); } }

		public bool WaitForExit(int seconds)
		{
			return m_process.WaitForExit(seconds * 1000);
		}

		public void Stop()
		{
			if (m_process != null && !m_process.HasExited)
			{
				m_process.Kill();
				m_process.WaitForExit();
			}
		}

		public void Dispose()
		{
			Stop();
			string lockFile = Path.Combine(Dir, "EtiVoServer.lock");
			if (File.Exists(lockFile))
				Exec("kill", "-9 " + File.ReadAllText(lockFile).Trim());
			try { Directory.Delete(Dir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}

		public delegate bool Condition();

		public void WaitFor(Condition condition, int seconds, string what)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			Exception last = null;
			while (DateTime.Now < end)
			{
				try
				{
					if (condition())
						return;
				}
				catch (Exception e)
				{
					last = e;
				}
				if (m_process != null && m_process.HasExited)
					break;
				Thread.Sleep(250);
			}
			throw new TimeoutException("Timed out waiting for " + what + ". " + (last != null ? last.ToString() : "") + "\nService output:\n" + Output);
		}

		/// <summary>One raw protocol line and its reply up to the NUL, on a new session.</summary>
		public string Raw(params string[] lines)
		{
			using (TcpClient client = new TcpClient("127.0.0.1", Port))
			{
				NetworkStream stream = client.GetStream();
				stream.ReadTimeout = 30000;
				ReadUntil(stream, '\n');
				string reply = null;
				foreach (string line in lines)
				{
					byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
					stream.Write(bytes, 0, bytes.Length);
					reply = ReadUntil(stream, '\0');
				}
				return reply;
			}
		}

		private static string ReadUntil(Stream stream, char end)
		{
			MemoryStream bytes = new MemoryStream();
			int b;
			while ((b = stream.ReadByte()) != -1 && b != end)
				bytes.WriteByte((byte)b);
			return Encoding.UTF8.GetString(bytes.ToArray());
		}

		public static Result Parse(string reply)
		{
			return Result.CreateResult(new XmlTextReader(reply, XmlNodeType.Element, null));
		}

		/// <summary>A reply as it reads written without whitespace between its elements.</summary>
		public static string Compact(string reply)
		{
			return System.Text.RegularExpressions.Regex.Replace(reply, @">\s+<", "><");
		}

		private static readonly Random m_random = new Random();
		private static readonly HashSet<int> m_givenPorts = new HashSet<int>();

		/// <summary>
		/// A free port that fits the service's short listenPort, never one given before: tests run
		/// side by side, and a port given but not yet bound still looks free.
		/// </summary>
		public static int FreePort()
		{
			while (true)
			{
				int port;
				lock (m_givenPorts)
				{
					port = m_random.Next(20000, 32000);
					if (!m_givenPorts.Add(port))
						continue;
				}
				TcpListener listener = new TcpListener(IPAddress.Any, port);
				try
				{
					listener.Start();
					listener.Stop();
					return port;
				}
				catch (SocketException)
				{
				}
			}
		}

		public static void CopyDirectory(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			foreach (string dir in Directory.GetDirectories(from))
				CopyDirectory(dir, Path.Combine(to, Path.GetFileName(dir)));
		}
	}
}
