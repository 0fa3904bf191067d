using System.Collections;

namespace EtiVo.Service {
	/// <summary>
	/// Represents a list of video sources.
	/// </summary>
	internal class VideoSourceCollection : IEnumerable {
		private Addin.VideoSource[] m_sources;
		
		/// <summary>
		/// Initializes a new instance of the VideoSourceCollection class.
		/// </summary>
		internal VideoSourceCollection(Addin.VideoSource[] sources) {
			// The array is held as given, not copied, so later changes to it show up in this
			// collection.
			m_sources = sources;
		}

		public IEnumerator GetEnumerator() {
			return m_sources.GetEnumerator();
		}

		/// <summary>
		/// Gets the number of video sources in the collection.
		/// </summary>
		internal int Count {
			get { return m_sources.Length; }
		}

		/// <summary>
		/// Gets a VideoSource with the specified name.
		/// </summary>
		internal Addin.VideoSource this[string name] {
			// The name match ignores case; the first match wins and null is returned when nothing
			// matches.
			get {
				foreach (Addin.VideoSource src in m_sources) {
					if (string.Compare(src.Name, name, true) == 0) {
						return src;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Gets a VideoSource at the specified index.
		/// </summary>
		internal Addin.VideoSource this[int index] {
			get { return m_sources[index]; }
		}

		/// <summary>
		/// Uses the same case-insensitive rule as the name indexer, so Contains is true exactly
		/// when that indexer returns non-null.
		/// </summary>
		internal bool Contains(string name) {
			foreach (Addin.VideoSource src in m_sources) {
				if (string.Compare(src.Name, name, true) == 0) {
					return true;
				}
			}
			return false;
		}
	}
}
