namespace EtiVo.Service {
	/// <summary>
	/// Copies show information into a show directory.
	/// </summary>
	internal interface ICopyShowInfo {
		/// <summary>
		/// HasInfo reports whether the show directory already has information; CopyShowInfo writes
		/// the given show information into it.
		/// </summary>
		bool HasInfo(string showDirectory);
		void CopyShowInfo(string showDirectory, ShowInfo si);
	}
}
