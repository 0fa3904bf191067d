using System;

namespace EtiVo.Service
{
    /// <summary>
    /// Holds a Monitor lock on the given object from construction until Dispose. It is meant for a
    /// using block, and it must be disposed on the thread that created it.
    /// </summary>
    internal sealed class MfsFtpAutoLock : IDisposable
    {
        private object m_o;

        internal MfsFtpAutoLock(object o)
        {
            m_o = o;
            System.Threading.Monitor.Enter(m_o);
        }

        ~MfsFtpAutoLock()
        {
            // The finalizer thread does not own the lock, and Monitor.Exit would throw there, so
            // only a monitor that thread holds is released.
            if (m_o != null && System.Threading.Monitor.IsEntered(m_o))
                Dispose();
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (m_o != null)
            {
                System.Threading.Monitor.Exit(m_o);
                m_o = null;
            }
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
