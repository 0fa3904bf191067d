// Stand-in for edtFTPnet's FTPException (EnterpriseDT.Net.Ftp), which no registry serves: the one
// error type FTPClient throws, whatever failed underneath (connection, reply, transfer).
using System;

namespace EnterpriseDT.Net.Ftp {
	/// <summary>An FTP operation failed; InnerException holds the underlying error.</summary>
	public class FTPException : Exception {
		internal FTPException(string message) : base(message) {
		}

		internal FTPException(string message, Exception innerException) : base(message, innerException) {
		}
	}
}
