/*
 * Simulates fetching a show from a NullSource. It registers itself as the item's abort handler,
 * may fail at random, waits in steps while reporting progress and checking for an abort, then
 * places the local file: a copy of the source's FileToCopy, or an empty file. The finally block
 * always clears the abort handler, whether the fetch ends normally, fails or is aborted.
 */
using System;
using static EtiVo.Service.Utils;
using EtiVo.Service.Addin;
using System.IO;
using System.Threading;

namespace EtiVo.Service
{
	/// <summary>
	/// Summary description for NullFetcher.
	/// </summary>
	public class NullFetcher : Fetcher, IAbortable
	{
		#region Members
		private NullSource m_source;
		/// <summary>
		/// Set by Abort and checked after each sleep. Nothing resets it, so it stays set for the
		/// life of the instance.
		/// </summary>
		private bool m_abort;
		#endregion

		#region Construction
		internal NullFetcher(NullSource source)
		{
			m_source = source;
		}
		#endregion

		#region Implementation
		protected internal override bool Fetch(QueueItem item)
		{
			try
			{
				item.SetAbortable(this);
				if (m_source.ShouldFail())
				{
					throw new InvalidOperationException("Simulated Fetching Failure occurred.");
				}
				item.ExtraInfo = m_source.Name;
				int parts = (m_source.WaitSeconds * 1000) / Config.SimulateSleep;
				item.ShowInfo.ReadRuntimeSetting("RemoteTYFileName");
				// The local file takes FileToCopy's extension when one is configured, otherwise
				// ".ty".
				string extension = ".ty";
				if (!Utils.IsNullOrEmpty(m_source.FileToCopy))
				{
					extension = Path.GetExtension(m_source.FileToCopy);
				}

				string localFile = item.MakeLocalFileName(item.SafeSignature + extension);
				// The local path is recorded before waiting, so it is already set even when the
				// fetch is aborted.
				item.ShowInfo.WriteRuntimeSetting("OriginalVideoFile", localFile);

				for (int i=0; i < parts; ++i)
				{
					Thread.Sleep(Config.SimulateSleep);
					SetPercentComplete(i / (double)parts);
					if (m_abort)
					{
						throw new OperationAbortedException();
					}
				}

				if (!Utils.IsNullOrEmpty(m_source.FileToCopy))
				{
					// File.Copy is called without overwrite, so an existing local file makes it
					// throw.
					File.Copy(m_source.FileToCopy, localFile);
				}
				else
				{
					using (StreamWriter wfile = File.CreateText(localFile))
					{
					}
				}
				return true;
			}
			finally
			{
				item.SetAbortable(null);
			}

		}

		/// <summary>
		/// Nothing remote exists to delete.
		/// </summary>
		protected internal override void Delete(string remoteTYFileName)
		{
		}

		#endregion
		#region IAbortable Members
		public bool Abort()
		{
			m_abort = true;
			return true;
		}

		#endregion

	}
}
