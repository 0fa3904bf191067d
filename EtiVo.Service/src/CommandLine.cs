/*
 * Holds the switch names the service checks for its preview-image test mode; the private
 * constructor prevents instances.
 */
using EtiVo.Lib;

namespace EtiVo.Service
{
	/// <summary>
	/// Command line switches understood by the service.
	/// </summary>
	internal class CommandLine
	{
		private CommandLine ()
		{
		}

		internal const string TestPreviewImage = "TESTPREVIEWS";
		internal const string TestPreviewImageSource = "PREVIEWSOURCE:";
		internal const string TestPreviewImageTarget = "PREVIEWTARGET:";
	}
}
