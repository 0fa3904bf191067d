using System;

namespace EtiVo.Service {
	/// <summary>
	/// Provides a way to Lock objects without requiring you to call Dispose explicitly.
	/// </summary>
	internal class AutoLock : IDisposable {

		private object m_lock;

		/// <summary>
		/// The monitor is entered in the constructor. Each instance must be disposed exactly once
		/// on the thread that created it, because Monitor.Exit requires the owning thread.
		/// </summary>
		internal AutoLock(object lockObject) {
		  m_lock = lockObject;
		  System.Threading.Monitor.Enter(m_lock);
		}

		/// <summary>
		/// The finalizer runs on the finalizer thread, which does not own the monitor, so it cannot
		/// release a lock that was never disposed: it exits only a monitor that thread holds.
		/// </summary>
		~AutoLock() {
		  if (System.Threading.Monitor.IsEntered(m_lock))
			System.Threading.Monitor.Exit(m_lock);
		}

		#region IDisposable Members

		public void Dispose() {
		  System.Threading.Monitor.Exit(m_lock);
		  GC.SuppressFinalize(this);
		}

		#endregion
	}

}
