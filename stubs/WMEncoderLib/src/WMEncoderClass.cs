// Stand-in for Windows Media Encoder 9's encoder object (the WMEncoder coclass of WMEncoderLib):
// the encode runs as Debian's ffmpeg, WMV (wmv2) video and WMA (wmav2) audio in an ASF file, with
// the bit rates and frame size of the loaded profile.
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace WMEncoderLib
{
	public class WMEncoderClass : WMEncoder
	{
		private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);
		private const int E_FAIL = unchecked((int)0x80004005);

		private object m_lock = new object();
		private SourceGroups m_groups = new SourceGroups();
		private EncFile m_file = new EncFile();
		private EncoderStatistics m_statistics = new EncoderStatistics();
		private volatile WMENC_ENCODER_STATE m_state = WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED;
		private Source m_video;
		private Source m_audio;
		private WMEncProfile2Class m_profile;
		private Process m_ffmpeg;
		private volatile bool m_stopRequested;

		public event _IWMEncoderEvents_OnStateChangeEventHandler OnStateChange;
		public event _IWMEncoderEvents_OnErrorEventHandler OnError;

		/// <summary>
		/// Creating the object is how callers learn whether the encoder is installed: without
		/// ffmpeg the class counts as not registered.
		/// </summary>
		public WMEncoderClass()
		{
			try
			{
				Tool.Run("ffmpeg", "-v quiet -version");
			}
			catch (Exception e)
			{
				throw new COMException("Class not registered: the encoder (ffmpeg) is not installed. " + e.Message, REGDB_E_CLASSNOTREG);
			}
		}

		public IWMEncSourceGroupCollection SourceGroupCollection { get { return m_groups; } }
		public IWMEncFile File { get { return m_file; } }
		public IWMEncStatistics Statistics { get { return m_statistics; } }
		public WMENC_ENCODER_STATE RunState { get { return m_state; } }

		public void PrepareToEncode(bool Prepare)
		{
			if (!Prepare)
				return;
			if (m_groups.Count == 0)
				throw new COMException("No source group has been set up.", E_FAIL);
			SourceGroup group = m_groups.First;
			if (group.Profile == null)
				throw new COMException("The source group has no profile.", E_FAIL);
			if (string.IsNullOrEmpty(m_file.LocalFileName))
				throw new COMException("No output file has been set.", E_FAIL);
			m_video = group.Find(WMENC_SOURCE_TYPE.WMENC_VIDEO);
			m_audio = group.Find(WMENC_SOURCE_TYPE.WMENC_AUDIO);
			if (m_video == null && m_audio == null)
				throw new COMException("The source group has no sources.", E_FAIL);
			foreach (Source source in new Source[] { m_video, m_audio })
			{
				if (source == null)
					continue;
				if (string.IsNullOrEmpty(source.Input))
					throw new COMException("A source has no input.", E_FAIL);
				if (!System.IO.File.Exists(source.Input))
					throw new COMException("Could not find the source file " + source.Input + ".", unchecked((int)0x80070002));
				source.ReadDuration();
			}
			m_profile = (WMEncProfile2Class)group.Profile;
		}

		public void Start()
		{
			lock (m_lock)
			{
				if (m_state != WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED)
					throw new COMException("The encoder is already running.", E_FAIL);
				if (m_profile == null)
					PrepareToEncode(true);
				ProcessStartInfo si = new ProcessStartInfo("ffmpeg", Arguments());
				si.UseShellExecute = false;
				si.RedirectStandardOutput = true;
				si.RedirectStandardError = true;
				m_stopRequested = false;
				m_statistics.EncodingTime = 0;
				m_state = WMENC_ENCODER_STATE.WMENC_ENCODER_STARTING;
				m_ffmpeg = Process.Start(si);
			}
			Thread worker = new Thread(new ThreadStart(Encode));
			worker.IsBackground = true;
			worker.Start();
		}

		public void Stop()
		{
			lock (m_lock)
			{
				if (m_ffmpeg == null || m_state == WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED)
					return;
				m_stopRequested = true;
				m_state = WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPING;
				try
				{
					m_ffmpeg.Kill();
				}
				catch (InvalidOperationException)
				{
					// it has just ended by itself
				}
			}
		}

		/// <summary>
		/// The command line: one input per distinct source file, wmv2 video and wmav2 audio at the
		/// profile's rates, progress on standard output.
		/// </summary>
		private string Arguments()
		{
			CultureInfo ci = CultureInfo.InvariantCulture;
			ArrayList inputs = new ArrayList();
			string args = "-v error -nostdin -y";
			string maps = string.Empty;
			string codecs = string.Empty;
			if (m_video != null)
			{
				inputs.Add(m_video.Input);
				maps += " -map 0:v:0";
				codecs += string.Format(ci, " -c:v wmv2 -b:v {0}", m_profile.VideoBitrate);
				if (m_profile.Width > 0 && m_profile.Height > 0)
					codecs += string.Format(ci, " -s {0}x{1}", m_profile.Width, m_profile.Height);
			}
			else
			{
				codecs += " -vn";
			}
			if (m_audio != null)
			{
				int input = inputs.IndexOf(m_audio.Input);
				if (input < 0)
					input = inputs.Add(m_audio.Input);
				maps += string.Format(ci, " -map {0}:a:0", input);
				codecs += string.Format(ci, " -c:a wmav2 -b:a {0}", m_profile.AudioBitrate);
				if (m_profile.SampleRate > 0)
					codecs += string.Format(ci, " -ar {0}", m_profile.SampleRate);
				if (m_profile.Channels > 0)
					codecs += string.Format(ci, " -ac {0}", m_profile.Channels);
			}
			else
			{
				codecs += " -an";
			}
			foreach (string input in inputs)
				args += " -i \"" + input + "\"";
			return args + maps + codecs + " -f asf -progress pipe:1 -nostats \"" + m_file.LocalFileName + "\"";
		}

		/// <summary>
		/// Follows ffmpeg's progress until it ends. A failure is reported through OnError before
		/// the STOPPED state, so the error is known once RunState reads STOPPED.
		/// </summary>
		private void Encode()
		{
			Process ffmpeg = m_ffmpeg;
			string errors = string.Empty;
			int exitCode = -1;
			try
			{
				ChangeState(WMENC_ENCODER_STATE.WMENC_ENCODER_STARTING);
				m_state = WMENC_ENCODER_STATE.WMENC_ENCODER_RUNNING;
				ChangeState(WMENC_ENCODER_STATE.WMENC_ENCODER_RUNNING);
				Thread errorReader = new Thread(delegate () { errors = ffmpeg.StandardError.ReadToEnd(); });
				errorReader.IsBackground = true;
				errorReader.Start();
				string line;
				while ((line = ffmpeg.StandardOutput.ReadLine()) != null)
				{
					long us;
					if (line.StartsWith("out_time_us=") && long.TryParse(line.Substring(12), NumberStyles.Integer, CultureInfo.InvariantCulture, out us) && us >= 0)
						m_statistics.EncodingTime = us / 1000;
				}
				ffmpeg.WaitForExit();
				errorReader.Join();
				exitCode = ffmpeg.ExitCode;
			}
			finally
			{
				lock (m_lock)
				{
					ffmpeg.Dispose();
					m_ffmpeg = null;
				}
				if (exitCode != 0 && !m_stopRequested)
				{
					Trace.TraceError("ffmpeg failed with exit code {0}: {1}", exitCode, errors.Trim());
					_IWMEncoderEvents_OnErrorEventHandler onError = OnError;
					if (onError != null)
						onError(E_FAIL);
				}
				m_state = WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED;
				ChangeState(WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED);
			}
		}

		private void ChangeState(WMENC_ENCODER_STATE state)
		{
			_IWMEncoderEvents_OnStateChangeEventHandler onStateChange = OnStateChange;
			if (onStateChange != null)
				onStateChange(state);
		}

		private class SourceGroups : IWMEncSourceGroupCollection
		{
			private ArrayList m_groups = new ArrayList();

			/// <summary>
			/// bstrName is ignored in this stub, unlike the encoder's collection, which gives the
			/// new group that name; only the first group added is ever read (see PrepareToEncode).
			/// </summary>
			public IWMEncSourceGroup Add(string bstrName)
			{
				SourceGroup group = new SourceGroup();
				m_groups.Add(group);
				return group;
			}

			internal int Count { get { return m_groups.Count; } }

			internal SourceGroup First { get { return (SourceGroup)m_groups[0]; } }
		}

		private class SourceGroup : IWMEncSourceGroup
		{
			private ArrayList m_sources = new ArrayList();
			private IWMEncProfile2 m_profile;

			public IWMEncSource AddSource(WMENC_SOURCE_TYPE enumSrcType)
			{
				Source source = new Source(enumSrcType);
				m_sources.Add(source);
				return source;
			}

			public IWMEncProfile2 Profile
			{
				get { return m_profile; }
				set
				{
					if (!(value is WMEncProfile2Class))
						throw new COMException("Not a profile of this encoder.", E_FAIL);
					if (!((WMEncProfile2Class)value).Loaded)
						throw new COMException("The profile has not been loaded.", E_FAIL);
					m_profile = value;
				}
			}

			internal Source Find(WMENC_SOURCE_TYPE type)
			{
				foreach (Source source in m_sources)
				{
					if (source.Type == type)
						return source;
				}
				return null;
			}
		}

		private class Source : IWMEncSource
		{
			private WMENC_SOURCE_TYPE m_type;
			private string m_input;
			private int m_duration;

			internal Source(WMENC_SOURCE_TYPE type)
			{
				m_type = type;
			}

			internal WMENC_SOURCE_TYPE Type { get { return m_type; } }
			internal string Input { get { return m_input; } }

			/// <summary>
			/// The scheme and init data are ignored in this stub, and the input is always taken as
			/// the path of a local file, whereas the encoder uses the scheme to choose the kind of
			/// source, such as a device or a file.
			/// </summary>
			public void SetInput(string bstrInput, string bstrScheme, string bstrInitData)
			{
				m_input = bstrInput;
			}

			public int Duration { get { return m_duration; } }

			/// <summary>The length as ffprobe reads it; 0 when the file does not say.</summary>
			internal void ReadDuration()
			{
				string output;
				try
				{
					output = Tool.Run("ffprobe", "-v error -show_entries format=duration -of default=noprint_wrappers=1:nokey=1 \"" + m_input + "\"");
				}
				catch (InvalidOperationException e)
				{
					throw new COMException("Cannot read the source " + m_input + ": " + e.Message, E_FAIL);
				}
				double seconds;
				m_duration = double.TryParse(output.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) ? (int)(seconds * 1000) : 0;
			}
		}

		private class EncFile : IWMEncFile
		{
			private string m_localFileName = string.Empty;

			public string LocalFileName
			{
				get { return m_localFileName; }
				set { m_localFileName = value; }
			}
		}

		private class EncoderStatistics : IWMEncStatistics
		{
			private long m_encodingTime;

			public long EncodingTime
			{
				get { return Interlocked.Read(ref m_encodingTime); }
				internal set { Interlocked.Exchange(ref m_encodingTime, value); }
			}
		}
	}
}
