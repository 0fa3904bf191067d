/*
 * Parses a service status reply into uptime, encoding counters, version details, readiness,
 * start-up progress and a list of storage locations. Read walks the XML from the Result base
 * reader in one pass, matching each element name against a chain of checks and storing what it
 * finds; the properties then return those stored values. The reader must be on the root element
 * when Read starts, because that element's name marks where reading stops. Any element that never
 * appears leaves its field at the default set below.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Xml;
using LocationInfo = EtiVo.Service.Api.WebService.LocationInfo;
namespace EtiVo.Service.Api
{
    /// <summary>
    /// Description of StatusResult.
    /// </summary>
    public class StatusResult : Result
    {
        private TimeSpan m_upTime = TimeSpan.Zero;
        private int m_successfulEncodings = 0;
        private int m_failedEncodings = 0;
        private int m_totalFetchedData = 0;
        private int m_totalEncodedShows = 0;
        private string m_newVersionLink = string.Empty;
        private string m_newVersionDesc = string.Empty;
        private string m_newVersion = string.Empty;
        private string m_newVersionHtml = string.Empty;
        /// <summary>
        /// Defaults to true, so a reply without an EtiVoReady element reports ready.
        /// </summary>
        private bool m_ready = true;
        private double m_initComplete = -1.0;
        private string m_initFailReason = string.Empty;
        /// <summary>
        /// Stays null until a Version element is read, so ServerVersion can return null.
        /// </summary>
        private Version m_version;
        /// <summary>
        /// Holds LocationInfo entries in the order their Location elements appear.
        /// </summary>
        private ArrayList m_locationList = new ArrayList();

        /// <summary>
        /// Reads child elements until the end tag that matches the root element. A malformed number
        /// in most fields throws, while a bad Version becomes 0.0.0.0.
        /// </summary>
        public override void Read()
        {
            // Taken before the reader moves on. An end tag inside the reply with the same name
            // would also stop the loop.
            string rootName = Reader.Name;

            while (Reader.Read())
            {
                // Reset to null for every node, so a value read from one element cannot carry over
                // to the next.
                string valStr = null;
                switch (Reader.NodeType)
                {
                    case XmlNodeType.Element:
                        {
                            if (Utils.ReadStringElement(Reader, "UpTime", ref valStr))
                            {
                                // No culture is passed, so the current culture applies. For
                                // example, "1.02:03:04" reads as 1 day, 2 hours, 3 minutes and 4
                                // seconds, and malformed text throws.
                                m_upTime = TimeSpan.Parse(valStr);
                            }
                            else if (Utils.ReadStringElement(Reader, "SuccessfulEncodings", ref valStr))
                            {
                                m_successfulEncodings = Int32.Parse(valStr, CultureInfo.InvariantCulture);
                            }
                            else if (Utils.ReadStringElement(Reader, "FailedEncodings", ref valStr))
                            {
                                m_failedEncodings = Int32.Parse(valStr, CultureInfo.InvariantCulture);
                            }
                            else if (Utils.ReadStringElement(Reader, "TotalFetchedMegabytes", ref valStr))
                            {
                                m_totalFetchedData = Int32.Parse(valStr, CultureInfo.InvariantCulture);
                            }
                            else if (Utils.ReadStringElement(Reader, "TotalEncodedShows", ref valStr))
                            {
                                m_totalEncodedShows = Int32.Parse(valStr, CultureInfo.InvariantCulture);
                            }
                            else if (Utils.ReadStringElement(Reader, "Version", ref valStr))
                            {
                                // The fallback is set before the try, so once a Version element is
                                // seen ServerVersion is never null.
                                Version version = new Version("0.0.0.0");
                                try
                                {
                                    version = new Version(valStr);
                                }
                                catch { }
                                m_version = version;
                            }
                            else if (Reader.Name == "NewVersion")
                            {
                                // GetAttribute returns null for an absent attribute, so either
                                // field can end up null.
                                m_newVersion = Reader.GetAttribute("Version");
                                m_newVersionLink = Reader.GetAttribute("Link");
                            }
                            else if (Reader.Name == "Description")
                            {
                                // Description and Html are matched by name alone. The last
                                // occurrence overwrites earlier ones, unlike the fields read
                                // through ReadStringElement.
                                m_newVersionDesc = Reader.ReadString();
                            }
                            else if (Reader.Name == "Html")
                            {
                                m_newVersionHtml = Reader.ReadString();
                            }
                            else if (Utils.ReadStringElement(Reader, "EtiVoReady", ref valStr))
                            {
                                // The check is an exact, case-sensitive match against "True". Any
                                // other text counts as not ready.
                                m_ready = valStr == Boolean.TrueString;
                            }
                            else if (Utils.ReadStringElement(Reader, "InitComplete", ref valStr))
                            {
                                // The invariant culture makes "0.5" parse the same on every
                                // machine.
                                m_initComplete = Double.Parse(valStr, CultureInfo.InvariantCulture);
                            }
                            else if (Utils.ReadStringElement(Reader, "FailReason", ref m_initFailReason))
                            {
                                //nothing to do
                            }
                            else if (Reader.Name == "Location")
                            {
                                LocationInfo info = new LocationInfo();
                                string free = Reader.GetAttribute("FreeSpace");
                                // A missing FreeSpace attribute leaves Free at its default, and a
                                // malformed one sets it to 0.
                                if (free != null)
                                {
                                    try
                                    {
                                        // NumberStyles.Integer allows a sign and surrounding
                                        // spaces but no group separators, so "1,024" fails and
                                        // Free becomes 0. A value too large for Int64 throws
                                        // OverflowException, which this catch does not handle.
                                        info.Free = Int64.Parse(free, NumberStyles.Integer, CultureInfo.InvariantCulture);
                                    }
                                    catch (FormatException)
                                    {
                                        info.Free = 0;
                                    }
                                }
                                // ReadString returns the element's text, which is the directory
                                // name.
                                info.LocationDir = Reader.ReadString();
                                // Every Location element adds one entry, so duplicates are kept.
                                m_locationList.Add(info);
                            }
                            break;
                        }
                    case XmlNodeType.EndElement:
                        {
                            // Returning here ends parsing at the root end tag. If the input ends
                            // first, Read returns false and the loop exits with whatever was read.
                            if (rootName == Reader.Name)
                                return;
                            break;
                        }
                }
            }
        }

        public TimeSpan UpTime
        {
            get { return m_upTime; }
        }

        public int SuccessfulEncodings
        {
            get { return m_successfulEncodings; }
        }

        public int FailedEncodings
        {
            get { return m_failedEncodings; }
        }

        public int TotalFetchedData
        {
            get { return m_totalFetchedData; }
        }

        public int TotalEncodedShows
        {
            get { return m_totalEncodedShows; }
        }

        public bool HasNewVersion
        {
            // Null from a NewVersion element without a Version attribute also counts as a new
            // version here.
            get { return m_newVersion != string.Empty; }
        }

        public string NewVersion
        {
            get { return m_newVersion; }
        }

        public string NewVersionDescription
        {
            get { return m_newVersionDesc; }
        }

        public string NewVersionHtml
        {
            get { return m_newVersionHtml; }
        }

        public string NewVersionLink
        {
            get { return m_newVersionLink; }
        }

        public bool IsReady
        {
            get { return m_ready; }
        }

        /// <summary>
        /// Stays at -1 until an InitComplete element is read.
        /// </summary>
        public double InitComplete
        {
            get { return m_initComplete; }
        }

        public string InitFailReason
        {
            get { return m_initFailReason; }
        }

        /// <summary>
        /// The stored list itself is returned, so changes made by a caller show up in later reads.
        /// </summary>
        public ArrayList LocationList
        {
            get { return m_locationList; }
        }

        public Version ServerVersion
        {
            get { return m_version; }
        }

    }
}
