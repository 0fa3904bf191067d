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
            // Monitor.Exit from the finalizer thread does not own the lock and throws; this path
            // is harmless only when Dispose has already run.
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
