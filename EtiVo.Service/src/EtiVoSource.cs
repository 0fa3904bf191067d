/*
 * Describes a video source that talks to another EtiVo server. InitializeFromConfiguration reads
 * the fetch limit, host, port, password, web credentials and timetable from an XML element, and
 * the getters expose them to the EtiVoFetcher and EtiVoListFetcher it creates with itself as
 * argument. Fetching and enqueueing on pending are allowed only while the current time fits the
 * timetable, after which the base class decides. Transcoding is skipped and source videos are
 * kept.
 */
using System;
using System.Net;
using System.Xml;
using EtiVo.Service.Addin;
using EtiVo.Interop;
using System.IO;
using System.Web;

namespace EtiVo.Service
{
    [VideoSourceInfo(ConfigurationClass = typeof(EtiVoSourceConfiguration), ShortName = "EtiVo Over EtiVo source")]
    internal class EtiVoSource : InternalVideoSource
    {
        #region private fields

        //our timetable
        private TimeTable m_timeTable;

        //local etivo configuration
        private string m_etiVoHost = string.Empty;
        /// <summary>
        /// Kept when the etivo element is missing or its port does not parse as a 16-bit number, so
        /// values above 32767 leave this default.
        /// </summary>
        private Int16 m_etiVoPort = 6969;
        private string m_etiVoPassword = string.Empty;

        //web config
        private string m_webUsername = string.Empty;
        private string m_webPassword = string.Empty;

        // max count for fetcher
        private int m_maxCount = int.MaxValue;

        #endregion

        internal Logger Logger = new Logger(LogMod.EtiVoFetcher);
        internal const string EtiVoElement = "etivo";
        internal const string WebElement = "web";

        internal const string HostAttribute = "host";
        internal const string PortAttribute = "port";
        internal const string PasswordAttribute = "password";

        internal const string UserNameAttribute = "username";

        internal const string MaxCountAttribute = "maxCount";

        #region Public properties

        /// <summary>
        /// Stays int.MaxValue unless the maxCount attribute is present and non-empty.
        /// </summary>
        internal int MaxCount
        {
            get { return m_maxCount; }
        }

        internal override string TypeName
        {
            get { return "EtiVo to EtiVo Source"; }
        }

        internal string EtiVoHost
        {
            get { return m_etiVoHost; }
        }

        internal Int16 EtiVoPort
        {
            get { return m_etiVoPort; }
        }

        internal string EtiVoPassword
        {
            get { return m_etiVoPassword; }
        }

        internal string WebUserName
        {
            get { return m_webUsername; }
        }

        internal string WebPassword
        {
            get { return m_webPassword; }
        }

        #endregion

        #region public methods

        internal override Addin.Fetcher CreateFetcher()
        {
            return new EtiVoFetcher(this);
        }

        #endregion

        internal EtiVoSource()
        {

        }

        /// <summary>
        /// Returning true makes FetchingQueue send items straight to the preview generator unless
        /// the show's SkipEncoding setting overrides it.
        /// </summary>
        internal override bool SkipTranscoding
        {
            get { return true; }
        }

        //since we never download our shows, we will always keep a source video on the server
        internal override bool KeepSourceVideo
        {

            get { return true; }
        }

        /// <summary>
        /// m_timeTable is set only in InitializeFromConfiguration, so configuration must be loaded
        /// before this is read; outside the timetable false is returned without asking the base.
        /// </summary>
        internal override bool CanFetch
        {
            get
            {
                if (!m_timeTable.TimeFits(DateTime.Now))
                    return false;

                return base.CanFetch;
            }
        }

        /// <summary>
        /// Uses the same timetable gate as CanFetch.
        /// </summary>
        internal override bool CanEnqueueOnPending
        {
            get
            {
                if (!m_timeTable.TimeFits(DateTime.Now))
                    return false;

                return base.CanEnqueueOnPending;
            }
        }

        internal  override ListFetcher CreateListFetcher()
        {
            return new EtiVoListFetcher(this);
        }

        internal WebRequest CreateWebRequest(string resource)
        {
            WebRequest wr = WebRequest.Create(resource);
            return wr;
        }

        protected override void InitializeFromConfiguration(XmlElement el)
        {
            base.InitializeFromConfiguration(el);
            string val = el.GetAttribute(MaxCountAttribute);
            if(!Utils.IsNullOrEmpty(val))
            {
                // int.Parse throws on a non-numeric value, so unlike the port a bad maxCount is
                // not ignored.
                m_maxCount = int.Parse(val);   
            }
            
            XmlElement configNode = (XmlElement)el.SelectSingleNode(EtiVoElement);
            if (configNode != null)
            {
                // GetAttribute yields an empty string for a missing attribute, so an absent host
                // or password becomes empty rather than null.
                m_etiVoHost = configNode.GetAttribute(HostAttribute);
                m_etiVoPassword = configNode.GetAttribute(PasswordAttribute);
                string portStr = configNode.GetAttribute(PortAttribute);
                // A failed parse is swallowed and the previous port stays, which is 6969 on first
                // load.
                try
                {
                    m_etiVoPort = Int16.Parse(portStr);
                }
                catch
                {
                }
            }

            configNode = (XmlElement)el.SelectSingleNode(WebElement);
            if (configNode != null)
            {
                m_webUsername = configNode.GetAttribute(UserNameAttribute);
                m_webPassword = configNode.GetAttribute(PasswordAttribute);
            }

            // parse the timetable
            configNode = Utils.Xml.ForceMoveToElement(el, "timeTable");

            // A fresh timetable replaces any earlier one each time configuration is loaded.
            m_timeTable = new TimeTable();
            m_timeTable.ReadFromNode(configNode);
        }

        internal override string GenerateDefaultName()
        {
            // With no host configured and the default port this gives ":6969".
            return m_etiVoHost + ":" + m_etiVoPort;
        }

        /// <summary>
        /// Left empty, so no per-item cleanup happens for this source.
        /// </summary>
        internal override void Cleanup(QueueItem item)
        {
        }
    }
}
