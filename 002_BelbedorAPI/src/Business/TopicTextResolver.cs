using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Belbedor.Framework.Util;

namespace Belbedor.API.Business
{
    /// <summary>
    /// Expands topic XML in a set order: embedded topics first, then variables, then hyperlinks, so
    /// the inlined text also gets variables and hyperlinks resolved.
    /// </summary>
    internal class TopicTextResolver
    {
        #region Private members
        private ITopicTextResolverContentProvider _contentProvider;

        #endregion

        #region Constructors

        public TopicTextResolver(BelbeDor.Library library)
        {
            if (library == null)
            {
                throw new ArgumentNullException("library");
            }

            _contentProvider = new TopicTextResolverContentProvider(library);
        }

        public TopicTextResolver(ITopicTextResolverContentProvider contentProvider)
        {
            if (contentProvider == null)
            {
                throw new ArgumentNullException("contentProvider");
            }

            _contentProvider = contentProvider;
        }
        #endregion

        #region Public methods

        public string Resolve(int topicId, int bookId)
        {
            var topicXml = _contentProvider.GetTopicTextXml(topicId);

            var topicTextXmlDoc = new XmlDocument();
            // A null XmlResolver means DTDs and external entities named in the topic XML are not
            // fetched while it is parsed.
            topicTextXmlDoc.XmlResolver = null;
            topicTextXmlDoc.LoadXml(topicXml);

            // Embedded topics.
            // For each occurance of an embedded topic replace it with its topic text.
            ResolveEmbeddedTopics(topicTextXmlDoc.DocumentElement);

            // Variables
            ResolveVariables(topicTextXmlDoc.DocumentElement, topicId, bookId);

            // Hyperlinks
            ResolveHyperlinks(topicTextXmlDoc.DocumentElement);

            // Returns the whole serialized document, including the root element.
            return topicTextXmlDoc.OuterXml;
        }

        /// <summary>
        /// Starting at the text node locate all Embedded Topic instances and resolve them.
        /// </summary>
        /// <param name="rootElement">Text node to start the search.</param>
        private void ResolveEmbeddedTopics(XmlNode rootElement)
        {
            // Always queries the first remaining tref anywhere in the document, because each
            // resolve rewrites the tree; it ends only once every tref has been removed, and a
            // topic that embeds itself would recurse without end.
            while (true)
            {
                // get next embedded topic node
                XmlNode child = rootElement.SelectSingleNode(
                    string.Format("//{0}", XmlElementNames.EmbeddedTopic));

                // if cant find any embedded topics then quit
                if (child == null)
                {
                    break;
                }

                // else resolve the embedded topic, and recurse
                ResolveEmbeddedTopic(child);
            }
        }

        /// <summary>
        /// Resolve an embedded topic node - will replace it with the embedded topic text's child nodes.
        /// Will iterate all the way through the heirachy of embedded topics.
        /// </summary>
        /// <param name="embeddedTopicTargetNode">the embedded topic node</param>
        private void ResolveEmbeddedTopic(XmlNode embeddedTopicTargetNode)
        {
            // The id attribute holds the topic identifier of the embedded topic to fetch.
            int embeddedTopicId = XmlUtil.GetAttributeValue<int>(XmlAttributeNames.Id, embeddedTopicTargetNode);

            var embeddedTopicXml = _contentProvider.GetTopicTextXml(embeddedTopicId);

            // deserialise it
            XmlDocument embeddedTopicXmlDocument = new XmlDocument();
            embeddedTopicXmlDocument.XmlResolver = null;
            // Same parser settings as the outer document, so embedded topics are parsed the same
            // way.
            embeddedTopicXmlDocument.LoadXml(embeddedTopicXml);

            // resolve it before inserting it into doc
            ResolveEmbeddedTopics(embeddedTopicXmlDocument);

            // if theres no child nodes move on
            if (embeddedTopicXmlDocument.DocumentElement.ChildNodes.Count > 0)
            {
                // The tref is expected to sit inside a paragraph; that paragraph's id attribute is
                // read further on and must exist.
                XmlNode parentParagraph = embeddedTopicTargetNode.ParentNode;
                XmlNode lastInsertedNode = null;
                XmlNode newParagraph = embeddedTopicTargetNode;

                // Embed the new dyanmically generated topic into the existing topic... the trick is to
                // insert the new nodes into the doc _outside_ its containing text element.  So we close the
                // parent and start a new one to insert the nodes between.

                // if the first child of the embedded topic is itself a paragraph we inserting it
                // way won't need to close the target paragraph.
                if (embeddedTopicXmlDocument.DocumentElement.FirstChild.Name == XmlElementNames.Paragraph)
                {
                    // A leading paragraph is merged inline: its inner content goes in place before
                    // the tref, so the surrounding paragraph stays open.
                    XmlUtil.InsertXmlBefore(embeddedTopicTargetNode, embeddedTopicXmlDocument.DocumentElement.FirstChild.InnerXml);
                    lastInsertedNode = parentParagraph;
                }
                else
                {
                    // insert first child after the paragraph containing the tref element
                    lastInsertedNode = XmlUtil.InsertXmlAfter(parentParagraph, embeddedTopicXmlDocument.DocumentElement.FirstChild.OuterXml);

                    // create new paragraph after this - use the same ID as previous for main editor refresh
                    newParagraph = lastInsertedNode.OwnerDocument.CreateElement(XmlElementNames.Paragraph);
                    // The new paragraph copies the containing paragraph's id so the editor can
                    // refresh it as the same paragraph.
                    XmlUtil.SetAttributeValue(
                        XmlAttributeNames.Id,
                        parentParagraph.Attributes[XmlAttributeNames.Id].Value,
                        newParagraph);

                    lastInsertedNode.ParentNode.InsertAfter(newParagraph, lastInsertedNode);
                }

                // Insert the remainder of the content starting after the newly added parent
                if (embeddedTopicXmlDocument.DocumentElement.ChildNodes.Count > 1)
                {
                    // Children after the first are appended in order, each after the node inserted
                    // before it, so their order is kept.
                    for (int x = 1; x < embeddedTopicXmlDocument.DocumentElement.ChildNodes.Count; x++)
                    {
                        lastInsertedNode = XmlUtil.InsertXmlAfter(
                            lastInsertedNode,
                            embeddedTopicXmlDocument.DocumentElement.ChildNodes[x].OuterXml);
                    }

                    // If the inserted node(s) finishes on a paragraph then insert some text into the
                    // paragraph to conform to the schema which does not allow empty paragraphs.
                    if (lastInsertedNode.Name == XmlElementNames.Paragraph)
                    {
                        // An empty text node is added so the closing paragraph does not serialize
                        // as an empty element, which the schema forbids.
                        newParagraph = lastInsertedNode.OwnerDocument.CreateTextNode(string.Empty);
                        lastInsertedNode.AppendChild(newParagraph);
                    }
                    else
                    {
                        newParagraph = lastInsertedNode.OwnerDocument.CreateElement(XmlElementNames.Paragraph);
                        XmlUtil.SetAttributeValue(
                            XmlAttributeNames.Id,
                            parentParagraph.Attributes[XmlAttributeNames.Id].Value,
                            newParagraph);

                        lastInsertedNode.ParentNode.InsertAfter(newParagraph, lastInsertedNode);                        
                    }
                }

                // capture the remainder of the text after the tref
                // cache the content to move to the new paragraph
                bool readToEnd = false;
                StringBuilder remainderOfContent = new StringBuilder();
                List<XmlNode> nodesToRemove = new List<XmlNode>();

                // Collects every sibling after the tref so the text following it can be moved past
                // the inserted content.
                foreach (XmlNode childNode in embeddedTopicTargetNode.ParentNode)
                {
                    if (readToEnd)
                    {
                        remainderOfContent.Append(childNode.OuterXml);
                        nodesToRemove.Add(childNode);
                    }

                    if (childNode == embeddedTopicTargetNode)
                    {
                        readToEnd = true;
                    }
                }

                // move that and the remainder of the original text into the new topic staring at the
                // paragraph we've just inserted after the tref element.
                if (remainderOfContent != null)
                {
                    // remove the tref
                    for (int x = 0; x < nodesToRemove.Count; x++)
                    {
                        // Siblings are removed after the loop ends, because removing them while
                        // enumerating ParentNode would disturb the iteration.
                        nodesToRemove[x].ParentNode.RemoveChild(nodesToRemove[x]);
                    }

                    if (newParagraph.Name == XmlElementNames.Paragraph && remainderOfContent.Length > 0)
                    {
                        newParagraph.InnerXml = remainderOfContent.ToString();
                    }
                    else if (newParagraph.Name == XmlElementNames.Paragraph && remainderOfContent.Length == 0)
                    {
                        // Nothing followed the tref, so the extra paragraph would be empty and is
                        // removed.
                        newParagraph.ParentNode.RemoveChild(newParagraph);                        
                    }
                    else
                    {
                        // newParagraph is a text node here, so the remainder is inserted as
                        // siblings after it instead of as inner XML.
                        XmlUtil.InsertXmlAfter(newParagraph, remainderOfContent.ToString());
                    }
                }
            }

            // remove the tref element so it doesn't get resolved again
            embeddedTopicTargetNode.ParentNode.RemoveChild(embeddedTopicTargetNode);
        }

        /// <summary>
        /// Loop through all the variable elements in a group of elements and resolve them.
        /// </summary>
        /// <param name="xmlNode">Node to search for variables in.</param>
        private void ResolveVariables(XmlNode xmlNode, int topicId, int bookId)
        {
            // select all the text elements with a variable start token
            const string xpath = "//*[contains(., '<')]/text()";
            // Selects text children of every element whose text contains '<', the variable start
            // token; outer elements match too, so a text node can be selected more than once.
            XmlNodeList childNodes = xmlNode.SelectNodes(xpath);

            foreach (Object childNode in childNodes)
            {
                if (childNode is XmlText)
                {
                    XmlText textElement = childNode as XmlText;
                    textElement.Value = _contentProvider.ResolveVariables(
                        textElement.Value, bookId, topicId);
                }
            }
        }

        private void ResolveHyperlinks(XmlNode xmlNode)
        {
            XmlNodeList childNodes = xmlNode.SelectNodes(
                string.Format("//{0}", XmlElementNames.Hyperlink));

            foreach (XmlNode childNode in childNodes)
            {
                // The id attribute holds a hyperlink concept identifier, not a topic identifier;
                // the provider maps it to targets.
                var hyperLinkConceptId = XmlUtil.GetAttributeValue<int>(XmlAttributeNames.Id, childNode);

                int[] targetTopicIds;
                string[] urls;
                _contentProvider.GetHyperlinkDetails(hyperLinkConceptId, out targetTopicIds, out urls);

                foreach (int targetTopicId in targetTopicIds)
                {
                    // Attribute names must be unique on an element, so a second target is added to
                    // the same "topic" attribute, separated by a space; the same applies to "url".
                    XmlAttribute topicIdAttribute = childNode.Attributes["topic"] ?? childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("topic"));
                    topicIdAttribute.Value = (topicIdAttribute.Value + " " + targetTopicId.ToString()).Trim();
                }

                foreach (string url in urls)
                {
                    XmlAttribute urlAttribute = childNode.Attributes["url"] ?? childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("url"));
                    urlAttribute.Value = (urlAttribute.Value + " " + url).Trim();
                }
            }
        }
        #endregion

        #region Nested members

        private class XmlElementNames
        {
            public const string Paragraph = "p";
            public const string EmbeddedTopic = "tref";
            public const string Hyperlink = "href";
        }

        private class XmlAttributeNames
        {
            public const string Id = "id";
        }
        #endregion
    }
}
