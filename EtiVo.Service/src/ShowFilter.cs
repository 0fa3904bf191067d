/*
 * Decides whether a queued show matches a user filter, and stores that filter as XML. ShowFilter
 * keeps title, episode, channel and source-name patterns, and each setter keeps an upper-cased
 * copy of its pattern in step. It also holds two DateRange objects, one for the air date and one
 * for the finish date. Fits tests the item's upper-cased text fields against the patterns with
 * StringFits, then requires both dates to fall inside their ranges. Load and Save use the same
 * element and attribute names.
 */
using System;
using System.Globalization;
using System.Xml;
using EtiVo.Lib;

namespace EtiVo.Service
{
	internal class ShowFilter
	{
		private string m_title = String.Empty;
		private string m_episode = String.Empty;
		private string m_channel = String.Empty;
		private DateRange m_airRange = new DateRange();
		private DateRange m_completeRange = new DateRange();
		/// <summary>
		/// Not read by Fits; it is only set, loaded and saved.
		/// </summary>
		private bool m_filterIn = true;
		private string m_sourceName = String.Empty;
		/// <summary>
		/// These upper-cased copies are set only through the property setters, so Fits can match
		/// case-insensitively without converting the patterns again.
		/// </summary>
		private string m_titleUpper = String.Empty;
		private string m_episodeUpper = String.Empty;
		private string m_channelUpper = String.Empty;
		private string m_sourceNameUpper = String.Empty;
		internal ShowFilter()
		{
		}

		internal string Title
		{
			get
			{
				return m_title;
			}
			set
			{
				m_title = value;
				m_titleUpper = value.ToUpper();
			}
		}

		internal string Episode
		{
			get
			{
				return m_episode;
			}
			set
			{
				m_episode = value;
				m_episodeUpper = value.ToUpper();
			}
		}

		internal string Channel
		{
			get
			{
				return m_channel;
			}
			set
			{
				m_channel = value;
				m_channelUpper = value.ToUpper();
			}
		}

		internal string SourceName
		{
			get
			{
				return m_sourceName;
			}
			set
			{
				m_sourceName = value;
				m_sourceNameUpper = value.ToUpper();
			}
		}

		internal DateRange AirRange
		{
			get
			{
				return m_airRange;
			}
			set
			{
				m_airRange = value;
			}
		}

		internal DateRange CompleteRange
		{
			get
			{
				return m_completeRange;
			}
			set
			{
				m_completeRange = value;
			}
		}

		internal bool FilterIn
		{
			get
			{
				return m_filterIn;
			}
			set
			{
				m_filterIn = value;
			}
		}

		/// <summary>
		/// Matches an upper-cased pattern in which a leading or trailing '*', or both, is a
		/// wildcard; a '*' anywhere else is compared literally. An empty pattern or a lone '*'
		/// matches anything, and an exact match always passes. Otherwise the stars are stripped and
		/// the rest must end, start or appear inside the value, depending on which ends had a star.
		/// A pattern with no stars that isn't equal to the value fails.
		/// </summary>
		private bool StringFits(string filter,  string value)
		{
			
			if (filter == String.Empty)
			{
				return true;
			}
			
			if (filter == "*")
			{
				return true;
			}
			
			if (filter == value)
			{
				return true;
			}

			bool leftAnchor = filter.StartsWith("*");
			bool rightAnchor = filter.EndsWith("*");
			int startPos = 0;
			int endPos = 0;

			if (leftAnchor)
			{
				startPos = 1;
			}

			if (rightAnchor)
			{
				endPos = 1;
			}
			
			// For "*NEWS*" both flags are set, so the length is 6 - 1 - 1 = 4 and Substring(1, 4)
			// gives "NEWS", which then matches "EVENING NEWS TONIGHT" through the IndexOf test
			// below.
			endPos = filter.Length - startPos - endPos;
			filter = filter.Substring(startPos, endPos);
			
			if (leftAnchor && value.EndsWith(filter))
			{
				return true;
			}

			if (rightAnchor && value.StartsWith(filter))
			{
				return true;
			}

			// Only a pattern starred at both ends may match in the middle; "*NEWS" alone must be a
			// suffix.
			if (leftAnchor)
			{
				if (rightAnchor)
				{
					if (value.IndexOf(filter) > -1)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Every text test must pass, and empty patterns always do. Then the air date and the
		/// finish date must both lie inside their ranges; default ranges accept any date. Item
		/// values are upper-cased here so they compare against the stored upper-cased patterns.
		/// </summary>
		internal bool Fits(QueueItem item)
		{
			if (!StringFits(m_titleUpper, item.ShowInfo.Title.ToUpper()))
			{
				return false;
			}

			if (!StringFits(m_episodeUpper, item.ShowInfo.Episode.ToUpper()))
			{
				return false;
			}

			if (!StringFits(m_channelUpper, item.ShowInfo.ChannelCallSign.ToUpper()))
			{
				return false;
			}

			if (!StringFits(m_sourceNameUpper, item.SourceName.ToUpper()))
			{
				return false;
			}
			
			if (AirRange.Contains(item.ShowInfo.AirDate) &&
				CompleteRange.Contains(item.ShowInfo.FinishDate))
				{
					return true;
				}
			return false;
		}

		internal void Load(XmlElement elTop)
		{
			// Assigning through the properties rather than the fields keeps the upper-cased copies
			// in step; a missing element gives an empty pattern, which matches everything.
			Title = Utils.Xml.GetSelectedElementValue(elTop, "Title", String.Empty);
			Channel = Utils.Xml.GetSelectedElementValue(elTop, "Channel", String.Empty);
			Episode = Utils.Xml.GetSelectedElementValue(elTop, "Episode", String.Empty);
			// "True" in any case, or a missing element, sets this.
			m_filterIn = (string.Compare(Utils.Xml.GetSelectedElementValue(elTop, "FilterIn", Boolean.TrueString), Boolean.TrueString, true) == 0);
			SourceName = Utils.Xml.GetSelectedElementValue(elTop, "SourceName", String.Empty);

			// A missing AirDate or CompleteDate element leaves that range as it was, by default
			// MinValue to MaxValue.
			XmlElement el = (XmlElement)elTop.SelectSingleNode("AirDate");
			
			if (el != null)
			{
				m_airRange.Load(el);
			}

			el = (XmlElement)elTop.SelectSingleNode("CompleteDate");

			if (el != null)
			{
				m_completeRange.Load(el);
			}
		}

		internal void Save(XmlElement elTop)
		{
			// Writes the original-case text, not the upper-cased copies.
			Utils.Xml.CreateChildIfMissing(elTop, "Title", m_title);
			Utils.Xml.CreateChildIfMissing(elTop, "Episode", m_episode);
			Utils.Xml.CreateChildIfMissing(elTop, "Channel", m_channel);
		
			Utils.Xml.CreateChildIfMissing(elTop, "FilterIn", m_filterIn.ToString());
			Utils.Xml.CreateChildIfMissing(elTop, "SourceName", m_sourceName);

			// Both ranges always get their element and start/End attributes, even when they are
			// unbounded.
			XmlElement el = Utils.Xml.ForceMoveToElement(elTop, "AirDate");
			m_airRange.Save(el);

			el = Utils.Xml.ForceMoveToElement(elTop, "CompleteDate");
			m_completeRange.Save(el);

		}

	}

	/// <summary>
	/// Inclusive date interval; the default MinValue to MaxValue contains every date.
	/// </summary>
	internal class DateRange
	{
		private DateTime m_start = DateTime.MinValue;
		private DateTime m_end = DateTime.MaxValue;

		internal DateRange(DateTime start, DateTime end)
		{
			m_start = start;
			m_end = end;
		}

		internal DateRange()
		{
		}

		internal DateTime Start
		{
			get
			{
				return m_start;
			}
			set
			{
				m_start = value;
			}
		}

		internal DateTime End
		{
			get
			{
				return m_end;
			}
			set
			{
				m_end = value;
			}
		}

		internal bool Contains(DateTime date)
		{
			return date >= m_start && date <= m_end;
		}


		/// <summary>
		/// Leaves date unchanged when the attribute is absent or fails to parse with the invariant
		/// culture; a parse failure is logged as a warning instead of thrown.
		/// </summary>
		private static void ReadAttribute(XmlElement el, string attribute, ref DateTime date)
		{
			if (el.HasAttribute(attribute))
			{
				string value = el.GetAttribute(attribute);
				try
				{
					date = DateTime.Parse(value, CultureInfo.InvariantCulture);
				}
				catch (FormatException)
				{
					LoggerService.Log(LogType.Warning, LogMod.General,
						"A malformed date in attribute {0} has been discovered ({1}) when reading filter info.",
						attribute, value);
				}
			}
		}
		internal void Load(XmlElement el)
		{
			ReadAttribute(el, "start", ref m_start);
			// Attribute names are case-sensitive and match those written by Save: lower-case
			// start, capitalised End.
			ReadAttribute(el, "End", ref m_end);
		}

		/// <summary>
		/// True only when both ends differ from their defaults; a range with only a start set
		/// reports false, even though Contains still limits it.
		/// </summary>
		internal bool HasRange
		{
			get
			{
				return m_end != DateTime.MaxValue && m_start != DateTime.MinValue;
			}
		}
		internal void Save(XmlElement el)
		{
			// The round-trip form keeps the fractions of a second, so MaxValue reads back as itself.
			el.SetAttribute("start", m_start.ToString("o", CultureInfo.InvariantCulture));
			el.SetAttribute("End", m_end.ToString("o", CultureInfo.InvariantCulture));
		}
	}
}
