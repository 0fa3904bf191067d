// Stand-in for edtFTPnet's BytesTransferredHandler and BytesTransferredEventArgs
// (EnterpriseDT.Net.Ftp), which no registry serves: the progress event of FTPClient.Get.
using System;

namespace EnterpriseDT.Net.Ftp {
	/// <summary>Called while a file downloads; ftpClient is the FTPClient doing it.</summary>
	public delegate void BytesTransferredHandler(object ftpClient, BytesTransferredEventArgs bytesTransferred);

	/// <summary>Progress of the download in progress.</summary>
	public class BytesTransferredEventArgs : EventArgs {
		private long m_byteCount;

		internal BytesTransferredEventArgs(long byteCount) {
			m_byteCount = byteCount;
		}

		/// <summary>Bytes of the file received so far.</summary>
		public long ByteCount {
			get { return m_byteCount; }
		}
	}
}
