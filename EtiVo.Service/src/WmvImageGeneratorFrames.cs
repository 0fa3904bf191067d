using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using FrameGrabber;

namespace EtiVo.Service {
	/// <summary>
	/// The frame grabbing half: the pictures of a movie as Preview0.jpg, Preview1.jpg, ...
	/// </summary>
	internal partial class WmvImageGenerator {
		/// <summary>
		/// Replaces the preview images in targetDirectory with frames of movieFile. With
		/// SecondsBetweenImages set, a frame every SecondsBetweenImages seconds (at most
		/// ImagesPerFile of them when that is set too); otherwise ImagesPerFile frames spread evenly
		/// over the movie. Throws when the movie gives no picture, so nothing counts as done.
		/// </summary>
		internal void GeneratePictures(string targetDirectory, string movieFile) {
			MediaDetector detector = new MediaDetector(movieFile);
			double[] times = ImageTimes(detector.StreamLength);
			if (times.Length == 0) {
				throw new ApplicationException(string.Format(CultureInfo.InvariantCulture,
					"{0} is too short for an image every {1} seconds.", movieFile, SecondsBetweenImages));
			}

			// the pictures as stored, or as shown when they are to be resized
			int width = detector.Width;
			int height = detector.Height;
			if (Config.AutoResizePreviewImages) {
				width = (int)Math.Round(height * detector.DisplayAspectRatio);
			}

			foreach (string oldImage in Directory.GetFiles(targetDirectory, ImagePrefix + "*.jpg")) {
				File.Delete(oldImage);
			}
			for (int i = 0; i < times.Length; i++) {
				string imageFile = Path.Combine(targetDirectory, ImagePrefix + i.ToString(CultureInfo.InvariantCulture) + ".jpg");
				using (Bitmap frame = detector.GetFrame(times[i], width, height)) {
					frame.Save(imageFile, ImageFormat.Jpeg);
				}
			}
		}

		/// <summary>
		/// The times (in seconds) of the frames to grab from a movie of the given length.
		/// </summary>
		private double[] ImageTimes(double length) {
			ArrayList times = new ArrayList();
			if (SecondsBetweenImages > 0) {
				for (double t = SecondsBetweenImages; t < length; t += SecondsBetweenImages) {
					if (ImagesPerFile > 0 && times.Count == ImagesPerFile) {
						break;
					}
					times.Add(t);
				}
			} else {
				for (int i = 0; i < ImagesPerFile; i++) {
					times.Add(length * (i + 1) / (ImagesPerFile + 1));
				}
			}
			return (double[])times.ToArray(typeof(double));
		}
	}
}
