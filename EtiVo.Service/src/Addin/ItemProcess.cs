/*
 * Defines the common base for pluggable work items: each holds a progress callback installed by
 * Init and a stop flag that Stop sets and subclasses read through Stopped. Fetcher adds the
 * contract for downloading and deleting a show's file. EtiVoFetcher implements it by streaming the
 * remote file named in the show's runtime settings into a local file, reporting progress per
 * buffer and retrying on web errors. It then records the local path back in the show's runtime
 * settings.
 */
using System;
using System.IO;
using System.Net;

using EtiVo.Lib;
using EtiVo.Service.Addin;

namespace EtiVo.Service.Addin
{
	/// <summary>
	///	Base class for all possible overrides for the EtiVo Server
	/// </summary>
	public abstract class ItemProcess : IDisposable
	{
		/// <summary>
		/// Null until Init runs, and EtiVoFetcher.Fetch calls it on every buffer read, so Init must
		/// precede any fetch.
		/// </summary>
		protected SetPercentCompleteFunc SetPercentComplete;
		private bool		m_stop = false;


		/// <summary>
		/// Default constructor
		/// </summary>
		protected ItemProcess () {}


		/// <summary>
		/// Initialization.
		/// </summary>
		internal void Init (SetPercentCompleteFunc func)
		{
			SetPercentComplete = func;
		}


		/// <summary>
		/// Disposable
		/// </summary>
		protected virtual void Dispose (bool disposing)
		{
		}
    
	
		/// <summary>
		/// Kills the item
		/// </summary>
		protected virtual void Stop () 
		{
			// Only sets the flag; an override that does not call base leaves Stopped reporting
			// false.
			m_stop = true;
		}


		/// <summary>
		/// Returns true if the item process has been stopped for whatever reason.
		/// </summary>
		protected bool Stopped {
			get {return m_stop;}
		}


		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}
	}	




	/// <summary>
	/// Base class for all custom fetchers.
	/// </summary>
	public abstract class Fetcher : ItemProcess 
	{
		protected Fetcher () { }


		protected internal abstract bool Fetch (QueueItem item);
		

		protected internal abstract void Delete (string remoteTYFileName);
	}
}

namespace EtiVo.Service
{
	/// <summary>
	/// Fetches the video file of a show from a remote EtiVo source.
	/// </summary>
	internal class EtiVoFetcher : Fetcher
	{
		private EtiVoSource m_source;
	
		internal EtiVoFetcher (EtiVoSource source)
		{
			m_source = source;
		}
	

		private EtiVoSource Source {
			get {return m_source;}
		}

		
		protected internal override bool Fetch (QueueItem item)
		{
			item.ExtraInfo = "Downloading from: " + Source.Name;			
			
			// get the URL that has the .TY file
			string urlTYFileName = item.ShowInfo.ReadRuntimeSetting ("RemoteTYFileName");
			// from the URL that contains the file, read in just the .TY file
			string locTYFileName = Path.GetFileName (urlTYFileName);
			// from the file all together (with path) create the folder first.
			string resultFile = item.MakeLocalFileName (Utils.CutFileNameLength(locTYFileName, Utils.MaxShowFileNameLength));
			// Three attempts in all: the count drops at the top of each pass, so after the third
			// WebException it is 0 and the exception is rethrown.
			int retries = 3;
			do {
				retries --;
				try {
					// We need to copy the file from the Source.
					WebRequest webrequest = Source.CreateWebRequest (urlTYFileName);
				
					using (WebResponse webresponse = webrequest.GetResponse()) {
						long remoteLength = webresponse.ContentLength;
						long sumRead = 0;
						
						using (Stream responseStream = webresponse.GetResponseStream()) {
							// FileMode.Create truncates any partial file left by an earlier failed
							// attempt, so each retry restarts the copy from the first byte.
							using (FileStream localFile = new FileStream(resultFile, FileMode.Create)) {
								byte [] buffer = new byte [32767];
								int i = 0;
								while ((i = responseStream.Read (buffer, 0, buffer.Length)) > 0) {
									localFile.Write (buffer, 0, i);
									sumRead += i;
									// ContentLength is -1 when the server sends no length, and
									// progress is then reported as -1; otherwise it is a fraction,
									// e.g. 16000 of 64000 bytes read gives 0.25.
									if (remoteLength <= 0) {
										SetPercentComplete (-1);
									} else {
										SetPercentComplete (((double) sumRead)/((double) remoteLength));
									}
								}
							}
						}
					}
					// Success ends the loop; only WebException is caught, so any other error, such
					// as a file write failure, propagates on the first attempt.
					retries = 0;
				} catch (WebException) {
					if (retries == 0) {
						throw;
					}
				}
			} while (retries > 0);
                    
			// Written only after a complete copy, so a later step that reads this setting gets a
			// finished file.
			item.ShowInfo.WriteRuntimeSetting ("OriginalVideoFile", resultFile);

			return true;
		}


		/// <summary>
		/// Does nothing, so the remote file stays at the source.
		/// </summary>
		protected internal override void Delete(string remoteTYFileName)
		{
		}
	}
}
