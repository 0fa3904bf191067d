using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

using EtiVo.Lib;
using EtiVo.Service.Addin;

namespace EtiVo.Service {
	/// <summary>
	/// Runs one encode for a master process (EtiVoSrv.exe -encoder -p&lt;port&gt;): waits on the
	/// loopback port for the master to connect and send the job, encodes it with the configured
	/// encoder and answers how it went.
	/// Every message is an EncoderProtocol code (a 32-bit integer) followed by its strings, as
	/// BinaryWriter writes them (length-prefixed UTF-8):
	///   master: HelloMaster source file, work directory, result prefix, encoder file
	///   slave:  HelloSlave; when the encoder has stopped, OutputFile name (when there is one),
	///           then Finish, or Error reason.
	/// </summary>
	internal class OutOfProcEncoderSlave {
		private short m_port;
		private Logger m_logger = new Logger(LogMod.Encode);

		internal OutOfProcEncoderSlave(short port) {
			m_port = port;
		}

		/// <summary>
		/// Serves one master and returns when its job is done.
		/// </summary>
		internal void Start() {
			TcpClient master;
			TcpListener listener = new TcpListener(IPAddress.Loopback, m_port);
			listener.Start();
			try {
				m_logger.Log("Waiting for the master on port {0}.", m_port);
				master = listener.AcceptTcpClient();
			} finally {
				listener.Stop();
			}

			using (master)
			using (NetworkStream stream = master.GetStream()) {
				BinaryReader reader = new BinaryReader(stream, System.Text.Encoding.UTF8);
				BinaryWriter writer = new BinaryWriter(stream, System.Text.Encoding.UTF8);

				EncoderProtocol hello = (EncoderProtocol)reader.ReadInt32();
				if (hello != EncoderProtocol.HelloMaster) {
					Send(writer, EncoderProtocol.Error, "Expected HelloMaster but got " + hello.ToString());
					return;
				}
				string source = reader.ReadString();
				string workDir = reader.ReadString();
				string resultPrefix = reader.ReadString();
				string encoderFile = reader.ReadString();
				Send(writer, EncoderProtocol.HelloSlave);
				m_logger.Log("Encoding {0} into {1} for the master.", source, workDir);

				Encoder encoder = null;
				try {
					encoder = Utils.CreateEncoder();
					encoder.Configure(Config.EncoderClassParameters);
					encoder.EncoderFile = encoderFile;
					encoder.LocalResultPrefix = resultPrefix;
					encoder.LocalTYFileName = source;
					encoder.WorkDir = workDir;
					encoder.RunEncoderJob(null);

					if (!Utils.IsNullOrEmpty(encoder.OutputFileName)) {
						Send(writer, EncoderProtocol.OutputFile, encoder.OutputFileName);
					}
					if (encoder.EncoderStatus == EncoderStatus.Done) {
						Send(writer, EncoderProtocol.Finish);
					} else {
						Send(writer, EncoderProtocol.Error, encoder.FailureReason);
					}
				} catch (Exception e) {
					m_logger.Log(LogType.Error, "Could not run the encoder: {0}", e.ToString());
					Send(writer, EncoderProtocol.Error, "Could not run the encoder: " + e.Message);
				} finally {
					if (encoder != null) {
						encoder.Dispose();
					}
				}
			}
		}

		private static void Send(BinaryWriter writer, EncoderProtocol code, params string[] values) {
			writer.Write((int)code);
			foreach (string value in values) {
				writer.Write(value);
			}
			writer.Flush();
		}
	}
}
