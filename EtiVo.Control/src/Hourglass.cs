/*
 * Sets a form's cursor to the wait cursor on construction, and Dispose restores the cursor it had
 * before, so a using block brackets slow work.
 */
using System;
using System.Windows.Forms;

namespace EtiVo.Control
{
    internal sealed class Hourglass : IDisposable
    {
        private Form m_frm;
        private Cursor m_last;

        internal Hourglass(Form frm)
        {
            m_frm = frm;
            m_last = frm.Cursor;
            frm.Cursor = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            m_frm.Cursor = m_last;
        }
    }
}
