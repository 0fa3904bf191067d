/*
 * Shows the MfsFtp configuration form as a modal dialog over the given owner, with the settings
 * object cast to VideoSourceSettings, and returns the dialog result after disposing the form.
 */
using EtiVo.Service.Addin;
using System.Windows.Forms;
using EtiVo.Service.Management;
using EtiVo.Service.UI;

namespace EtiVo.Service
{
	internal class OldMfsFtpSourceConfiguration : IConfigureUI
	{
		internal OldMfsFtpSourceConfiguration()
		{
		}

		#region IConfigureUI Members

		System.Windows.Forms.DialogResult IConfigureUI.ConfigureUI(System.Windows.Forms.IWin32Window owner, object settings)
		{
			using (Form dlg = new MfsFtpConfigForm((VideoSourceSettings)settings, false))
				return dlg.ShowDialog(owner);
		}

		#endregion
	}
}
