/*
 * Supplies configuration UI by showing a new ConfigEncoder dialog modally over the owner window
 * and returning its dialog result.
 */
using EtiVo.Service.Addin;
using System.Windows.Forms;

namespace SampleAddin
{
    public class SampleConfig : IConfigureUI
    {
        #region IConfigureUI Members

        DialogResult IConfigureUI.ConfigureUI(IWin32Window owner, object settings)
        {
            ConfigEncoder ce = new ConfigEncoder();
            return ce.ShowDialog(owner);
        }

        #endregion
    }
}
