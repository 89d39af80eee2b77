// Stands in for AxSHDocVw.AxWebBrowser, the Internet Explorer ActiveX host, which cannot run here: a plain Control that
// loads the page it is given and shows its text in a read-only RichTextBox, then raises DocumentComplete.
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
	}

	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

	public class AxWebBrowser : Control, ISupportInitialize
	{
		private RichTextBox foView;
		private ExConfig.ICustomDoc foDocument;
		private ContainerControl foContainingControl;

		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

		public AxWebBrowser()
		{
			foView = new RichTextBox();
			foView.ReadOnly = true;
			foView.BorderStyle = BorderStyle.None;
			foView.Dock = DockStyle.Fill;
			Controls.Add(foView);
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public ContainerControl ContainingControl
		{
			get { return foContainingControl; }
			set { foContainingControl = value; }
		}

		/// <summary>
		/// The page last loaded by Navigate; null before the first one.
		/// </summary>
		public object Document
		{
			get { return foDocument; }
		}

		/// <summary>
		/// Loads a file:// page (any other address shows an empty page) and raises DocumentComplete.
		/// The optional arguments are not used.
		/// </summary>
		public void Navigate(string sUrl, ref object oFlags, ref object oTargetFrameName, ref object oPostData, ref object oHeaders)
		{
			string sHtml = "";
			if (sUrl.StartsWith("file://"))
				sHtml = File.ReadAllText(sUrl.Substring(7));
			foDocument = new ExConfig.HTMLDocument();
			foView.Text = msHtmlToText(sHtml);
			if (DocumentComplete != null)
				DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent());
		}

		private static string msHtmlToText(string sHtml)
		{
			string sText = Regex.Replace(sHtml, @"<(script|style|head)\b.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			sText = Regex.Replace(sText, @"<br\s*/?>|</p\s*>|</div\s*>|</tr\s*>|</h\d\s*>|</li\s*>", "\n", RegexOptions.IgnoreCase);
			sText = Regex.Replace(sText, @"<[^>]*>", "");
			sText = Regex.Replace(sText, @"[ \t\r]+", " ");
			sText = Regex.Replace(sText, @" ?\n[ \n]*", "\n");
			return WebUtility.HtmlDecode(sText).Trim();
		}
	}
}
