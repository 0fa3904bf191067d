/*
 * Serves the current show list from the source's hash table straight away. When the source asks
 * for a refresh and none is running, it marks the source active and queues UnsafeReadFileList on
 * the thread pool. Callers meanwhile get the previous list. The active flag is cleared in a
 * finally block, so a failed read does not block later refreshes.
 */
using System;
using System.Collections;
using System.Threading;

using EtiVo.Service.Addin;
using EtiVo.Lib;

namespace EtiVo.Service
{
	/// <summary>
	/// Base class for the built-in list fetchers that read their list in the background.
	/// </summary>
	internal abstract class InternalListFetcher : ListFetcher
	{
		internal InternalListFetcher () {}


		/// <summary>
		/// Returns a list of TivoShows based on the source. Starts a background refresh of the list when needed.
		/// </summary>
		/// <returns>  List of queue items to be fetched and more.</returns>
		protected internal override ICollection GetFileList () 
		{
			if ((InternalGetSource().ShouldFetchList) && (!InternalGetSource().IsThreadActive)) {
				SpawnFetchFileListJob ();
			}
			return GetList ();
		}

	
		protected abstract InternalVideoSource InternalGetSource();
		protected abstract void UnsafeReadFileList ();	


		private ICollection GetList () 
		{
			Hashtable currentShowList = InternalGetSource().CurrentShowHash;
			object [] array = new object [currentShowList.Count];
			// Copies the values into a new array, so the returned collection does not change when
			// the hash table is later updated.
			currentShowList.Values.CopyTo (array, 0);
			return array;
		}


		private void SpawnFetchFileListJob () 
		{
			// Marked before queuing so the next GetFileList call sees the job as running and does
			// not queue a second one.
			InternalGetSource().SetThreadActive (true);
			ThreadPool.QueueUserWorkItem (new WaitCallback (this.FetchFileListJob));
		}
		private void FetchFileListJob (object o)
		{
			try {
				UnsafeReadFileList ();
			} finally {
				InternalGetSource().SetThreadActive (false);
			}
		}
	}
}
