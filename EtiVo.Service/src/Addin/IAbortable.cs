namespace EtiVo.Service.Addin {
	/// <summary>
	/// Implemented by addins whose work can be aborted.
	/// </summary>
	public interface IAbortable {
		/// <summary>
		/// Returns a bool, so the caller learns whether the abort was carried out.
		/// </summary>
		bool Abort();
	}
}
