// Part of the Windows Media Encoder 9 stand-in: runs Debian's ffmpeg/ffprobe for it.
using System;
using System.Diagnostics;

namespace WMEncoderLib
{
	internal static class Tool
	{
		/// <summary>Runs the tool to its end and returns its output; throws when it fails.</summary>
		internal static string Run(string tool, string arguments)
		{
			ProcessStartInfo si = new ProcessStartInfo(tool, arguments);
			si.UseShellExecute = false;
			si.RedirectStandardOutput = true;
			si.RedirectStandardError = true;
			using (Process p = Process.Start(si))
			{
				string errors = null;
				p.ErrorDataReceived += delegate (object sender, DataReceivedEventArgs e) { if (e.Data != null) errors += e.Data + "\n"; };
				p.BeginErrorReadLine();
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				if (p.ExitCode != 0)
					throw new InvalidOperationException(tool + " failed: " + errors);
				return output;
			}
		}
	}
}
