using System.Xml;

namespace EtiVo.Service
{
	/// <summary>
	/// The TiVo To Go settings of Settings.Xml, the children mak, password, transcode and turnToMP2
	/// of <c>&lt;tivoToGo&gt;</c>: the media access key (the TiVo's login), the password of the TiVo
	/// desktop decoder, whether the shows are transcoded and whether they are turned into MPEG-2.
	/// The service's copy (cached) is read once; the configuration UI's copy reads its element
	/// afresh, so edits to the element show through. A missing element gives the defaults.
	/// </summary>
	internal class TiVoToGoInfo
	{
		internal const string MakElement = "mak";
		internal const string PasswordElement = "password";
		internal const string TranscodeElement = "transcode";
		internal const string TurnToMP2Element = "turnToMP2";

		private XmlElement m_element;
		private bool m_cached;
		private string m_mak = string.Empty;
		private string m_password = string.Empty;
		private bool m_transcode = true;
		private bool m_turnToMP2 = false;

		internal TiVoToGoInfo()
		{
		}

		internal TiVoToGoInfo(XmlElement element, bool cached)
		{
			m_element = element;
			m_cached = cached;
			Read();
		}

		private void Read()
		{
			if (m_element == null)
				return;
			m_mak = Utils.Xml.ReadElement(m_element, MakElement);
			m_password = Utils.Xml.ReadElement(m_element, PasswordElement);
			m_transcode = Utils.Xml.ReadElement(m_element, TranscodeElement) != bool.FalseString;
			m_turnToMP2 = Utils.Xml.ReadElement(m_element, TurnToMP2Element) == bool.TrueString;
		}

		private TiVoToGoInfo Current
		{
			get
			{
				if (!m_cached)
					Read();
				return this;
			}
		}

		internal string Mak			{ get { return Current.m_mak; } }
		internal string Password	{ get { return Current.m_password; } }
		internal bool Transcode		{ get { return Current.m_transcode; } }
		internal bool TurnToMP2		{ get { return Current.m_turnToMP2; } }
	}
}
