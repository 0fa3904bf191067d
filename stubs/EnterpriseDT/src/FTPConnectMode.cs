// Stand-in for edtFTPnet's FTPConnectMode (EnterpriseDT.Net.Ftp), which no registry serves: the two
// data connection modes the MfsFtp source chooses between.
namespace EnterpriseDT.Net.Ftp {
	/// <summary>How the data connection of a listing or a download is opened.</summary>
	public enum FTPConnectMode {
		/// <summary>The client connects to the address the server gives (PASV).</summary>
		PASV,
		/// <summary>The server connects back to the client (PORT).</summary>
		ACTIVE
	}
}
