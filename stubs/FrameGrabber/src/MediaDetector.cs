// Stand-in for DirectShow's frame grabbing (the media detector of DirectShow Editing Services):
// opens a movie, tells its length and frame size and hands out the picture at a given time.
// Linux has no DirectShow: Debian's ffprobe reads the movie and ffmpeg decodes the frame.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace FrameGrabber
{
	public class MediaDetector
	{
		private const int E_FAIL = unchecked((int)0x80004005);

		private string m_fileName;
		private double m_streamLength;
		private int m_width;
		private int m_height;
		private double m_displayAspectRatio;

		/// <summary>Opens the movie; throws when it has no picture to grab.</summary>
		public MediaDetector(string fileName)
		{
			if (!File.Exists(fileName))
				throw new FileNotFoundException("Could not find the movie.", fileName);
			m_fileName = fileName;
			byte[] output = Run("ffprobe", "-v error -select_streams v:0 -show_entries stream=width,height,sample_aspect_ratio:format=duration -of default=noprint_wrappers=1 \"" + fileName + "\"");
			double sampleAspectRatio = 1;
			foreach (string line in System.Text.Encoding.UTF8.GetString(output).Split('\n'))
			{
				string[] pair = line.Trim().Split(new char[] { '=' }, 2);
				if (pair.Length != 2)
					continue;
				if (pair[0] == "width")
					int.TryParse(pair[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out m_width);
				else if (pair[0] == "height")
					int.TryParse(pair[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out m_height);
				else if (pair[0] == "duration")
					double.TryParse(pair[1], NumberStyles.Float, CultureInfo.InvariantCulture, out m_streamLength);
				else if (pair[0] == "sample_aspect_ratio")
				{
					string[] ratio = pair[1].Split(':');
					double num, den;
					if (ratio.Length == 2 && double.TryParse(ratio[0], NumberStyles.Float, CultureInfo.InvariantCulture, out num)
						&& double.TryParse(ratio[1], NumberStyles.Float, CultureInfo.InvariantCulture, out den) && num > 0 && den > 0)
						sampleAspectRatio = num / den;
				}
			}
			if (m_width <= 0 || m_height <= 0)
				throw new COMException("The file " + fileName + " has no video stream.", E_FAIL);
			m_displayAspectRatio = m_width * sampleAspectRatio / m_height;
		}

		/// <summary>The length of the movie in seconds; 0 when the file does not tell.</summary>
		public double StreamLength { get { return m_streamLength; } }

		/// <summary>The size of the pictures as stored.</summary>
		public int Width { get { return m_width; } }
		public int Height { get { return m_height; } }

		/// <summary>Width to height of the picture as shown (stored pixels need not be square).</summary>
		public double DisplayAspectRatio { get { return m_displayAspectRatio; } }

		/// <summary>
		/// The picture shown at streamTime seconds, scaled to width x height. The seek in the file
		/// lands near a point up to ten seconds before; decoding from there finds the exact picture
		/// (a seek straight to the time misses it in MPEG files).
		/// </summary>
		public Bitmap GetFrame(double streamTime, int width, int height)
		{
			double decoded = Math.Min(streamTime, 10);
			byte[] bmp = Run("ffmpeg", string.Format(CultureInfo.InvariantCulture,
				"-v error -nostdin -ss {0:0.###} -i \"{1}\" -ss {2:0.###} -frames:v 1 -s {3}x{4} -f image2pipe -c:v bmp pipe:1",
				streamTime - decoded, m_fileName, decoded, width, height));
			if (bmp.Length == 0)
				throw new COMException(string.Format(CultureInfo.InvariantCulture, "No picture at {0:0.###} seconds in {1}.", streamTime, m_fileName), E_FAIL);
			using (MemoryStream stream = new MemoryStream(bmp))
			using (Bitmap frame = new Bitmap(stream))
				return new Bitmap(frame);
		}

		/// <summary>Runs the tool to its end and returns its output; throws when it fails.</summary>
		private static byte[] Run(string tool, string arguments)
		{
			ProcessStartInfo si = new ProcessStartInfo(tool, arguments);
			si.UseShellExecute = false;
			si.RedirectStandardOutput = true;
			si.RedirectStandardError = true;
			using (Process p = Process.Start(si))
			{
				string errors = string.Empty;
				Thread errorReader = new Thread(delegate () { errors = p.StandardError.ReadToEnd(); });
				errorReader.IsBackground = true;
				errorReader.Start();
				MemoryStream output = new MemoryStream();
				p.StandardOutput.BaseStream.CopyTo(output);
				p.WaitForExit();
				errorReader.Join();
				if (p.ExitCode != 0)
					throw new COMException(tool + " failed: " + errors.Trim(), E_FAIL);
				return output.ToArray();
			}
		}
	}
}
