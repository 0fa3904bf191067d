// Stand-in for edtFTPnet's FTPFile (EnterpriseDT.Net.Ftp), which no registry serves: one entry of a
// directory listing with the name and size the MfsFtp list fetcher reads.
namespace EnterpriseDT.Net.Ftp {
	/// <summary>One entry of FTPClient.DirDetails.</summary>
	public class FTPFile {
		private string m_name;
		private long m_size;

		internal FTPFile(string name, long size) {
			m_name = name;
			m_size = size;
		}

		/// <summary>The entry's name, without its directory.</summary>
		public string Name {
			get { return m_name; }
		}

		/// <summary>The size in bytes the server lists, or -1 when it gives none.</summary>
		public long Size {
			get { return m_size; }
		}
	}
}
