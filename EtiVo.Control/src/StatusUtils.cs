/*
 * Formats byte counts and uses the "MessageControl" registry options to decide whether a
 * new-version notice should appear; it also sends link-label clicks to the shell using the label's
 * Tag.
 */
using System;

using EtiVo.Lib;
using RegistryOptions = EtiVo.Lib.SharedUtils.RegistryOptions;
using System.Windows.Forms;

namespace EtiVo.Control
{
    public class StatusUtils
    {
        private StatusUtils()
        {
        }

        /// <summary>
        /// Switches to a larger unit only once the value exceeds 1999 of the smaller unit, and
        /// divides with integer truncation: 3,000,000 bytes is above 2,046,976, so it becomes
        /// 3000000/1048576 = 2, giving "2MB".
        /// </summary>
        internal static string GetSizeString(long size)
        {
            string szName = "";
            long szSize = size;

            if (szSize > (1999L * 1024 * 1024))
            {
                szName = "GB";
                szSize /= 1024 * 1024 * 1024;
            }
            else if (szSize > (1999L * 1024))
            {
                szName = "MB";
                szSize /= 1024 * 1024;
            }
            else if (szSize > 1999L)
            {
                szName = "KB";
                szSize /= 1024;
            }

            string ret = szSize.ToString() + szName;
            return ret;
        }


        internal static bool ShouldShowThisVersion(string newVersion)
        {
            bool showBecauseNewVersion = true;

            string dontInformThisVersion = null;
            // With no stored value, or one that Version cannot parse, the result stays true; equal
            // versions return false.
            if (RegistryOptions.TryGetOption("MessageControl",
                "DontInfromThisVersion", ref dontInformThisVersion))
            {
                try
                {
                    Version newVer = new Version(newVersion);
                    Version oldVer = new Version(dontInformThisVersion);

                    showBecauseNewVersion = (newVer > oldVer);
                }
                catch
                {
                }
            }

            return showBecauseNewVersion;
        }

        internal static bool ShouldShowVersionBaloon()
        {
            int dontShowOnNewVersion = 0;
            RegistryOptions.TryGetOption("MessageControl",
                "DontInfomOnNewVersion", ref dontShowOnNewVersion);

            // Only a stored value of exactly 1 suppresses the balloon; a missing value or any
            // other value shows it.
            bool shouldShow = (dontShowOnNewVersion != 1);
            return shouldShow;
        }

        internal static void GenericLinkClick(object sender, EventArgs e)
        {
            LinkLabel linker = sender as LinkLabel;

            // Senders that are not LinkLabels are ignored; the Tag must hold the string passed to
            // ShellExecute.
            if (null != linker)
            {
                SharedUtils.ShellExecute((string)(linker.Tag));
            }
        }
    }

    interface IShowInfoAdapter
    {
        void FillItem(ListViewItem item, EtiVo.Service.Api.ShowQueueItem show);
    }

}
