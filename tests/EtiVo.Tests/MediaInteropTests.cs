/*
 * Checks EtiVo.Interop against real media files. MetaDataEditor must write and read back Windows
 * Media attributes in a WMV made by ffmpeg, and must refuse a file that is not ASF or does not
 * exist. DShowFilterDump must report the registered source filter extensions. Each test instance
 * gets its own temporary folder, made in the constructor and deleted with its contents in Dispose,
 * which xUnit calls after every test.
 */
using System;
using System.Diagnostics;
using System.IO;
using EtiVo.Interop;
using Xunit;

namespace EtiVo.Tests
{
	public class MediaInteropTests : IDisposable
	{
		/// <summary>
		/// A new GUID in the name keeps repeated or parallel runs from sharing a folder.
		/// </summary>
		private readonly string m_dir = Path.Combine(Path.GetTempPath(), "EtiVoMedia" + Guid.NewGuid().ToString("N"));

		public MediaInteropTests()
		{
			Directory.CreateDirectory(m_dir);
		}

		public void Dispose()
		{
			Directory.Delete(m_dir, true);
		}

		/// <summary>
		/// Runs a tool found on the path and returns its standard output; a nonzero exit fails the
		/// test. Output is read to the end before WaitForExit so that a full pipe cannot stall the
		/// child.
		/// </summary>
		private static string Run(string tool, string arguments)
		{
			ProcessStartInfo si = new ProcessStartInfo(tool, arguments);
			si.UseShellExecute = false;
			si.RedirectStandardOutput = true;
			using (Process p = Process.Start(si))
			{
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				Assert.Equal(0, p.ExitCode);
				return output;
			}
		}

		private string MakeWmv()
		{
			string file = Path.Combine(m_dir, "show.wmv");
			// Makes one second of test pattern and sine tone, with WMV2 video and WMA2 audio in an
			// ASF container.
			Run("ffmpeg", "-v error -nostdin -y -f lavfi -i testsrc=size=160x120:rate=10 -f lavfi -i sine -t 1 -c:v wmv2 -c:a wmav2 -f asf \"" + file + "\"");
			return file;
		}

		[Fact]
		public void MetaDataEditorWritesAttributesIntoTheWmvAndReadsThemBack()
		{
			string file = MakeWmv();
			string[] names = { WMAttributes.Title, WMAttributes.SubTitle, WMAttributes.Year, WMAttributes.ToolName, WMAttributes.ToolVersion,
				WMAttributes.Description, WMAttributes.SubTitleDescription, WMAttributes.MediaStationName, WMAttributes.EncodingSettings };
			using (MetaDataEditor editor = new MetaDataEditor())
			{
				editor.Open(file);
				// A freshly made file has no EncodingSettings attribute yet, so GetAttribute gives
				// null.
				Assert.Null(editor.GetAttribute(WMAttributes.EncodingSettings));
				foreach (string name in names)
					editor.SetAttribute(name, "old " + name);
			}
			// Each pass opens a new editor after the previous one was disposed, so the values
			// checked later come from the file, not from an editor's memory.
			using (MetaDataEditor editor = new MetaDataEditor())
			{
				editor.Open(file);
				foreach (string name in names)
					editor.SetAttribute(name, "value of " + name);
			}
			using (MetaDataEditor editor = new MetaDataEditor())
			{
				editor.Open(file);
				foreach (string name in names)
					Assert.Equal("value of " + name, editor.GetAttribute(name));
			}
			// ffprobe reads the file independently of the editor; Title shows up under the
			// lowercase tag title.
			string tags = Run("ffprobe", "-v error -show_entries format_tags -of default \"" + file + "\"");
			Assert.Contains("TAG:EncodingSettings=value of EncodingSettings", tags);
			Assert.Contains("TAG:title=value of Title", tags);
		}

		[Fact]
		public void MetaDataEditorRefusesAFileThatIsNotAsf()
		{
			string file = Path.Combine(m_dir, "show.ty");
			File.WriteAllText(file, "not a Windows Media file");
			using (MetaDataEditor editor = new MetaDataEditor())
				Assert.ThrowsAny<Exception>(() => editor.Open(file));
			using (MetaDataEditor editor = new MetaDataEditor())
				Assert.ThrowsAny<Exception>(() => editor.Open(Path.Combine(m_dir, "missing.wmv")));
		}

		[Fact]
		public void DShowFilterDumpFindsTheRegisteredSourceFilterExtensions()
		{
			string[] extensions = DShowFilterDump.GetRegisteredExtensions();
			Assert.Contains(".mpg", extensions);
			Assert.Contains(".ty", extensions);
		}
	}
}
