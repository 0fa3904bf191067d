// Stand-in for the maker's update service, the SOAP web service the version check asks
// (GetNewVersionInfo(productId, myVersion) -> bool, version, text, html, link). It serves on
// 127.0.0.1 and announces one release of one product: a caller of that product with an older
// version is told about it.
//   mono UpdateService.exe --port <port> --product <id> --version <x.y.z.w> --text <t> --html <h> --link <url>
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

class UpdateService
{
	static void Main(string[] args)
	{
		string port = "80", product = "", version = "0.0", text = "", html = "", link = "";
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--port": port = args[i + 1]; break;
				case "--product": product = args[i + 1]; break;
				case "--version": version = args[i + 1]; break;
				case "--text": text = args[i + 1]; break;
				case "--html": html = args[i + 1]; break;
				case "--link": link = args[i + 1]; break;
			}
		}
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("ready");
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			XmlDocument request = new XmlDocument();
			request.XmlResolver = null;
			request.Load(context.Request.InputStream);
			// The body's one element is the call; its children are the parameters.
			XmlElement call = (XmlElement)request.DocumentElement.FirstChild.FirstChild;
			string ns = call.NamespaceURI;
			XmlNamespaceManager names = new XmlNamespaceManager(request.NameTable);
			names.AddNamespace("s", ns);
			string askingProduct = call.SelectSingleNode("s:productId", names).InnerText;
			string askingVersion = call.SelectSingleNode("s:myVersion", names).InnerText;
			bool newer = askingProduct == product && new Version(version) > new Version(askingVersion);

			StringBuilder body = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			XmlWriter writer = XmlWriter.Create(body, settings);
			writer.WriteStartElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
			writer.WriteStartElement("soap", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
			writer.WriteStartElement(call.LocalName + "Response", ns);
			writer.WriteElementString(call.LocalName + "Result", ns, newer ? "true" : "false");
			writer.WriteElementString("version", ns, newer ? version : "");
			writer.WriteElementString("text", ns, newer ? text : "");
			writer.WriteElementString("html", ns, newer ? html : "");
			writer.WriteElementString("link", ns, newer ? link : "");
			writer.WriteEndDocument();
			writer.Close();
			byte[] bytes = Encoding.UTF8.GetBytes(body.ToString());
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
			Console.WriteLine("answered {0} {1}: {2}", askingProduct, askingVersion, newer);
		}
	}
}
