// Stand-in for AxSHDocVw.AxWebBrowser, Internet Explorer's browser control hosted in WinForms
// (Windows-only ActiveX; Mono has no HTML engine to host). A plain control that shows the text
// of the HTML written into its document: tags are dropped, line-breaking tags become line
// breaks and entities are decoded. Only the members NewVersionForm calls.
using System;
using System.ComponentModel;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
		public object pDisp;
		public object uRL;

		public DWebBrowserEvents2_DocumentCompleteEvent(object pDisp, object uRL)
		{
			this.pDisp = pDisp;
			this.uRL = uRL;
		}
	}

	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

	public class AxWebBrowser : Control, ISupportInitialize
	{
		private TextBox m_view = new TextBox();
		private HtmlDocument m_document;
		private AxHost.State m_ocxState;

		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

		public AxWebBrowser()
		{
			m_view.Multiline = true;
			m_view.ReadOnly = true;
			m_view.ScrollBars = ScrollBars.Vertical;
			m_view.Dock = DockStyle.Fill;
			m_view.BackColor = System.Drawing.SystemColors.Window;
			Controls.Add(m_view);
			m_document = new HtmlDocument(this);
		}

		/// <summary>The persisted state of the ActiveX control; kept, nothing in it is used.</summary>
		public AxHost.State OcxState
		{
			get { return m_ocxState; }
			set { m_ocxState = value; }
		}

		/// <summary>The current document, an mshtml.IHTMLDocument2.</summary>
		public object Document
		{
			get { return m_document; }
		}

		/// <summary>
		/// Opens a blank document for "about:" addresses (the only pages this stand-in has) and
		/// raises DocumentComplete with the address once the window is idle, as the browser does
		/// when a page has loaded.
		/// </summary>
		public void Navigate2(ref object URL)
		{
			string url = URL as string;
			if (url == null || !url.StartsWith("about:", StringComparison.OrdinalIgnoreCase))
				throw new NotSupportedException("The browser stand-in shows only documents written into it, not " + url);
			m_document = new HtmlDocument(this);
			m_view.Text = "";
			object address = url;
			if (IsHandleCreated)
				BeginInvoke(new MethodInvoker(delegate { OnDocumentComplete(address); }));
			else
				OnDocumentComplete(address);
		}

		private void OnDocumentComplete(object address)
		{
			if (DocumentComplete != null)
				DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent(this, address));
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>The document: the HTML written so far, shown as text.</summary>
		private class HtmlDocument : mshtml.IHTMLDocument2
		{
			private AxWebBrowser m_browser;
			private StringBuilder m_html = new StringBuilder();

			internal HtmlDocument(AxWebBrowser browser)
			{
				m_browser = browser;
			}

			public void writeln(string text)
			{
				m_html.Append(text).Append('\n');
				m_browser.m_view.Text = ToText(m_html.ToString());
			}

			private static string ToText(string html)
			{
				string text = Regex.Replace(html, @"\s+", " ");
				text = Regex.Replace(text, @"<(script|style)\b.*?</\1\s*>", "", RegexOptions.IgnoreCase);
				text = Regex.Replace(text, @"<(br|/p|p|/div|/h\d|/li|/tr|/title)\b[^>]*>", "\r\n", RegexOptions.IgnoreCase);
				text = Regex.Replace(text, @"<li\b[^>]*>", "\r\n* ", RegexOptions.IgnoreCase);
				text = Regex.Replace(text, @"<[^>]*>", "");
				text = WebUtility.HtmlDecode(text);
				text = Regex.Replace(text, @"[ \t]*\r\n[ \t]*", "\r\n");
				text = Regex.Replace(text, @"(\r\n){3,}", "\r\n\r\n");
				return text.Trim();
			}
		}
	}
}
