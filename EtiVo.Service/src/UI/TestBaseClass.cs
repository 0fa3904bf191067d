/*
 * Base for background tests driven by a TestForm. A subclass supplies Job, Steps and TestCount,
 * and reports progress through the protected helpers, which forward to the form. SetForm must be
 * called before RunTest or any helper, since each one uses the stored form.
 */
namespace EtiVo.Service.UI {

	using System;
	using System.Threading;
	using System.Windows.Forms;

	internal abstract class TestBaseClass : IDisposable {

		private TestForm	m_form;
		private bool		m_cancel;

		abstract internal int Steps { get; }
		abstract internal int TestCount { get; }

		abstract protected void Job();

		internal TestBaseClass() {}

		internal virtual bool PreRun() { return true; }

		internal virtual void PostRun() {}

		internal bool WaitUntilDone(int timeout) {
			return m_form.WaitUntilDone(timeout);
		}

		internal void SetForm(TestForm form) {
			m_form = form;
		}

		protected void NextStep() {
			m_form.NextStep();
		}

		protected void SetItem(int progress) {
			m_form.SetItem(progress);
		}

		protected void NextItem(string msg) {
			m_form.NextItem(msg);
		}

		protected void SetInnerText(string msg) {
			m_form.SetInnerText(msg);
		}

		internal virtual void Cancel() {
			m_cancel = true;
		}

		internal void RunTest() {
			ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PrivateJob));
		}

		internal virtual bool SafeCancel {
			get { return false; }
		}

		/// <summary>
		/// Runs on a thread-pool thread. Any exception from Job is swallowed, then the form is
		/// completed with Cancel if Cancel was called and with OK otherwise.
		/// </summary>
		private void PrivateJob(object o) 
		{
			try {
				Job();
			} catch {}
			try {
				DialogResult res = (m_cancel ? DialogResult.Cancel : DialogResult.OK);
				m_form.Complete(res);
			} catch {}
		}

		public virtual void Dispose() {
			m_form = null;
		}
	}
}
