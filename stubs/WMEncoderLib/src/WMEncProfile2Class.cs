// Stand-in for Windows Media Encoder 9's profile object (the WMEncProfile2 coclass of
// WMEncoderLib): reads from a Windows Media profile (XML; the encoder setting files, *.wme) what the ffmpeg encode needs.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;

namespace WMEncoderLib
{
	public class WMEncProfile2Class : IWMEncProfile2
	{
		private bool m_loaded;
		private int m_videoBitrate = 1000000;
		private int m_audioBitrate = 128000;
		private int m_width;
		private int m_height;
		private int m_sampleRate;
		private int m_channels;

		/// <summary>
		/// Each streamconfig element gives its bitrate; one holding a bitmapinfoheader is the video
		/// stream (biwidth, biheight), one holding a waveformatex the audio stream (nSamplesPerSec,
		/// nChannels). What the profile leaves out keeps its default, and the frame size then
		/// stays the source's.
		/// </summary>
		public void LoadFromFile(string bstrFileName)
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(bstrFileName);
			}
			catch (XmlException e)
			{
				throw new COMException("Not a valid profile: " + e.Message, unchecked((int)0x80004005));
			}
			foreach (XmlElement stream in doc.GetElementsByTagName("streamconfig"))
			{
				int bitrate = Number(stream, "bitrate");
				XmlElement video = First(stream, "bitmapinfoheader");
				XmlElement audio = First(stream, "waveformatex");
				if (video != null)
				{
					if (bitrate > 0)
						m_videoBitrate = bitrate;
					m_width = Math.Abs(Number(video, "biwidth"));
					m_height = Math.Abs(Number(video, "biheight"));
				}
				else if (audio != null)
				{
					if (bitrate > 0)
						m_audioBitrate = bitrate;
					m_sampleRate = Number(audio, "nsamplespersec");
					m_channels = Number(audio, "nchannels");
				}
			}
			m_loaded = true;
		}

		internal bool Loaded { get { return m_loaded; } }
		internal int VideoBitrate { get { return m_videoBitrate; } }
		internal int AudioBitrate { get { return m_audioBitrate; } }
		internal int Width { get { return m_width; } }
		internal int Height { get { return m_height; } }
		internal int SampleRate { get { return m_sampleRate; } }
		internal int Channels { get { return m_channels; } }

		private static XmlElement First(XmlElement parent, string name)
		{
			foreach (XmlNode node in parent.GetElementsByTagName("*"))
			{
				if (string.Compare(node.LocalName, name, true, CultureInfo.InvariantCulture) == 0)
					return (XmlElement)node;
			}
			return null;
		}

		/// <summary>An attribute as a number, its name compared without case; 0 when absent.</summary>
		private static int Number(XmlElement element, string name)
		{
			foreach (XmlAttribute attribute in element.Attributes)
			{
				int value;
				if (string.Compare(attribute.LocalName, name, true, CultureInfo.InvariantCulture) == 0
					&& int.TryParse(attribute.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
					return value;
			}
			return 0;
		}
	}
}
