/*
 * Loads each tray icon once, in the static constructor, from the embedded resource next to
 * TrayIcons named after the enum value plus ".ico", for every integer from 0 below
 * TrayIcons.Count; GetIcon then indexes that array by the enum's integer value.
 */
using System.Drawing;
using System.Xml.Serialization;
using System.Security.Cryptography;

using static EtiVo.Lib.SharedUtils;

namespace EtiVo.Control
{
    // We just map the enumeration
    internal class IconCollection
    {
        static IconCollection()
        {
            m_icons = new Icon[(int)TrayIcons.Count];
            for(int i=0; i<m_icons.Length; ++i)
            {
                TrayIcons icon = (TrayIcons)i;
                m_icons[i] = new Icon(typeof(TrayIcons), icon.ToString() + ".ico");
            }
        }

        internal static Icon GetIcon(TrayIcons icon)
        {
            return m_icons[(int)icon];
        }

        private static Icon[] m_icons;

        private IconCollection()
        {
        }
    }
}
