/*
 * Collects optional show-query settings and turns the ones that were set into URL argument pairs.
 * Each property setter records a bit in a flags field, and GetArgs emits a pair only for flagged
 * settings, so a caller decides what is sent by which properties it assigns. Asc has no flag of
 * its own and only takes effect as the direction paired with SortBy.
 */
using System;
using System.Globalization;
using System.Text;
using EtiVo.Lib;

namespace EtiVo.Service.Api
{
    /// <summary> Query Shows Params breaks down the query main into it's component parts</summary>
    public class QueryShowsParams : IArgsProvider
    {
        #region Private member variables
        /// <summary>
        /// Bit set recording which settings were assigned; it starts empty, so a new instance
        /// produces an empty argument string.
        /// </summary>
        private QueryShowsParamFlags m_flags;
        private string m_title;
        private string m_episode;
        private int m_daysBack;
        private string m_sortBy;
        /// <summary>
        /// Defaults to false, giving descending order whenever SortBy is set without Asc being
        /// touched.
        /// </summary>
        private bool m_asc;
        private int m_fromIndex;
        private int m_count;
        private ShowType m_showType;
        #endregion
        #region Constructors
        public QueryShowsParams()
        {
        }
        #endregion
        #region Methods
        public string Title
        {
            get
            {
                return m_title;
            }
            set
            {
                m_title = value;
                // Assigning marks the setting even for null or an empty string, so it is still
                // sent.
                AddFlag(QueryShowsParamFlags.Title);
            }
        }
        public string Episode
        {
            get
            {
                return m_episode;
            }
            set
            {
                m_episode = value;
                AddFlag(QueryShowsParamFlags.Episode);
            }
        }
        public int DaysBack
        {
            get
            {
                return m_daysBack;
            }
            set
            {
                m_daysBack = value;
                AddFlag(QueryShowsParamFlags.DaysBack);
            }
        }
        public string SortBy
        {
            get
            {
                return m_sortBy;
            }
            set
            {
                m_sortBy = value;
                AddFlag(QueryShowsParamFlags.SortBy);
            }
        }
        public int FromIndex
        {
            get
            {
                return m_fromIndex;
            }
            set
            {
                m_fromIndex = value;
                AddFlag(QueryShowsParamFlags.FromIndex);
            }
        }
        public int Count
        {
            get
            {
                return m_count;
            }
            set
            {
                m_count = value;
                AddFlag(QueryShowsParamFlags.Count);
            }
        }
        public ShowType ShowType
        {
            get
            {
                return m_showType;
            }
            set
            {
                m_showType = value;
                AddFlag(QueryShowsParamFlags.ShowType);
            }
        }
        public bool Asc
        {
            get
            {
                return m_asc;
            }
            set
            {
                m_asc = value;
            }
        }
        public void AddFlag(QueryShowsParamFlags flags)
        {
            // Flags combine with OR, so setting a property twice leaves the same single bit.
            m_flags |= flags;
        }
        public void RemoveFlag(QueryShowsParamFlags flags)
        {
            // Clears only the given bits: with Title and Count set, removing Title leaves Count,
            // and the stored title stays but is left out of GetArgs.
            m_flags = (QueryShowsParamFlags)((int)m_flags & ~(int)flags);
        }
        public QueryShowsParamFlags Flags
        {
            get
            {
                return m_flags;
            }
        }
        /// <summary> Gets the url args, pass into the arg query string after all of the required args</summary>
        public string GetArgs()
        {
            StringBuilder sb = new StringBuilder();

            // the string mashing for the paramter list

            // give the caller control over what url params they want (minimum bandwidth queries, etc)
            if ((Flags & QueryShowsParamFlags.SortBy) == QueryShowsParamFlags.SortBy)
            {
                // Sort pairs always come first. Example: SortBy "TITLE" with Asc left false yields
                // the SORTBY pair with TITLE followed by the SORTDIR pair with DESC.
                sb.Append(EtiVoServer.UrlPair(Commands.SortByArg, m_sortBy));
                string sortDir = (m_asc) ? Commands.SortDirAscVal : Commands.SortDirDescVal;
                sb.Append(EtiVoServer.UrlPair(Commands.SortDirArg, sortDir));
            }

            AddIfFlagged(QueryShowsParamFlags.Title, sb, Commands.TitleArg, m_title);
            AddIfFlagged(QueryShowsParamFlags.Episode, sb, Commands.EpisodeArg, m_episode);
            // The enum member's name, not its number, is sent as the show type.
            AddIfFlagged(QueryShowsParamFlags.ShowType, sb, Commands.ShowTypeArg, m_showType.ToString());
            AddIfFlagged(QueryShowsParamFlags.DaysBack, sb, Commands.RecentDaysArg, m_daysBack.ToString(CultureInfo.InvariantCulture));
            AddIfFlagged(QueryShowsParamFlags.FromIndex, sb, Commands.FromIndexArg, m_fromIndex.ToString(CultureInfo.InvariantCulture));
            AddIfFlagged(QueryShowsParamFlags.Count, sb, Commands.CountIndexArg, m_count.ToString());

            return sb.ToString();
        }
        private void AddIfFlagged(QueryShowsParamFlags flag, StringBuilder sb, string key, string value)
        {
            // Every bit of flag must be set; with a combined flag, one missing bit skips the pair.
            if ((m_flags & flag) != flag) return;

            sb.Append(EtiVoServer.UrlPair(key, value));
        }
        #endregion
    }
}
