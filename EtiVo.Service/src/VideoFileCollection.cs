using System.Collections;

namespace EtiVo.Service {
	/// <summary>
	/// Represents a list of video files.
	/// </summary>
	internal class VideoFileCollection : IEnumerable {
		/// <summary>
		/// The list is untyped, so the indexer's cast is the only type check on the items read
		/// back.
		/// </summary>
		private ArrayList m_list = new ArrayList();
		
		/// <summary>
		/// Initializes a new instance of the VideoFileCollection class.
		/// </summary>
		internal VideoFileCollection() {}

		/// <summary>
		/// Gets a VideoFile at the specified index.
		/// </summary>
		internal VideoFile this[int index] {
			// An out-of-range index throws ArgumentOutOfRangeException from the ArrayList.
			get { return (VideoFile)m_list[index]; }
		}
		
		/// <summary>
		/// Adds a video file to the collection.
		/// </summary>
		/// <param name="videoFile"></param>
		internal void Add(VideoFile videoFile) {
			m_list.Add(videoFile);
		}

		/// <summary>
		/// Gets the number of video files in the collection.
		/// </summary>
		internal int Count {
			get { return m_list.Count; }
		}

		/// <summary>
		/// The enumerator yields objects, so foreach loops must cast each item to VideoFile.
		/// </summary>
		public IEnumerator GetEnumerator() {
			return m_list.GetEnumerator();
		}
	}
}
