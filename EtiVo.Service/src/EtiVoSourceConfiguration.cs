/*
 * Shows a modal settings form for a video source when the host calls ConfigureUI through the
 * interface.
 */
using System.Windows.Forms;
using EtiVo.Service.Addin;
using EtiVo.Service.Management;
using EtiVo.Service.UI;

namespace EtiVo.Service
{
    class EtiVoSourceConfiguration:IConfigureUI
    {
        internal EtiVoSourceConfiguration()
        {
        }

        /// <summary>
        /// Reachable only through an IConfigureUI reference; the form is disposed once the dialog
        /// closes.
        /// </summary>
        DialogResult IConfigureUI.ConfigureUI(IWin32Window owner, object settings)
        {
            // The settings must be VideoSourceSettings, or the cast throws.
            using (EtiVoConfigForm ctf = new EtiVoConfigForm((VideoSourceSettings)settings))
                return  ctf.ShowDialog(owner);

        }

    }
}
