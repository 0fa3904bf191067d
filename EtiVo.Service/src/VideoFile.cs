using System;
using System.IO;

using EtiVo.Interop;

namespace EtiVo.Service {
	/// <summary>
	/// Encapsulates a local mpg, avi or other video file together with format information, show information and
	/// encoding information found in the metadata.
	/// </summary>
	internal class VideoFile {
		// instance data
		private string m_fileName = string.Empty;
		private VideoFormat m_format = null;
		// size
		private long m_size = 0L;

		#region show and encoding information
		private ShowInfo m_showInfo = null;
		// metadata retrieved from the file - settings used during file encoding
		private string m_encoderSettings = string.Empty;
		// failed on metadata retreival.
		private bool m_failedOnMetadata = false;
		#endregion

		/// <summary>
		/// Initializes a new instance of the VideoFile class.
		/// </summary>
		/// <param name="fileName">The full path to the local movie file.</param>
		/// <param name="format">The format of the movie file, as defined in the configuration.</param>
		/// <param name="showInfo">The information that was downloaded about the show, including presentation directory.</param>
		/// <param name="loadMetadata">True if the metadata should be loaded as well.</param>
		internal VideoFile(string fileName, VideoFormat format, ShowInfo showInfo, bool loadMetadata) {
			// Assigning through the property also reads the file length, so Size is set before the
			// metadata is opened.
			LocalFileName = fileName;
			VideoFormat = format;
			ShowInfo = showInfo;
			// load metadata
			if (loadMetadata) {
				try {
					using (MetaDataEditor editor = new MetaDataEditor()) {
						editor.Open(LocalFileName);
						// try to load the attributes, but catch all exceptions and log an error.
						string encodingSettings = editor.GetAttribute(WMAttributes.EncodingSettings) as string;
						if (!Utils.IsNullOrEmpty(encodingSettings)) {
							// try to split the content into two
							string[] settingsData = encodingSettings.Split(new char[] { ':' }, 2);
							if (encodingSettings != null) {
								// Without a colon the whole attribute value is kept as the
								// settings string.
								if (settingsData.Length == 2) {
									m_encoderSettings = settingsData[1];
								} else {
									m_encoderSettings = encodingSettings;
								}
							}
						}
					}
				} catch (Exception e) {
					LoggerService.Log(LogType.Error, LogMod.QueueItem, "Failed to get MetaData from {0}. Error was: {1}", fileName, e.ToString());
					m_failedOnMetadata = true;
				}
			}
		}

		#region local/remote file information
		/// <summary>
		/// The full path to the local movie file to encode.
		/// </summary>
		internal string LocalFileName {
			get { return m_fileName; }
			// Only IOException is caught, so a missing file gives a size of 0, while an invalid or
			// null path still throws from FileInfo.
			set {
				m_fileName = value;
				try {
					FileInfo info = new FileInfo(m_fileName);
					m_size = info.Length;
				} catch (IOException) {
					m_size = 0;
				}
			}
		}

		internal string NakedFileName {
			get { return Path.GetFileName(LocalFileName); }
		}

		/// <summary>
		/// The format of the input file, as defined in the configuration file.
		/// </summary>
		internal VideoFormat VideoFormat {
			get { return m_format; }
			set { m_format = value; }
		}

		/// <summary>
		/// Size of the file, in bytes.
		/// </summary>
		internal long Size {
			get { return m_size; }
		}

		/// <summary>
		/// Gets the information about the show, including presentation info.
		/// </summary>
		internal ShowInfo ShowInfo {
			get { return m_showInfo; }
			set { m_showInfo = value; }
		}

		/// <summary>
		/// Gets the full path to the movie file on the FTP server.
		/// </summary>
		internal string RemoteMovieFileName {
			// Requires ShowInfo to be set; the slash is added only when missing, so "/shows" and
			// "/shows/" both give "/shows/name.mpg".
			get {
				string result = ShowInfo.FullRemoteDirectory;
				if (!result.EndsWith("/")) {
					result += "/";
				}
				result += NakedFileName;
				return result;
			}
		}

		/// <summary>
		/// Gets the full path to the movie file on the local UNC location (presentation point).
		/// </summary>
		internal string UncMovieFileName {
			// Path.Combine uses the local directory separator, unlike the FTP path above, which
			// always uses "/".
			get {
				return Path.Combine(ShowInfo.FullDirectory, NakedFileName);
			}
		}
		#endregion

		#region metadata
		/// <summary>
		/// Gets the encoder settings that were used to encode this movie. Empty if not available.
		/// </summary>
		internal string EncoderSettings {
			get { return m_encoderSettings; }
		}

		/// <summary>
		/// Gets a valie indicating whether the metadata was loaded succesfully.
		/// </summary>
		internal bool FailedOnMetadata {
			get { return m_failedOnMetadata; }
		}
		#endregion
	}
}
