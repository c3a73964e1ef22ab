/*
 * Loads and saves the API server's settings from an XML file whose root is APIServerConfig at
 * version 1.0. Load checks the root and version, then hands the Libraries and
 * BelbedorAuthentication elements to their own readers. It reads the endpoints, token key, access
 * limiter, cookie domain, identity and API token flag directly from the document. Save reopens the
 * existing file at the same path and rewrites only these parts in place, so anything else in the
 * file is kept. The constructor seeds four endpoint types, and both Load and Save visit only those
 * keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BelbeDor;
using BelbeDor.Common;
using Belbedor.API.Configuration;
using System.IO;
using Belbedor.Framework.Util;
using Belbedor.API.Exceptions;
using Belbedor.Framework.Logging;
using Belbedor.Framework.Authentication;

namespace Belbedor.API.Server
{
    class APIServerConfiguration
    {
        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(APIServerConfiguration));
        private static Version _supportedFileVersion = new Version("1.0");

        /// <summary>
        /// These values are matched against each Endpoint element's Type attribute, and
        /// GetEndpointTypeString maps the enum to them.
        /// </summary>
        private const string SoapEndpointType = "SOAP";
        private const string JsonEndpointType = "JSON";
        private const string AspAjaxEndpointType = "ASP";
        private const string TcpEndpointType = "TCP";

        private static class XmlElementNames
        {
            public static string Root = "APIServerConfig";
            public static string Library = "Library";
            public static string Libraries = "Libraries";
            public static string Endpoints = "Endpoints";
            public static string Endpoint = "Endpoint";
            public static string BelbedorAuthentication = "BelbedorAuthentication";
            public static string CookieDomain = "CookieDomain";
            public static string Identity = "Identity";
            public static string TokenEncryption = "TokenEncryption";
            public static string RequiresApiToken = "RequiresApiToken";
        }

        private static class XmlAttributeNames
        {
            public static string Version = "Version";
            public static string Alias = "Alias";
            public static string Type = "Type";
            public static string Enabled = "Enabled";
            public static string BaseAddressHTTP = "BaseAddressHTTP";
            public static string BaseAddressTCP = "BaseAddressTCP";
            public static string Secure = "Secure";
            public static string Impersonate = "Impersonate";
            public static string DomainName = "DomainName";
            public static string UserName = "UserName";
            public static string Password = "Password";
            /// <summary>
            /// Stores the TokenEncryption key
            /// </summary>
            public static string Key = "Key";
            /// <summary>
            /// Key initial vector
            /// </summary>
            public static string InitialVector = "InitialVector";
        }

        /// <summary>
        /// Every endpoint starts disabled. These four keys are the only ones Load and Save visit,
        /// so a type left out here is never read or written.
        /// </summary>
        public APIServerConfiguration()
        {
            Libraries = new LibraryConfigurationList();
            BelbedorAuthentication = new AuthenticationConfiguration();
            Endpoints = new Dictionary<APIServerEndpointType, APIServerEndpointConfiguration>();
            Endpoints.Add(APIServerEndpointType.Json, new APIServerEndpointConfiguration(APIServerEndpointType.Json, false));
            Endpoints.Add(APIServerEndpointType.Soap, new APIServerEndpointConfiguration(APIServerEndpointType.Soap, false));
            Endpoints.Add(APIServerEndpointType.AspNetAjax, new APIServerEndpointConfiguration(APIServerEndpointType.AspNetAjax, false));
            Endpoints.Add(APIServerEndpointType.Tcp, new APIServerEndpointConfiguration(APIServerEndpointType.Tcp, false));

            // This default identity is kept when the file has no Identity element.
            Identity = new IdentityConfiguration();
        }

        /// <summary>
        /// Loads from the file at once, so any load error escapes the constructor.
        /// </summary>
        public APIServerConfiguration(string path) : this()
        {
            Load(path);
        }

        public Version SupportedFileVersion
        {
            get { return _supportedFileVersion; }
        }

        public LibraryConfigurationList Libraries { get; private set; }
        public string TokenEncryptionKey { get; private set; }
        public AuthenticationConfiguration BelbedorAuthentication { get; private set; }
        public Uri HttpBaseAddress { get; set; }
        public Uri TcpBaseAddress { get; set; }

        public IDictionary<APIServerEndpointType, APIServerEndpointConfiguration> Endpoints { get; private set; }
        public UserAccessLimiterConfiguration UserAccessLimiter { get; private set; }
        public string CookieDomain { get; private set; }
        public IdentityConfiguration Identity { get; private set; }
        public bool RequiresApiToken { get; private set; }

        public void Load(string path)
        {
            _logger.InfoFormat("Loading API Server configuration from \"{0}\"", path);
                        
            XmlDocument doc = new XmlDocument();
            // With no resolver set, DTDs and external entities referenced by the file are not
            // fetched.
            doc.XmlResolver = null;
            string xml = System.IO.File.ReadAllText(path);
            doc.LoadXml(xml);

            Load(doc);
        }

        /// <summary>
        /// Reads into the existing object. Values with no element in the file keep what they had,
        /// and library items are added to the current list, so this expects the fresh list the
        /// constructor builds.
        /// </summary>
        public void Load(XmlDocument doc)
        {
            // root
            CheckRoot(doc.DocumentElement);
                                    
            // libraries
            XmlElement libraryNode = doc.DocumentElement[XmlElementNames.Libraries];
            // The Libraries element must exist. Its markup is re-read through a new text reader so
            // that LibraryConfigurationList.ReadXml starts on that element.
            var sr = new StringReader(libraryNode.OuterXml);
            Libraries.ReadXml(new XmlTextReader(sr));

            // authentication
            var authenticationNode = doc.DocumentElement.SelectSingleNode(XmlElementNames.BelbedorAuthentication);
            // A file without BelbedorAuthentication sets the property to null, and Save then
            // leaves that part of the file alone.
            if (authenticationNode == null)
            {
                BelbedorAuthentication = null;
            }
            else
            {
                var asr = new StringReader(authenticationNode.OuterXml);
                BelbedorAuthentication.ReadXml(new XmlTextReader(asr));
            }

            // enryption
            var encryptionNode = doc.DocumentElement.SelectSingleNode(XmlElementNames.TokenEncryption);
            TokenEncryptionKey = XmlUtil.GetAttributeValue<string>(XmlAttributeNames.Key, encryptionNode);

            // endpoints
            var endpointsNode = doc.DocumentElement.SelectSingleNode(XmlElementNames.Endpoints);

            var httpAddress = XmlUtil.GetAttributeValue<string>(XmlAttributeNames.BaseAddressHTTP, endpointsNode);
            // An absent or empty attribute gives null rather than a Uri. A value that is not an
            // absolute URI makes the Uri constructor throw.
            HttpBaseAddress = string.IsNullOrEmpty(httpAddress) ? null : new Uri(httpAddress);

            var tcpAddress = XmlUtil.GetAttributeValue<string>(XmlAttributeNames.BaseAddressTCP, endpointsNode);
            TcpBaseAddress = string.IsNullOrEmpty(tcpAddress) ? null : new Uri(tcpAddress);

            string endpointTypeString;
            XmlNode endpointNode;
            bool isEnabled;
            bool isSecure;

            foreach (APIServerEndpointType endpointType in Endpoints.Keys)
            {
                endpointTypeString = GetEndpointTypeString(endpointType);
                // Builds an XPath such as Endpoint[@Type="JSON"] to find this type's Endpoint
                // child under Endpoints.
                endpointNode = endpointsNode.SelectSingleNode(string.Format("{0}[@{1}=\"{2}\"]", XmlElementNames.Endpoint, XmlAttributeNames.Type, endpointTypeString));

                isEnabled = XmlUtil.GetAttributeValue<bool>(XmlAttributeNames.Enabled, endpointNode);
                Endpoints[endpointType].IsEnabled = isEnabled;

                isSecure = XmlUtil.GetAttributeValue<bool>(XmlAttributeNames.Secure, endpointNode);
                Endpoints[endpointType].IsSecure = isSecure;
            }

            // access limiter
            var accessLimiterNode = doc.DocumentElement.SelectSingleNode("UserAccessLimiter");
            UserAccessLimiter = UserAccessLimiterConfiguration.CreateInstance(accessLimiterNode);

            // other config
            var cookieDomainNode = doc.DocumentElement.SelectSingleNode(XmlElementNames.CookieDomain);
            // Without the element, the previous value stays and nothing is cleared.
            if (cookieDomainNode != null)
            {
                CookieDomain = cookieDomainNode.InnerText;
            }

            var identityNode = doc.DocumentElement.SelectSingleNode(XmlElementNames.Identity);
            // Only a present Identity element replaces the constructor's default, and all four
            // attributes are read from it.
            if (identityNode != null)
            {
                var impersonate = XmlUtil.GetAttributeValue<bool>(XmlAttributeNames.Impersonate, identityNode);
                var domainName = XmlUtil.GetAttributeValue<string>(XmlAttributeNames.DomainName, identityNode);
                var userName = XmlUtil.GetAttributeValue<string>(XmlAttributeNames.UserName, identityNode);
                var password = XmlUtil.GetAttributeValue<string>(XmlAttributeNames.Password, identityNode);

                Identity = new IdentityConfiguration(impersonate, domainName, userName, password);
            }

            // Only the element's presence counts: <RequiresApiToken>false</RequiresApiToken> still
            // sets this to true.
            RequiresApiToken = doc.DocumentElement.SelectSingleNode(XmlElementNames.RequiresApiToken) != null;
        }

        /// <summary>
        /// Edits the file already at path rather than writing a new one. The file must exist, pass
        /// CheckRoot, and contain the Libraries and Endpoints elements this method writes into.
        /// Everything else in it is left as found.
        /// </summary>
        public void Save(string path)
        {
            _logger.InfoFormat("Saving API Server configuration to \"{0}\"", path);
            
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path);

            // root
            CheckRoot(doc.DocumentElement);
            
            //libraries
            var libraryNode = doc.DocumentElement[XmlElementNames.Libraries];
            var sw = new StringWriter();
            Libraries.WriteXml(new XmlTextWriter(sw));
            // Replaces all children of Libraries with one Library element per item, so items
            // removed from the list also disappear from the file.
            libraryNode.InnerXml = sw.GetStringBuilder().ToString();

            // authentication
            var authenticationNode = doc.DocumentElement[XmlElementNames.BelbedorAuthentication];
            // Authentication is written only into an existing element. When Load found none, the
            // property is null and this branch is skipped as well.
            if (authenticationNode != null)
            {
                var asw = new StringWriter();
                BelbedorAuthentication.WriteXml( new XmlTextWriter(asw));
                authenticationNode.InnerXml = asw.GetStringBuilder().ToString();
            }

            // encryption
            var encryptionNode = doc.DocumentElement.SelectSingleNode(XmlElementNames.TokenEncryption);
            XmlUtil.SetAttributeValue(XmlAttributeNames.Key, TokenEncryptionKey, encryptionNode);

            // endpoints
            var endpointsNode = doc.DocumentElement.SelectSingleNode(XmlElementNames.Endpoints);
            // A null address removes the attribute, which matches Load turning a missing attribute
            // back into null.
            if (HttpBaseAddress == null)
            {
                endpointsNode.Attributes.RemoveNamedItem(XmlAttributeNames.BaseAddressHTTP);
            }
            else
            {
                XmlUtil.SetAttributeValue(XmlAttributeNames.BaseAddressHTTP, HttpBaseAddress.ToString(), endpointsNode);
            }
            
            if (TcpBaseAddress == null)
            {
                endpointsNode.Attributes.RemoveNamedItem(XmlAttributeNames.BaseAddressTCP);
            }
            else
            {
                XmlUtil.SetAttributeValue(XmlAttributeNames.BaseAddressTCP, TcpBaseAddress.ToString(), endpointsNode);
            }

            string endpointTypeString;
            XmlNode endpointNode;
            foreach (APIServerEndpointType endpointType in Endpoints.Keys)
            {
                endpointTypeString = GetEndpointTypeString(endpointType);
                endpointNode = endpointsNode.SelectSingleNode(string.Format("{0}[@{1}=\"{2}\"]", XmlElementNames.Endpoint, XmlAttributeNames.Type, endpointTypeString));
                // Enabled is written for every endpoint type, whether true or false.
                XmlUtil.SetAttributeValue(XmlAttributeNames.Enabled, Endpoints[endpointType].IsEnabled, endpointNode);
                // Secure is written when true, or when the file already has it, so a
                // Secure="true" there is cleared to false.
                if (Endpoints[endpointType].IsSecure || endpointNode.Attributes[XmlAttributeNames.Secure] != null)
                {
                    XmlUtil.SetAttributeValue(XmlAttributeNames.Secure, Endpoints[endpointType].IsSecure, endpointNode);
                }
            }

            // access limiter
            if (UserAccessLimiter != null)
            {
                // A null limiter leaves any limiter settings already in the file as they are.
                UserAccessLimiter.Save(doc.DocumentElement);
            }

            // An empty CookieDomain writes nothing and leaves an existing element's text as it
            // was. Otherwise the element is created if needed and its text is set.
            if (!string.IsNullOrEmpty(CookieDomain))
            {
                var node = doc.DocumentElement[XmlElementNames.CookieDomain];
                if (node == null)
                {
                    node = XmlUtil.CreateChildElement(doc.DocumentElement, XmlElementNames.CookieDomain);
                }
                node.InnerText = CookieDomain;
            }

            // Save adds this element when the file lacks it, and never removes it, so turning the
            // flag off is not saved.
            if (RequiresApiToken && doc.DocumentElement[XmlElementNames.RequiresApiToken] == null)
            {
                XmlUtil.CreateChildElement(doc.DocumentElement, XmlElementNames.RequiresApiToken);
            }

            // Only this call writes to disk, so an exception earlier in the method leaves the file
            // unchanged.
            doc.Save(path);
        }

        /// <summary>
        /// TCP is not counted here. The result is true when any of the ASP.NET AJAX, JSON or SOAP
        /// endpoints is enabled, so a file with only TCP enabled gives false.
        /// </summary>
        public bool HttpIsEnabled()
        {
            return Endpoints[APIServerEndpointType.AspNetAjax].IsEnabled ||
                Endpoints[APIServerEndpointType.Json].IsEnabled ||
                Endpoints[APIServerEndpointType.Soap].IsEnabled;
        }

        /// <summary>
        /// Maps each endpoint type to the Type attribute value used in the file. Any value outside
        /// the four throws.
        /// </summary>
        private string GetEndpointTypeString(APIServerEndpointType endpointType)
        {
            switch (endpointType)
            {
                case APIServerEndpointType.Soap: return SoapEndpointType;
                case APIServerEndpointType.Json: return JsonEndpointType;
                case APIServerEndpointType.AspNetAjax: return AspAjaxEndpointType;
                case APIServerEndpointType.Tcp: return TcpEndpointType;
                default: throw new ArgumentOutOfRangeException("endpointType");
            }
        }

        /// <summary>
        /// Both Load and Save run this before doing anything else. The root must be named
        /// APIServerConfig and must carry a Version attribute.
        /// </summary>
        private void CheckRoot(XmlElement root)
        {
            // root
            if (root.Name != XmlElementNames.Root)
                throw new ConfigurationException("Configuration file is not in correct format.");

            // only support single version
            Version readVersion = new Version(root.Attributes[XmlAttributeNames.Version].Value);
            if (readVersion != _supportedFileVersion)
                throw new ConfigurationException(string.Format("Configuration file version {0} is not supported.  Configuration may need to be upgraded with the Configuration Tool.", readVersion));
        }
    }
}
