using System.Globalization;
using WMEncoderLib;

using EtiVo.Service.Addin;
using EtiVo.Interop;

namespace EtiVo.Service {
	/// <summary>
	/// Defines an encoder that uses Windows Media Encoder 9 for encoding. (COM)
	/// </summary>
	internal class WM9Encoder : Encoder {
		#region instance definitions
		private System.Threading.ManualResetEvent m_event;
		private Logger Logger { get { return m_logger; } }
		private Logger m_logger = new Logger(LogMod.WM9Encoder);
		private int m_encoderError = 0;
		private string m_outputFileName;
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
			// The event is set before the error code is stored, so a thread woken by it may still
			// read the previous code.
			m_event.Set();
			m_encoderError = errorCode;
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
