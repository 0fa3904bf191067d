using System.Xml;

namespace EtiVo.Service
{
	/// <summary>
	/// The TiVo To Go settings of Settings.Xml, <c>&lt;tivoToGo mak="" password="" transcode=""
	/// turnToMP2=""/&gt;</c>: the media access key (the TiVo's login), the password of the TiVo
	/// desktop decoder, whether the shows are transcoded and whether they are turned into MPEG-2.
	/// The service's copy (cached) is read once; the configuration UI's copy reads its element
	/// afresh, so edits to the element show through. A missing element gives the defaults.
	/// </summary>
	internal class TiVoToGoInfo
	{
		internal const string MakAttribute = "mak";
		internal const string PasswordAttribute = "password";
		internal const string TranscodeAttribute = "transcode";
		internal const string TurnToMP2Attribute = "turnToMP2";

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
			m_mak = m_element.GetAttribute(MakAttribute);
			m_password = m_element.GetAttribute(PasswordAttribute);
			m_transcode = m_element.GetAttribute(TranscodeAttribute) != bool.FalseString;
			m_turnToMP2 = m_element.GetAttribute(TurnToMP2Attribute) == bool.TrueString;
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
