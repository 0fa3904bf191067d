using System.Windows.Forms;

namespace EtiVo.Service.Addin {
	/// <summary>
	/// Implemented by addins that can test a source encoder.
	/// </summary>
	public interface ISourceEncoderTest {
		/// <summary>
		/// The out parameter passes back a file name; CleanUp is a separate call.
		/// </summary>
		bool Test(IWin32Window parent, out string fileName);
		void CleanUp();
	}
}
