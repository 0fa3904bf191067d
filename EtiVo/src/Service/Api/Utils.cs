/*
 * Gathers the shared helpers of the API readers. They turn date text into a short display form
 * relative to now and read an element's text only into a field that is still empty. They also
 * percent-encode strings as UTF-8 bytes through a count-then-expand pass, and test a string for
 * null or empty.
 */
using System;
using System.Xml;
using System.Text;
using System.Globalization;

namespace EtiVo.Service.Api
{
    /// <summary>
    /// Description of Utils.
    /// </summary>
    class Utils
    {
        private Utils()
        {
        }

        const string FORMAT_THISWEEK = "{0}, {1}";
        const string FORMAT_NOT_THISWEEK = "{0}, {1}";

        /// <summary>
        /// Text that fails to parse is returned unchanged. A date in the current year, in the same
        /// month, under 7 days earlier and not later in the week than today is shown as the time
        /// alone if it falls on today's weekday. Otherwise it is shown as weekday plus time, for
        /// example a Tuesday seen on a Thursday gives "Tue, 14:05". Other dates in this year show
        /// the month name, the day and the time. Dates in other years use the current culture's
        /// general format.
        /// </summary>
        public static string CalcEasyDate(string dateString)
        {
            DateTime d;
            try
            {
                d = DateTime.Parse(dateString, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return dateString;
            }
            
            DateTime now = DateTime.Now;
            string date = dateString;

            if (now.Year == d.Year)
            {
                if (now.Month == d.Month && (now.Day - d.Day) < 7 && now.DayOfWeek >= d.DayOfWeek)
                {
                    if (now.DayOfWeek == d.DayOfWeek)
                    {
                        date = d.ToString("t", CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        date = String.Format(CultureInfo.InvariantCulture, FORMAT_THISWEEK,
                            d.ToString("ddd", CultureInfo.InvariantCulture),
                            d.ToString("t", CultureInfo.InvariantCulture));
                    }
                }
                else
                {
                    date = String.Format(CultureInfo.InvariantCulture, FORMAT_NOT_THISWEEK,
                        d.ToString("m", CultureInfo.InvariantCulture),
                        d.ToString("t", CultureInfo.InvariantCulture));
                }
            }
            else
            {
                date = d.ToString("G", CultureInfo.CurrentCulture);
            }

            return date;
        }

        /// <summary>
        /// Null and empty both count as unset. On a match, ReadString consumes the element's text
        /// and leaves the reader on its end tag; otherwise the reader is untouched and false lets
        /// the caller try the next name.
        /// </summary>
        public static bool ReadStringElement(XmlTextReader reader, string name, ref string targetValue)
        {
            if (targetValue != null && targetValue != String.Empty)
                return false;

            if (name != reader.Name)
                return false;

            targetValue = reader.ReadString();

            return true;
        }

        //
        // helper to byteescape a string
        //
        private static byte[] UrlEncodeBytesToBytesInternal(byte[] bytes, int offset, int count,
            bool alwaysCreateReturnValue)
        {
            int cSpaces = 0;
            int cUnsafe = 0;

            // count them first
            for (int i = 0; i < count; i++)
            {
                char ch = (char)bytes[offset + i];

                if (ch == ' ')
                    cSpaces++;
                else if (!IsSafe(ch))
                    cUnsafe++;
            }

            // nothing to expand?
            if (!alwaysCreateReturnValue && cSpaces == 0 && cUnsafe == 0)
                return bytes;

            // expand not 'safe' characters into %XX, spaces to +s
            byte[] expandedBytes = new byte[count + cUnsafe * 2];
            int pos = 0;

            for (int i = 0; i < count; i++)
            {
                byte b = bytes[offset + i];
                char ch = (char)b;

                if (IsSafe(ch))
                {
                    expandedBytes[pos++] = b;
                }
                else if (ch == ' ')
                {
                    expandedBytes[pos++] = (byte)'+';
                }
                else
                {
                    expandedBytes[pos++] = (byte)'%';
                    expandedBytes[pos++] = (byte)IntToHex((b >> 4) & 0xf);
                    expandedBytes[pos++] = (byte)IntToHex(b & 0x0f);
                }
            }

            return expandedBytes;
        }

        private static bool IsSafe( char ch )
        {
            if ( ( 'a' <= ch && ch <= 'z' ) || ( 'A' <= ch && ch <= 'Z' ) ||
                    ( '0' <= ch && ch <= '9' ) )
            {
                return true;
            }

            // Besides letters and digits only these characters are safe; every other byte, those of
            // non-ASCII characters too, is escaped, and a space becomes '+'.
            switch ( ch )
            {
                case '-':
                case '_':
                case '.':
                case '!':
                case '*':
                case '(':
                case ')':
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Maps 0 to 15 to a lowercase hex digit, for example 10 gives 'a', so escapes read like
        /// "%2f".
        /// </summary>
        private static char IntToHex( int n )
        {
            if ( n <= 9 )
                return ( char )( n + ( int )'0' );
            else
                return ( char )( n - 10 + ( int )'a' );
        }

        /// <summary>
        /// This is straight from WebUtility, which does not offer it as a static method.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string UrlEncode( string str )
        {
            if ( str == null )
                return null;

            // Encodes with UTF-8, so characters outside ASCII become escaped multi-byte sequences.
            return UrlEncode( str, Encoding.UTF8 );
        }

        private static string UrlEncode( string str, Encoding e )
        {
            if ( str == null )
                return null;

            // encode into bytes
            byte[] bytes = UrlEncodeToBytes( str, e );

            // get string back from bytes
            return Encoding.ASCII.GetString( bytes, 0, bytes.Length );
        }

        public static byte[] UrlEncodeToBytes( string str, Encoding e )
        {
            if ( str == null )
                return null;

            byte[] bytes = e.GetBytes( str );

            return UrlEncodeBytesToBytesInternal( bytes, 0, bytes.Length, false );
        }

        public static bool IsNullOrEmpty( string st )
        {
            return ( st == null || st.Length == 0 );
        }
    }
}
