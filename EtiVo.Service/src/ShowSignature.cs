using System;
using System.IO;
using System.Xml;
using System.Globalization;

namespace EtiVo.Service
{
	/// <summary>
	/// The pattern that names a show: its signature identifies the show in the queues and the ban
	/// list, and the safe form names its directory ("&lt;signature&gt;.show") and files.
	/// A pattern is text with fields in braces, e.g. "{Title}{AirDate}{Episode}{Channel}". Each
	/// field is replaced by the show's value, kept in its braces, so the default pattern gives
	/// "{The Simpsons}{11-09-2004}{Bart does something funny}{KQPC}". Field names are matched
	/// ignoring case; text outside braces and unknown fields are kept as they are.
	/// Read from &lt;showSignatures&gt;&lt;showSignature title="..." signature="..."/&gt;; the
	/// first entry whose title equals the show title, or is "*", is used for a show.
	/// </summary>
	internal class ShowSignature
	{
		/// <summary>The attribute names of a "showSignature" element (also written by SignatureSettings).</summary>
		internal const string TitleAttribute = "title";
		internal const string SignatureAttribute = "signature";

		/// <summary>The pattern used for a show that no configured entry fits.</summary>
		internal const string DefaultSignatureString = "{Title}{AirDate}{Episode}{Channel}";

		/// <summary>
		/// Tells apart every recording, reruns included: the key of a "specific" ban.
		/// </summary>
		private const string FullSignatureString = "{Title}{AirDate}{Episode}{Channel}{RecordDate}";

		private const string AirDateFormat = "MM-dd-yyyy";

		private static readonly ShowSignature s_defaultSignature = new ShowSignature(DefaultSignatureString);
		private static readonly ShowSignature s_fullSignature = new ShowSignature(FullSignatureString);

		private string m_title = "*";
		private string m_signature;

		internal ShowSignature()
			: this(DefaultSignatureString)
		{
		}

		internal ShowSignature(string signature)
		{
			m_signature = signature;
		}

		internal static ShowSignature DefaultSignature
		{
			get { return s_defaultSignature; }
		}

		internal static ShowSignature FullSignature
		{
			get { return s_fullSignature; }
		}

		/// <summary>
		/// The show title this signature is for; "*" stands for every show.
		/// </summary>
		internal string Title
		{
			get { return m_title; }
			set { m_title = value; }
		}

		/// <summary>
		/// The pattern. An empty pattern names shows like the default one.
		/// </summary>
		internal string Signature
		{
			get { return m_signature; }
			set { m_signature = value; }
		}

		internal void ReadFromNode(XmlElement el)
		{
			m_title = el.GetAttribute(TitleAttribute);
			m_signature = el.GetAttribute(SignatureAttribute);
		}

		/// <summary>
		/// The signature of a queued show. With safe set, characters that cannot be in a file or
		/// directory name are replaced.
		/// </summary>
		internal string GetSignatureForItem(QueueItem item, bool safe)
		{
			ShowInfo si = item.ShowInfo;
			return GetSignatureForItem(si.Title, DateString(si.AirDate), si.GeneratedEpisode,
				si.ChannelCallSign, RecordDateString(si.StartDate), safe);
		}

		/// <summary>
		/// The signature made of the given field texts, e.g. ("The Simpsons", "11-09-2004",
		/// "Bart does something funny", "KQPC", "06_00 AM Fri Oct 22, 2004", false).
		/// </summary>
		internal string GetSignatureForItem(string title, string airDate, string episode, string channel, string recordDate, bool safe)
		{
			string pattern = m_signature;
			if (Utils.IsNullOrEmpty(pattern))
				pattern = DefaultSignatureString;

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			int pos = 0;
			while (pos < pattern.Length)
			{
				int open = pattern.IndexOf('{', pos);
				int close = open == -1 ? -1 : pattern.IndexOf('}', open);
				if (close == -1)
				{
					sb.Append(pattern, pos, pattern.Length - pos);
					break;
				}

				sb.Append(pattern, pos, open - pos);
				string field = pattern.Substring(open + 1, close - open - 1);
				string value = FieldValue(field, title, airDate, episode, channel, recordDate);
				if (value == null)
					sb.Append(pattern, open, close - open + 1);
				else
					sb.Append('{').Append(value).Append('}');
				pos = close + 1;
			}

			string result = sb.ToString();
			if (safe)
				result = MakeSafe(result);
			return result;
		}

		/// <summary>
		/// The text of one field, or null for a name that is no field.
		/// </summary>
		private static string FieldValue(string field, string title, string airDate, string episode, string channel, string recordDate)
		{
			string value;
			switch (field.Trim().ToUpper(CultureInfo.InvariantCulture))
			{
				case "TITLE":
					value = title;
					break;
				case "AIRDATE":
					value = airDate;
					break;
				case "EPISODE":
					value = episode;
					break;
				case "CHANNEL":
					value = channel;
					break;
				case "RECORDDATE":
					value = recordDate;
					break;
				default:
					return null;
			}
			return value == null ? string.Empty : value;
		}

		/// <summary>
		/// MinValue (no date known) gives an empty text.
		/// </summary>
		private static string DateString(DateTime date)
		{
			if (date == DateTime.MinValue)
				return string.Empty;
			return date.ToString(AirDateFormat, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The record time as in TiVo file names ("hh.mm tt ddd MMM dd, yyyy"), with '_' for the
		/// dot, since a dot would be taken for an extension where the name is cut or made
		/// unique, e.g. "06_00 AM Fri Oct 22, 2004".
		/// </summary>
		private static string RecordDateString(DateTime date)
		{
			if (date == DateTime.MinValue)
				return string.Empty;
			return Utils.MfsFtpDateString(date).Replace('.', '_');
		}

		/// <summary>
		/// Replaces with '_' every character Windows or this system does not allow in a file name
		/// (\ / : * ? " &lt; &gt; | and control characters), as shows are kept on shares and FAT
		/// disks as well.
		/// </summary>
		private static string MakeSafe(string name)
		{
			char[] invalid = Path.GetInvalidFileNameChars();
			char[] chars = name.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				char c = chars[i];
				if (c < ' ' || "\\/:*?\"<>|".IndexOf(c) != -1 || Array.IndexOf(invalid, c) != -1)
					chars[i] = '_';
			}
			return new string(chars);
		}
	}
}
