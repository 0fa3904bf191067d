// Provides the VideoFormat class

using System;
using System.Xml;

namespace EtiVo.Service
{
	/// <summary>
	/// Represents a video format used by the TiVo(R). 
	/// </summary>
	internal class VideoFormat
	{
		/// <summary>The name of the 'ext' attribute in the Service.Formats.Format node.</summary>
		internal const string ExtensionAttribute = "ext";
		/// <summary>The name of the 'name' attribute in the Service.Formats.Format node.</summary>
		internal const string NameAttribute = "name";
		/// <summary>The name of the 'avoidPreviews' attribute in the Service.Formats.Format node.</summary>
		internal const string AvoidPreviewAttribute = "avoidPreviews";

		private string m_extension;
		private string m_name;
		private bool m_avoidPreviews;

		/// <summary>
		/// Creates and initializes a new instance of the VideoFormat class.
		/// </summary>
		/// <param name="ext">The extension for the file type, without the philosophical dot. e.g. 'mpg'</param>
		/// <param name="name">The nicely formatted name of the file type, i.e. 'MPEG-2'</param>
		/// <param name="avoidPreviews">Whether preview images should be avoided for files of this type.</param>
		internal VideoFormat(string ext, string name, bool avoidPreviews) {
			m_extension = ext;
			m_name = name;
			m_avoidPreviews = avoidPreviews;
		}

		/// <summary>
		/// Creates and initializes a new instance of the VideoFormat class.
		/// </summary>
		/// <param name="ext">The extension for the file type, without the philosophical dot. e.g. 'mpg'</param>
		/// <param name="name">The nicely formatted name of the file type, i.e. 'MPEG-2'</param>
		internal VideoFormat(string ext, string name) : this(ext, name, false)
		{ }

		/// <summary>
		/// Creates a new, empty instance of the VideoFormat class. Will typically be initialized in the ReadFromNode method.
		/// </summary>
		internal VideoFormat() { }

		#region properties
		/// <summary>
		/// Gets or sets the extension of the file type, without the dot, e.g. 'mpg'
		/// </summary>
		internal string Extension {
			get { return m_extension; }
			set { m_extension = value; }
		}
		/// <summary>
		/// Gets or sets the nice-formatted name of the file type, i.e. 'MPEG-2'
		/// </summary>
		internal string Name {
			get { return m_name; }
			set { m_name = value; }
		}
		/// <summary>
		/// Gets or sets a value indicating whether previews image should be generated for files of this type.
		/// </summary>
		internal bool AvoidPreviews {
			get { return m_avoidPreviews; }
			set { m_avoidPreviews = value; }
		}
		#endregion

		/// <summary>
		/// Sets the extension and name of the VideoFormat instance, based on the XmlNode node.
		/// </summary>
		/// <param name="el">The XmlNode to get the attributes from.</param>
		/// <remarks>
		/// The XmlNode must have two attributes, 'ext' and 'name'.
		/// </remarks>
		internal void ReadFromNode(XmlElement el) {
			try {
				// GetAttribute returns an empty string rather than null for a missing attribute,
				// so a missing 'ext' or 'name' is stored as empty rather than raising an error.
				Extension = el.GetAttribute(VideoFormat.ExtensionAttribute);
				Name = el.GetAttribute(VideoFormat.NameAttribute);
				// The comparison ignores case, so "true" and "TRUE" both set the flag; a missing
				// or any other value gives false.
				AvoidPreviews = string.Compare(el.GetAttribute(VideoFormat.AvoidPreviewAttribute), bool.TrueString, true) == 0;
			} catch (Exception ex) {
				throw new InvalidOperationException("Error while reading the 'ext' or 'name' attribute of the 'format' element.", ex);
			}
		}
	}
}
