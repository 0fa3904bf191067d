// Stand-in for Windows' lookup of processes by their image name (Process.GetProcessesByName),
// which on Mono names every program it runs "mono-sgen". It finds the processes that run the
// program <name>.exe of the program folder it sits in: with mono directly (console mode) or
// hosted by mono-service (the service). Windows has one such folder per machine; here every copy
// of the program folder is an EtiVo of its own, and its lookups reach no other copy.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace EtiVo
{
	public class Processes
	{
		private Processes()
		{
		}

		[DllImport("libc", SetLastError = true)]
		private static extern int readlink(string path, byte[] buffer, int size);

		public static Process[] GetProcessesByName(string processName)
		{
			string program = Path.Combine(Path.GetDirectoryName(typeof(Processes).Assembly.Location), processName + ".exe");
			ArrayList found = new ArrayList();
			foreach (string dir in Directory.GetDirectories("/proc"))
			{
				int pid;
				if (!int.TryParse(Path.GetFileName(dir), out pid))
					continue;
				try
				{
					// a process that ended and is not yet reaped runs nothing
					string stat = File.ReadAllText(Path.Combine(dir, "stat"));
					if (stat.Substring(stat.LastIndexOf(')') + 2, 1) == "Z")
						continue;
					string[] args = File.ReadAllText(Path.Combine(dir, "cmdline")).TrimEnd('\0').Split('\0');
					string file = RunsProgram(args, Link(Path.Combine(dir, "cwd")));
					if (file != null && file == program)
						found.Add(Process.GetProcessById(pid));
				}
				catch (Exception)
				{
					// gone meanwhile, or not ours to read
				}
			}
			return (Process[])found.ToArray(typeof(Process));
		}

		/// <summary>The full path of the program mono runs in that command line, else null.</summary>
		private static string RunsProgram(string[] args, string cwd)
		{
			if (args.Length < 2 || !Path.GetFileName(args[0]).StartsWith("mono"))
				return null;
			int i = 1;
			while (i < args.Length && args[i].StartsWith("-"))
				i++;
			if (i == args.Length)
				return null;
			if (Path.GetFileName(args[i]) != "mono-service.exe")
				return Path.GetFullPath(Path.Combine(cwd, args[i]));
			// mono-service [-d:dir] [options] service.exe
			for (i++; i < args.Length && args[i].StartsWith("-"); i++)
			{
				if (args[i].StartsWith("-d:"))
					cwd = Path.Combine(cwd, args[i].Substring(3));
			}
			return i < args.Length ? Path.GetFullPath(Path.Combine(cwd, args[i])) : null;
		}

		private static string Link(string path)
		{
			byte[] buffer = new byte[4096];
			int length = readlink(path, buffer, buffer.Length);
			if (length < 0)
				throw new IOException("Cannot read the link " + path);
			return Encoding.UTF8.GetString(buffer, 0, length);
		}
	}
}
