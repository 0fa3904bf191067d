/*
 * Holds one video source's name, type, progress and status. The status is set as text and parsed
 * into the SourceStatus enum when the text names a member, and items compare equal by name alone.
 */
using System;
using EtiVo.Lib;

namespace EtiVo.Service.Api
{
    /// <summary>
    /// This Class holds information about a video source.
    /// </summary>
    public class VideoSourceItem
    {
        /// <summary>
        /// Every string starts empty and the status starts Unknown, so Equals and GetHashCode work
        /// on an item whose properties were never set.
        /// </summary>
        public VideoSourceItem()
        {
            m_name = String.Empty;
            m_type = String.Empty;
            m_progress = String.Empty;
            m_sourceStatusString = SourceStatus.Unknown.ToString();
            m_sourceStatus = SourceStatus.Unknown;
        }

        private string m_name;        
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        private string m_type;		
        public string Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        private string m_sourceStatusString;
        public string SourceStatusString
        {
            get { return m_sourceStatusString; }
            set
            {
                // Null or empty text is ignored, and both the text and the enum keep their earlier
                // values.
                if (!Utils.IsNullOrEmpty(value))
                {
                    m_sourceStatusString = value;
                    try
                    {
                        // Parsing is case-sensitive, so "unknown" fails where "Unknown" succeeds.
                        // On failure the new text is kept but SourceStatus keeps its previous
                        // value, so the two can disagree.
                        m_sourceStatus = (SourceStatus)Enum.Parse(
                            typeof(SourceStatus), m_sourceStatusString, false);
                    }
                    catch
                    {
                        // ignore, enum value doesn't exist or other parse error
                    }
                }
            }
        }

        private SourceStatus m_sourceStatus;
        public SourceStatus SourceStatus
        {
            get { return m_sourceStatus; }            
        }

        private string m_progress;
        public string Progress
        {
            get { return m_progress; }
            set { m_progress = value; }
        }

#region required for *real* Equality overload - OR OBJECT COMPARE WILL NOT WORK!
        /// <summary>
        /// Two items are equal when their names match, whatever their type, status or progress;
        /// GetHashCode hashes the same name so hashed collections agree with Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            VideoSourceItem vs = obj as VideoSourceItem;

            if (vs == null)
                return false;

            return (vs.m_name == m_name);
        }

        public override int GetHashCode()
        {
            return m_name.GetHashCode();
        }
#endregion
    }
}
