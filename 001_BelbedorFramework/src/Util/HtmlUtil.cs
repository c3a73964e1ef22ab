/*
 * Turns loose HTML into well-formed XHTML text by reading it with an SGML reader set to the HTML
 * doctype and writing each node back out with an XML writer.
 */
using System;

using Sgml;

namespace Belbedor.Framework.Util
{
	public static class HtmlUtil
	{
		public static string GetXHtmlFromHtml(string strInputHtml)
		{
			string htmlResult = string.Empty;

			SgmlReader sgmlReader = new SgmlReader();
			
			sgmlReader.DocType = "HTML";
			System.IO.StringReader sReader = new System.IO.StringReader(strInputHtml);
			sgmlReader.InputStream = sReader;
			
			System.IO.StringWriter sWriter = new System.IO.StringWriter();
			System.Xml.XmlTextWriter xmlwriter;

			xmlwriter = new System.Xml.XmlTextWriter(sWriter);
			sgmlReader.Read();
			
			while ( !sgmlReader.EOF )
			{
				// WriteNode moves the reader past each node it writes, so the loop ends at EOF.
				xmlwriter.WriteNode(sgmlReader, true);
			}
			
			xmlwriter.Flush();
			xmlwriter.Close();
			
			// Only the literal <html> and </html> tags are removed; an html tag that carries
			// attributes is kept.
			htmlResult = sWriter.ToString().Replace("<html>", string.Empty).Replace("</html>", string.Empty);
			
			return htmlResult;
		}
	}
}
