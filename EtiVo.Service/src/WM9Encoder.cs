using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using WMEncoderLib;

using EtiVo.Service.Addin;
using EtiVo.Interop;

namespace EtiVo.Service {
	/// <summary>
	/// Defines an encoder that uses Windows Media Encoder 9 for encoding. (COM)
	/// </summary>
	[EncoderInfo(ShortName = "Windows Media Encoder 9", ConfigurationType = typeof(WMV9EncoderConfiguration))]
	internal class WM9Encoder : Encoder, IAbortable {
		#region instance definitions
		private System.Threading.ManualResetEvent m_event;
		private Logger Logger { get { return m_logger; } }
		private Logger m_logger = new Logger(LogMod.WM9Encoder);
		private int m_encoderError = 0;
		private string m_outputFileName;
		private WMEncoder m_encoder;
		private bool m_aborted;
		#endregion 
		
		#region initialization
		internal WM9Encoder() {
			// The event starts unsignalled and is set only when the encoder stops or reports an
			// error.
			m_event = new System.Threading.ManualResetEvent(false);
		}
		#endregion
		
		#region encoder events
		private void OnEncoderStatusChange(WMENC_ENCODER_STATE state) {
			Logger.Log("Encoder state changed. It is now:{0}", state.ToString());
			if (state == WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED) {
				m_event.Set();
			}
		}

		private void OnEncoderError(int errorCode) {
			Logger.Log("Encoder has encountered a while-encoding-error:{0}", errorCode.ToString(CultureInfo.InvariantCulture));
			// The error code is stored before the event is set, so a thread woken by it reads it.
			m_encoderError = errorCode;
			m_event.Set();
		}
		#endregion

		#region encoding
		/// <summary>
		/// Encodes LocalTYFileName (its video and its audio) with the profile in EncoderFile into
		/// WorkDir\LocalResultPrefix_profile.wmv, the name RegenerateMetaData reads the profile back
		/// from. Returns when the encoder has stopped.
		/// </summary>
		protected override void InternalRunEncoder() {
			WMEncoder encoder = new WMEncoderClass();
			m_encoder = encoder;
			encoder.OnStateChange += new _IWMEncoderEvents_OnStateChangeEventHandler(OnEncoderStatusChange);
			encoder.OnError += new _IWMEncoderEvents_OnErrorEventHandler(OnEncoderError);

			IWMEncSourceGroup group = encoder.SourceGroupCollection.Add("SG_1");
			IWMEncSource videoSource = group.AddSource(WMENC_SOURCE_TYPE.WMENC_VIDEO);
			videoSource.SetInput(LocalTYFileName, "", "");
			IWMEncSource audioSource = group.AddSource(WMENC_SOURCE_TYPE.WMENC_AUDIO);
			audioSource.SetInput(LocalTYFileName, "", "");

			IWMEncProfile2 profile = new WMEncProfile2Class();
			profile.LoadFromFile(EncoderFile);
			group.Profile = profile;

			m_outputFileName = Path.Combine(WorkDir, LocalResultPrefix + "_" + Path.GetFileNameWithoutExtension(EncoderFile) + ".wmv");
			encoder.File.LocalFileName = m_outputFileName;
			Logger.Log("Encoding {0} into {1} with {2}.", LocalTYFileName, m_outputFileName, EncoderFile);

			encoder.PrepareToEncode(true);
			encoder.Start();
			if (m_aborted) {
				// aborted while the encoder was being set up
				encoder.Stop();
			}

			double duration = videoSource.Duration;
			while (!m_event.WaitOne(1000, false)) {
				if (duration > 0) {
					SetComplete(Math.Min(1.0, encoder.Statistics.EncodingTime / duration));
				}
			}
			// An error sets the event before the encoder has stopped; the error code is known
			// once it reads stopped.
			while (encoder.RunState != WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED) {
				Thread.Sleep(100);
			}
			if (m_encoderError != 0) {
				throw new COMException("Windows Media Encoder failed to encode " + LocalTYFileName + ".", m_encoderError);
			}
			if (m_aborted) {
				throw new ApplicationException("The encoding was aborted.");
			}
			SetComplete(1.0);
		}

		/// <summary>
		/// Stops a running encode; InternalRunEncoder then fails with "aborted".
		/// </summary>
		public bool Abort() {
			m_aborted = true;
			WMEncoder encoder = m_encoder;
			if (encoder == null) {
				return false;
			}
			encoder.Stop();
			return true;
		}
		#endregion

		/// <summary>
		/// The full path of the expected or produced output file.
		/// </summary>
		protected internal override string OutputFileName {
			get { return m_outputFileName; }
		}
	}
}
