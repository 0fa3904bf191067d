using System.IO;

namespace EtiVo.Service {
	/// <summary>
	/// Transforms a WMV file into a collection of equispaced images.
	/// </summary>
	internal partial class WmvImageGenerator {
		#region image filename definitions
		/// <summary>
		/// Defines the prefix of the generated image filenames.
		/// </summary>
		internal const string ImagePrefix = "Preview";
		#endregion

		#region members
		private QueueItem m_item = null;
		private int m_secondsBetweenImages = 0;
		private int m_imagesPerFile = 0;
		#endregion

		#region init
		/// <summary>
		/// Initializes a new instance of the WmvImageGenerator class.
		/// </summary>
		internal WmvImageGenerator(QueueItem item) {
			m_item = item;
		}
		#endregion

		#region properties
		/// <summary>
		/// Gets or sets the numbers of seconds to wait between images.
		/// </summary>
		internal int SecondsBetweenImages {
			get { return m_secondsBetweenImages; }
			set { m_secondsBetweenImages = value; }
		}

		/// <summary>
		/// Gets or sets the number of images to generate.
		/// </summary>
		internal int ImagesPerFile {
			get { return m_imagesPerFile; }
			set { m_imagesPerFile = value; }
		}
		#endregion

		/// <summary>
		/// Generates a series of images for the nominated file.
		/// </summary>
		internal void GeneratePictures() {
			// Nothing is generated only when both values are zero; a single zero value still
			// continues.
			if (ImagesPerFile == 0 && SecondsBetweenImages == 0) {
				return;
			}
			// search all the configured video formats and find one that is not
			// marked as AvoidPreviews.
			string movieFile = null;
			// Formats are tried in configuration order; the first format with a matching file
			// wins, and only the first file found for it is used.
			foreach (VideoFormat format in Config.VideoFormats) {
				string[] files = Directory.GetFiles(m_item.FullDirectory, ("*." + format.Extension));
				// A format marked AvoidPreviews is skipped even when it has files, so a later
				// format can still supply the movie.
				if (files.Length > 0 && !format.AvoidPreviews) {
					movieFile = files[0];
					break;
				}
			}
			// With no usable file in the show directory, no images are made and no error is
			// raised.
			if (movieFile == null) {
				return;
			}
			GeneratePictures(m_item.FullDirectory, movieFile);
		}
	}
}
