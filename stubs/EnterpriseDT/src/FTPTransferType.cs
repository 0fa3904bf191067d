// Stand-in for edtFTPnet's FTPTransferType (EnterpriseDT.Net.Ftp), which no registry serves: only
// the binary type the MfsFtp fetcher sets.
namespace EnterpriseDT.Net.Ftp {
	/// <summary>How file contents travel over the data connection.</summary>
	public enum FTPTransferType {
		/// <summary>Byte for byte (TYPE I).</summary>
		BINARY
	}
}
