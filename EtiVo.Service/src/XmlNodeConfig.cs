using System.Xml;
using System.Configuration;

namespace EtiVo.Service {
	/// <summary>
	/// An implementation of IConfigurationSectionHandler that returns the XmlNode instead
	/// of a settings object.
	/// </summary>
	internal class XmlNodeConfig : IConfigurationSectionHandler {
		/// <summary>
		/// Creates a new instance of the XmlNodeConfig class.
		/// </summary>
		internal XmlNodeConfig() {}

		/// <summary>
		/// Creates a configuration section handler.
		/// </summary>
		/// <param name="parent">Parent object.</param>
		/// <param name="configContext">Configuration context object. Not supported at this level.</param>
		/// <param name="section">Section XML node.</param>
		/// <returns>Returns the section XML node.</returns>
		public object Create(object parent, object configContext, XmlNode section) {
			// The raw section node is returned, so readers of this section receive an XmlNode and
			// parse it themselves.
			return section;
		}
	}
}
