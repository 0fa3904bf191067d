/*
 * Subclasses give a list row its column texts and settings object.
 */
namespace EtiVo.Service.UI
{
	abstract internal class ListItemHandler
	{
		abstract internal	string[] GetStrings();
		abstract internal object Settings{ get; }
	}
}
