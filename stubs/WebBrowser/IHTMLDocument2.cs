// Stand-in for mshtml's IHTMLDocument2, the document interface of Internet Explorer's browser
// control (a Windows COM type library): only writeln, which NewVersionForm calls.
namespace mshtml
{
	public interface IHTMLDocument2
	{
		/// <summary>Appends HTML text and a line break to the open document.</summary>
		void writeln(string text);
	}
}
