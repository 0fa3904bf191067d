using System.Windows.Forms;

using EtiVo.Service.Addin;
using EtiVo.Service.UI;

namespace EtiVo.Service {
	/// <summary>
	/// Provides a configuration user interface class for the WM9Encoder addin.
	/// </summary>
	internal class WMV9EncoderConfiguration : IConfigureUI {

		/// <summary>
		/// Initializes a new instance of the WMV9EncoderConfiguration class.
		/// </summary>
		internal WMV9EncoderConfiguration() {}

		#region IConfigureUI Members

		/// <summary>
		/// The settings argument is not passed to the dialog; the result is whatever the dialog
		/// returns.
		/// </summary>
		DialogResult IConfigureUI.ConfigureUI(IWin32Window owner, object settings) {
			WMV9EncoderSettings dialog = new WMV9EncoderSettings();
			return dialog.ShowDialog(owner);
		}

		#endregion
	}
}
