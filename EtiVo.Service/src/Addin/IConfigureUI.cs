using System.Windows.Forms;

namespace EtiVo.Service.Addin {
	/// <summary>
	/// Implemented by addins that provide a configuration user interface.
	/// </summary>
	public interface IConfigureUI {
		/// <summary>
		/// The settings are passed as an untyped object, so each implementation must cast them to
		/// its own type.
		/// </summary>
		DialogResult ConfigureUI(IWin32Window owner, object settings);
	}
}
