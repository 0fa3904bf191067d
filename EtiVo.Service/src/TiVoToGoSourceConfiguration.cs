using System.Windows.Forms;
using EtiVo.Service.Management;
using EtiVo.Service.UI;

namespace EtiVo.Service
{
	/// <summary>
	/// This guy knows how to configure a TiVoToGoSource.
	/// </summary>
	class TiVoToGoSourceConfiguration : Addin.IConfigureUI
	{
		internal TiVoToGoSourceConfiguration()
		{
		}

		/// <summary>
		/// Casts settings to VideoSourceSettings, so any other settings type throws
		/// InvalidCastException here; the dialog result is passed back to the caller unchanged.
		/// </summary>
		DialogResult Addin.IConfigureUI.ConfigureUI(IWin32Window owner, object settings)
		{
			VideoSourceSettings s = (VideoSourceSettings)settings;
			using (Form f = new TiVoToGoStationConfigForm(s))
				return f.ShowDialog(owner);
		}
	}
}
