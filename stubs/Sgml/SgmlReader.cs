// Stand-in for the SgmlReader library, which is not served here: only what
// Belbedor.Framework.Util.HtmlUtil calls. HtmlAgilityPack parses the HTML; the result is read as
// a well-formed XML document under an <html> root.
using System.IO;
using System.Xml;
using HtmlAgilityPack;

namespace Sgml
{
    /// <summary>
    /// Reads all of InputStream on the first use of any overridden XmlReader member, turns it into
    /// an XmlDocument with an html root element, and forwards every such member to an XmlNodeReader
    /// over that document, so InputStream must be set before the first read.
    /// </summary>
    public class SgmlReader : XmlReader
    {
        private XmlReader _reader;

        /// <summary>
        /// DocType is stored but never read in this stub, unlike the real SgmlReader, which loads
        /// its built-in HTML DTD when DocType is HTML.
        /// </summary>
        public string DocType { get; set; }

        public TextReader InputStream { get; set; }

        private XmlReader Reader
        {
            get
            {
                if (_reader == null)
                {
                    _reader = new XmlNodeReader(Parse(InputStream.ReadToEnd()));
                }
                return _reader;
            }
        }

        private static XmlDocument Parse(string html)
        {
            var htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(html);
            var document = new XmlDocument();
            HtmlNode htmlRoot = htmlDocument.DocumentNode.SelectSingleNode("html");
            XmlElement root = document.CreateElement("html");
            document.AppendChild(root);
            foreach (HtmlNode child in (htmlRoot ?? htmlDocument.DocumentNode).ChildNodes)
            {
                AppendNode(root, child);
            }
            return document;
        }

        private static void AppendNode(XmlElement parent, HtmlNode node)
        {
            XmlDocument document = parent.OwnerDocument;
            switch (node.NodeType)
            {
                case HtmlNodeType.Element:
                    XmlElement element = document.CreateElement(XmlConvert.EncodeLocalName(node.Name.ToLowerInvariant()));
                    foreach (HtmlAttribute attribute in node.Attributes)
                    {
                        element.SetAttribute(XmlConvert.EncodeLocalName(attribute.Name.ToLowerInvariant()), HtmlEntity.DeEntitize(attribute.Value));
                    }
                    foreach (HtmlNode child in node.ChildNodes)
                    {
                        AppendNode(element, child);
                    }
                    parent.AppendChild(element);
                    break;
                case HtmlNodeType.Text:
                    parent.AppendChild(document.CreateTextNode(HtmlEntity.DeEntitize(((HtmlTextNode)node).Text)));
                    break;
                case HtmlNodeType.Comment:
                    string comment = ((HtmlCommentNode)node).Comment;
                    if (comment.StartsWith("<!--") && comment.EndsWith("-->"))
                    {
                        parent.AppendChild(document.CreateComment(comment.Substring(4, comment.Length - 7).Replace("--", "- -")));
                    }
                    break;
            }
        }

        public override XmlNodeType NodeType { get { return Reader.NodeType; } }
        public override string LocalName { get { return Reader.LocalName; } }
        public override string NamespaceURI { get { return Reader.NamespaceURI; } }
        public override string Prefix { get { return Reader.Prefix; } }
        public override string Value { get { return Reader.Value; } }
        public override int Depth { get { return Reader.Depth; } }
        public override string BaseURI { get { return Reader.BaseURI; } }
        public override bool IsEmptyElement { get { return Reader.IsEmptyElement; } }
        public override int AttributeCount { get { return Reader.AttributeCount; } }
        public override bool EOF { get { return Reader.EOF; } }
        public override ReadState ReadState { get { return Reader.ReadState; } }
        public override XmlNameTable NameTable { get { return Reader.NameTable; } }
        public override string GetAttribute(string name) { return Reader.GetAttribute(name); }
        public override string GetAttribute(string name, string namespaceURI) { return Reader.GetAttribute(name, namespaceURI); }
        public override string GetAttribute(int i) { return Reader.GetAttribute(i); }
        public override bool MoveToAttribute(string name) { return Reader.MoveToAttribute(name); }
        public override bool MoveToAttribute(string name, string ns) { return Reader.MoveToAttribute(name, ns); }
        public override bool MoveToFirstAttribute() { return Reader.MoveToFirstAttribute(); }
        public override bool MoveToNextAttribute() { return Reader.MoveToNextAttribute(); }
        public override bool MoveToElement() { return Reader.MoveToElement(); }
        public override bool ReadAttributeValue() { return Reader.ReadAttributeValue(); }
        public override bool Read() { return Reader.Read(); }
        public override string LookupNamespace(string prefix) { return Reader.LookupNamespace(prefix); }
        public override void ResolveEntity() { Reader.ResolveEntity(); }
    }
}
