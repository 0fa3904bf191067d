/*
 * Runs the service end to end with its default encoder on real clips made by ffmpeg. A simulation
 * source fetches a show, which is encoded to WMV, tagged and given preview images, then checked
 * with ffprobe and MetaDataEditor. DefaultEncoderHost writes settings with no simulated encoder
 * and a NullSource that copies clip.mpg. EncodeShow then queues the first Demo show and waits for
 * it, so most tests start from an encoded show folder. Other tests run the program from the
 * command line, and one speaks the encoder's TCP protocol to a slave process as a master would.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EtiVo.Interop;
using EtiVo.Service.Api;
using Xunit;

namespace EtiVo.Tests
{
	/// <summary>The media jobs of the service: encoding with the default encoder, metadata, previews.</summary>
	public class MediaTests
	{
		/// <summary>
		/// The source name used in the settings below and in every queue query.
		/// </summary>
		private const string Source = "Simulation";

		/// <summary>A two-second MPEG-2 clip with sound, as a TiVo would give.</summary>
		private static string MakeClip(string dir, string name)
		{
			string file = Path.Combine(dir, name);
			// Makes two seconds at 10 frames per second of test pattern and sine tone, as MPEG-2
			// video with MP2 audio.
			Tool("ffmpeg", "-v error -nostdin -y -f lavfi -i testsrc=size=160x120:rate=10 -f lavfi -i sine -t 2 -c:v mpeg2video -c:a mp2 \"" + file + "\"");
			return file;
		}

		/// <summary>
		/// Returns the tool's standard output and fails the test on a nonzero exit. Output is read
		/// before waiting so the pipe cannot fill up.
		/// </summary>
		private static string Tool(string tool, string arguments)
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

		/// <summary>The default encoder (no &lt;simulate&gt;, no &lt;encoder&gt;) with a source that fetches clip.mpg.</summary>
		private const string DefaultProfile = "<encoderSetting file=\"Default.wme\" description=\"Default\" />";

		/// <summary>
		/// The single location is the relative Shows folder. extra is appended at the end for
		/// elements such as imagesPerFile, and profiles replaces the encoderSetting list.
		/// </summary>
		private static string DefaultEncoderSettings(ServiceHost host, string extra, string profiles = DefaultProfile)
		{
			return "<waitTime>500</waitTime>\n<checkVersion>false</checkVersion>\n" +
				"<locations><location dir=\"Shows\" http=\"http://localhost/Shows/\" /></locations>\n" +
				"<encoderSettings>" + profiles + "</encoderSettings>\n" +
				"<sources><source name=\"Simulation\" type=\"EtiVo.Service.NullSource\" fail=\"0\" time=\"1\" fileToCopy=\"" +
				Path.Combine(host.Dir, "clip.mpg") + "\" /></sources>\n" + extra;
		}

		/// <summary>
		/// The clip is made before the settings are written, and the host is returned unstarted so
		/// a test can add files or start it itself.
		/// </summary>
		internal static ServiceHost DefaultEncoderHost(string extra = "", string profiles = DefaultProfile)
		{
			ServiceHost host = new ServiceHost("");
			MakeClip(host.Dir, "clip.mpg");
			host.WriteSettings(DefaultEncoderSettings(host, extra, profiles));
			return host;
		}

		private static ShowQueueItem Finished(EtiVoServer server, string show)
		{
			// Gives null while the show is not yet finished, which EncodeShow polls for.
			return ((QueueListResult)server.GetFinishedList()).List.Cast<ShowQueueItem>().FirstOrDefault(i => i.ShowName == show);
		}

		/// <summary>Queues the first Demo show and waits until it is finished; returns its folder.</summary>
		internal static string EncodeShow(ServiceHost host, EtiVoServer server, out string show)
		{
			// First throws if no not-queued show contains Demo; the matching name is the signature
			// used to enqueue.
			string signature = ((QueueListResult)server.GetNotQueuedList(Source)).List.Cast<ShowQueueItem>().First(i => i.ShowName.Contains("Demo")).ShowName;
			Assert.Equal(100, ((CodeResult)server.UEnqueue(signature, "Default.wme", Source)).ResultNumber);
			// Polls the finished list until the show appears and fails with the given message on
			// time-out.
			host.WaitFor(() => Finished(server, signature) != null, 120, signature + " to finish");
			show = signature;
			// Single requires exactly one folder with Demo in its name under the shows folder.
			return Directory.GetDirectories(host.ShowsDir).Single(d => d.Contains("Demo"));
		}

		internal static string Attribute(string file, string name)
		{
			using (MetaDataEditor editor = new MetaDataEditor())
			{
				editor.Open(file);
				// The as cast gives null for an attribute that is absent or not a string.
				return editor.GetAttribute(name) as string;
			}
		}

		[Fact]
		public void DefaultEncoderTurnsAFetchedShowIntoATaggedWmv()
		{
			using (ServiceHost host = DefaultEncoderHost().Start())
			using (EtiVoServer server = host.Connect())
			{
				string show;
				string folder = EncodeShow(host, server, out show);
				ShowQueueItem item = Finished(server, show);
				Assert.Equal("Success", item.ItemStatusString);

				string wmv = Assert.Single(Directory.GetFiles(folder, "*.wmv"));
				// The encoder names its output after the show with the profile name appended, as
				// in _Default.wmv.
				Assert.EndsWith("_Default.wmv", wmv);
				Assert.Contains("codec_name=wmv2", Tool("ffprobe", "-v error -show_entries stream=codec_name \"" + wmv + "\""));
				Assert.StartsWith("Demo", Attribute(wmv, WMAttributes.Title));
				Assert.Contains("Episode 0", Attribute(wmv, WMAttributes.SubTitle));
				Assert.Equal("2004", Attribute(wmv, WMAttributes.Year));
				Assert.Equal("A show of the simulation source.", Attribute(wmv, WMAttributes.Description));
				Assert.Equal("SMPL", Attribute(wmv, WMAttributes.MediaStationName));
				Assert.Equal("Fennonix.com EtiVo", Attribute(wmv, WMAttributes.ToolName));
				// EncodingSettings holds the profile file and its description joined by a colon.
				Assert.Equal("Default.wme:Default", Attribute(wmv, WMAttributes.EncodingSettings));

				// Restarting checks that the finished list survives a restart and still records
				// which profile made the file.
				host.Stop();
				host.Start();
				using (EtiVoServer restarted = host.Connect())
				{
					VideoFile file = Finished(restarted, show).VideoFileCollection.Cast<VideoFile>().Single(f => f.FormatName == "Windows Media");
					Assert.Equal("Default", file.EncoderSettingsDescription);
				}
			}
		}

		[Fact]
		public void RegenerateMetaDataRewritesAShowsWmv()
		{
			// Small.wme is a copy of Default.wme, copied before Start so that the file exists when
			// the service loads it.
			using (ServiceHost host = DefaultEncoderHost("", DefaultProfile + "<encoderSetting file=\"Small.wme\" description=\"Small\" />"))
			{
				File.Copy(Path.Combine(host.Dir, "Default.wme"), Path.Combine(host.Dir, "Small.wme"));
				host.Start();
				using (EtiVoServer server = host.Connect())
				{
					// the profiles, also written without whitespace between them
					Assert.Equal(new[] { "Default.wme", "Small.wme" }, ((EncoderSettingListResult)ServiceHost.Parse(ServiceHost.Compact(host.Raw("LE"))))
						.Cast<EncoderSettingItem>().Select(p => p.Name).ToArray());
					string show;
					string encoded = Directory.GetFiles(EncodeShow(host, server, out show), "*.wmv").Single();
					// an older encode with the other profile, named as the encoder names its files
					string wmv = encoded.Replace("_Default.wmv", "_Small.wmv");
					File.Move(encoded, wmv);
					using (MetaDataEditor editor = new MetaDataEditor())
					{
						editor.Open(wmv);
						editor.SetAttribute(WMAttributes.Title, "stale");
						editor.SetAttribute(WMAttributes.EncodingSettings, "Unknown");
					}
					// RegenerateMetaData takes the show and the bare file name, not its path.
					Assert.Equal(100, ((CodeResult)server.RegenerateMetaData(show, Path.GetFileName(wmv))).ResultNumber);
					Assert.StartsWith("Demo", Attribute(wmv, WMAttributes.Title));
					// the profile is found from the file name's suffix
					Assert.Equal("Small.wme:Small", Attribute(wmv, WMAttributes.EncodingSettings));
				}
			}
		}

		[Fact]
		public void QueueMakesPreviewImagesForAFinishedShow()
		{
			// With imagesPerFile 3, the show folder and the finished item must both count exactly
			// three previews.
			using (ServiceHost host = DefaultEncoderHost("<imagesPerFile>3</imagesPerFile>").Start())
			using (EtiVoServer server = host.Connect())
			{
				string show;
				string folder = EncodeShow(host, server, out show);
				Assert.Equal(3, Directory.GetFiles(folder, "Preview*.jpg").Length);
				Assert.Equal(3, Finished(server, show).PreviewImageCount);
			}
		}

		[Fact]
		public void MaintenanceMakesPreviewsWhereMissingOrForAll()
		{
			// The default settings set no imagesPerFile, and the encode leaves no preview images,
			// as checked after the stop.
			using (ServiceHost host = DefaultEncoderHost().Start())
			{
				string show, folder;
				using (EtiVoServer server = host.Connect())
					folder = EncodeShow(host, server, out show);
				host.Stop();
				Assert.Empty(Directory.GetFiles(folder, "Preview*.jpg"));
				int exitCode;

				// The -m:m mode, with y given on standard input, makes previews only where none
				// exist: two with imagesPerFile 2. Raising it to 4 leaves those two, because the
				// folder already has previews.
				host.WriteSettings(DefaultEncoderSettings(host, "<imagesPerFile>2</imagesPerFile>"));
				host.Run("-m:m", "y\n", out exitCode);
				Assert.Equal(2, Directory.GetFiles(folder, "Preview*.jpg").Length);

				host.WriteSettings(DefaultEncoderSettings(host, "<imagesPerFile>4</imagesPerFile>"));
				host.Run("-m:m", "y\n", out exitCode);
				Assert.Equal(2, Directory.GetFiles(folder, "Preview*.jpg").Length);
				// The -m:p mode remakes previews for every show, so the folder goes from 2 to 4
				// images.
				host.Run("-m:p", "y\n", out exitCode);
				Assert.Equal(4, Directory.GetFiles(folder, "Preview*.jpg").Length);
			}
		}

		[Fact]
		public void TestPreviewsExitsZeroWithImagesAndOneWithout()
		{
			using (ServiceHost host = new ServiceHost(ServiceHost.SimulationSettings("")))
			{
				string clip = MakeClip(host.Dir, "clip.mpg");
				string target = Directory.CreateDirectory(Path.Combine(host.Dir, "EtiVoTest")).FullName;
				int exitCode;
				// With no imagesPerFile in the settings, -testpreviews must write 10 images into
				// the target and exit with 0.
				host.Run("-testpreviews \"-previewsource:" + clip + "\" \"-previewtarget:" + target + "\"", null, out exitCode);
				Assert.Equal(0, exitCode);
				Assert.Equal(10, Directory.GetFiles(target, "Preview*.jpg").Length);

				string notAMovie = Path.Combine(host.Dir, "notamovie.mpg");
				File.WriteAllText(notAMovie, "not a movie");
				string empty = Directory.CreateDirectory(Path.Combine(host.Dir, "EtiVoTest2")).FullName;
				// A file that is not a movie must exit with 1 and leave its target folder empty.
				host.Run("-testpreviews \"-previewsource:" + notAMovie + "\" \"-previewtarget:" + empty + "\"", null, out exitCode);
				Assert.Equal(1, exitCode);
				Assert.Empty(Directory.GetFiles(empty));
			}
		}

		[Fact]
		public void CommandLineConvertsTheMaskedFiles()
		{
			using (ServiceHost host = new ServiceHost(ServiceHost.SimulationSettings("")))
			{
				string sources = Directory.CreateDirectory(Path.Combine(host.Dir, "in")).FullName;
				string target = Directory.CreateDirectory(Path.Combine(host.Dir, "out")).FullName;
				MakeClip(sources, "one.mpg");
				MakeClip(sources, "two.mpg");
				File.WriteAllText(Path.Combine(sources, "skip.txt"), "not matched");
				int exitCode;
				// -s: takes a wildcard mask, so skip.txt is not converted; -t: is the output
				// folder, and each output is named after its source plus _Default.wmv.
				string output = host.Run("\"-s:" + Path.Combine(sources, "*.mpg") + "\" \"-t:" + target + "\"", null, out exitCode);
				Assert.Equal(new[] { "one_Default.wmv", "two_Default.wmv" }, Directory.GetFiles(target).Select(Path.GetFileName).OrderBy(n => n).ToArray());
				Assert.Contains("codec_name=wmv2", Tool("ffprobe", "-v error -show_entries stream=codec_name \"" + Path.Combine(target, "one_Default.wmv") + "\""));
				// The printed progress must reach 100%.
				Assert.Contains("100%", output);
			}
		}

		// EncoderProtocol's codes
		private const int Finish = 0, Error = 1, HelloMaster = 2, HelloSlave = 3, OutputFile = 4;

		[Fact]
		public void EncoderSlaveEncodesForTheMasterOnItsPort()
		{
			using (ServiceHost host = DefaultEncoderHost())
			{
				string work = Directory.CreateDirectory(Path.Combine(host.Dir, "work")).FullName;
				int port = ServiceHost.FreePort();
				// The slave is started with -encoder and its port after -p.
				using (Process slave = Process.Start(ServiceHost.Mono(host.Dir, "-encoder -p" + port)))
				{
					// Both output streams are read and discarded asynchronously so that a full
					// pipe cannot block the slave.
					slave.OutputDataReceived += delegate { };
					slave.ErrorDataReceived += delegate { };
					slave.BeginOutputReadLine();
					slave.BeginErrorReadLine();
					try
					{
						TcpClient master = null;
						// A connection is attempted repeatedly until the slave accepts it.
						host.WaitFor(() => (master = new TcpClient("127.0.0.1", port)) != null, 30, "the slave to listen");
						using (master)
						{
							NetworkStream stream = master.GetStream();
							// A 60-second read timeout turns a stalled slave into a failed read
							// instead of a hang.
							stream.ReadTimeout = 60000;
							BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
							BinaryReader reader = new BinaryReader(stream, Encoding.UTF8);
							// The hello carries, in order, the source clip, the work folder, the
							// result name and the profile file. BinaryWriter writes each string
							// length-prefixed in UTF-8, matching the reader set up on the same
							// stream.
							writer.Write(HelloMaster);
							writer.Write(Path.Combine(host.Dir, "clip.mpg"));
							writer.Write(work);
							writer.Write("show");
							writer.Write(Path.Combine(host.Dir, "Default.wme"));
							writer.Flush();
							// The slave must answer hello, then report its output at
							// work/show_Default.wmv, then Finish.
							Assert.Equal(HelloSlave, reader.ReadInt32());
							Assert.Equal(OutputFile, reader.ReadInt32());
							Assert.Equal(Path.Combine(work, "show_Default.wmv"), reader.ReadString());
							Assert.Equal(Finish, reader.ReadInt32());
						}
						// After the session the slave must exit by itself, with code 0, within 30
						// seconds.
						Assert.True(slave.WaitForExit(30000));
						Assert.Equal(0, slave.ExitCode);
						Assert.Contains("codec_name=wmv2", Tool("ffprobe", "-v error -show_entries stream=codec_name \"" + Path.Combine(work, "show_Default.wmv") + "\""));
					}
					finally
					{
						// If an assertion failed early, the slave is killed so that it does not
						// outlive the test.
						if (!slave.HasExited)
							slave.Kill();
					}
				}
			}
		}
	}
}
