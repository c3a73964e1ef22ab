using System;
using System.Collections.Generic;
using System.Xml;

namespace Belbedor.Framework.Authentication
{
    /// <summary>
    /// The login methods a server allows, and the domain used for directory users who give no
    /// domain. XML form:
    /// <code>&lt;BelbedorAuthentication&gt;&lt;Method&gt;BelbeDorUser&lt;/Method&gt;...&lt;Domain&gt;CORP&lt;/Domain&gt;&lt;/BelbedorAuthentication&gt;</code>
    /// </summary>
    public class AuthenticationConfiguration
    {
        private const string MethodElement = "Method";
        private const string DomainElement = "Domain";

        public AuthenticationConfiguration()
        {
            Methods = new List<AuthenticationMethod>();
        }

        public IList<AuthenticationMethod> Methods { get; private set; }

        public string Domain { get; set; }

        /// <summary>
        /// Reads the element the reader is on, replacing the methods and domain.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            var doc = new XmlDocument();
            doc.Load(reader);

            Methods.Clear();
            XmlNode domainNode = doc.DocumentElement.SelectSingleNode(DomainElement);
            Domain = domainNode == null ? null : domainNode.InnerText.Trim();
            foreach (XmlNode node in doc.DocumentElement.SelectNodes(MethodElement))
            {
                Methods.Add((AuthenticationMethod)Enum.Parse(typeof(AuthenticationMethod), node.InnerText.Trim(), true));
            }
        }

        /// <summary>
        /// Writes the element's content, not the element itself.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            foreach (AuthenticationMethod method in Methods)
            {
                writer.WriteElementString(MethodElement, method.ToString());
            }
            if (!String.IsNullOrEmpty(Domain))
            {
                writer.WriteElementString(DomainElement, Domain);
            }
            writer.Flush();
        }
    }
}
