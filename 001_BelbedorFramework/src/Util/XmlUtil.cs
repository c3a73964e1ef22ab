using System;
using System.Collections.Generic;
using System.Xml;

namespace Belbedor.Framework.Util
{
    /// <summary>
    /// Provides utility methods for using XML.
    /// </summary>
    public static class XmlUtil
    {
        /// <summary>
        /// Renames an XML node, by creating a similar node with the old name, given name and old node's children.
        /// </summary>
        public static void RenameNode(ref XmlNode node, string name)
        {
            // The node is swapped for a new element that holds clones of its attributes and
            // children. The ref is updated because the old node is detached. Any references kept
            // to the old node or its children no longer point into the document.
            if (node == null)
                throw new ArgumentNullException(nameof(node));

            // When the name is unchanged, nothing is replaced and the reference stays the same.
            if (node.Name == name)
                return;

            var newNode = node.OwnerDocument.CreateElement(name);
            foreach (XmlAttribute att in node.Attributes)
                newNode.Attributes.Append((XmlAttribute)att.CloneNode(true));
            foreach (XmlNode child in node.ChildNodes)
                newNode.AppendChild(child.CloneNode(true));
            node.ParentNode.ReplaceChild(newNode, node);

            node = newNode;
        }

        /// <summary>
        /// Removes all the children of a node.
        /// </summary>
        public static void RemoveChildren(XmlNode node)
        {
            if (node == null)
                throw new ArgumentNullException(nameof(node));

            // Removing from the front until empty avoids changing ChildNodes while enumerating it.
            while (node.HasChildNodes)
                node.RemoveChild(node.FirstChild);
        }

        /// <summary>
        /// Removes a node and all its children, but puts all its children in its place.
        /// </summary>
        public static XmlNode RemoveNodeButKeepChildren(XmlNode node)
        {
            // Clones the children in order before the node, then removes the node. Returns the
            // first inserted clone, or null when there are no children. The original children
            // leave the document together with the node.
            bool first = true;
            XmlNode firstChild = null;
            XmlNode newChild;

            foreach (XmlNode child in node.ChildNodes)
            {
                newChild = child.CloneNode(true);
                node.ParentNode.InsertBefore(newChild, node);
                if (first)
                {
                    firstChild = newChild;
                    first = false;
                }
            }

            node.ParentNode.RemoveChild(node);

            return firstChild;
        }

        /// <summary>
        /// Parses the given XML and inserts the XML after the given node.
        /// </summary>
        public static XmlNode InsertXmlAfter(XmlNode refNode, string xml)
        {
            if (refNode == null)
                throw new ArgumentNullException(nameof(refNode));
            if (xml == null)
                throw new ArgumentNullException(nameof(xml));

            // The "new" wrapper lets InnerXml parse a fragment that has several top-level nodes.
            // Returns the first inserted node, or null for an empty fragment.
            XmlElement temp = refNode.OwnerDocument.CreateElement("new");
            temp.InnerXml = xml;
            // The wrapper takes refNode's following position first, and then its contents replace
            // it in the same spot.
            refNode.ParentNode.InsertAfter(temp, refNode);

            return RemoveNodeButKeepChildren(temp);
        }

        /// <summary>
        /// Parses the given XML and inserts the XML before the given node.
        /// </summary>
        public static XmlNode InsertXmlBefore(XmlNode refNode, string xml)
        {
            if (refNode == null)
                throw new ArgumentNullException(nameof(refNode));
            if (xml == null)
                throw new ArgumentNullException(nameof(xml));

            // Same as InsertXmlAfter, except the wrapper is placed before refNode.
            XmlElement temp = refNode.OwnerDocument.CreateElement("new");
            temp.InnerXml = xml;
            refNode.ParentNode.InsertBefore(temp, refNode);

            return RemoveNodeButKeepChildren(temp);
        }

        /// <summary>
        /// Replaces a specific node with XML.
        /// </summary>
        public static void ReplaceNodeWithXml(XmlNode oldNode, string xml)
        {
            if (oldNode == null)
                throw new ArgumentNullException(nameof(oldNode));
            if (xml == null)
                throw new ArgumentNullException(nameof(xml));

            // Same wrapper approach; the parsed nodes end up where oldNode was.
            XmlElement temp = oldNode.OwnerDocument.CreateElement("new");
            temp.InnerXml = xml;
            oldNode.ParentNode.ReplaceChild(temp, oldNode);

            RemoveNodeButKeepChildren(temp);
        }

        /// <summary>
        /// Returns the next sibling node with the given name, or null if no such node exists.
        /// </summary>
        public static XmlNode GetNextSiblingWithName(XmlNode node, string name)
        {
            // The name match is exact and case-sensitive.
            for (XmlNode next = node.NextSibling; next != null; next = next.NextSibling)
            {
                if (next.Name == name)
                    return next;
            }

            return null;
        }

        /// <summary>
        /// Returns the next sibling node with the given type, or null if no such node exists.
        /// </summary>
        public static XmlNode GetNextSiblingWithType(XmlNode node, XmlNodeType type)
        {
            for (XmlNode next = node.NextSibling; next != null; next = next.NextSibling)
            {
                if (next.NodeType == type)
                    return next;
            }

            return null;
        }

        /// <summary>
        /// Wraps a node in a new element.
        /// </summary>
        public static XmlElement WrapInNewElement(XmlNode nodeToWrap, string newNodeName)
        {
            XmlElement newElement = nodeToWrap.OwnerDocument.CreateElement(newNodeName);

            // The new element is inserted while nodeToWrap still marks the position. Removing
            // nodeToWrap first would lose that position.
            nodeToWrap.ParentNode.InsertAfter(newElement, nodeToWrap);
            nodeToWrap.ParentNode.RemoveChild(nodeToWrap);
            newElement.AppendChild(nodeToWrap);

            return newElement;
        }

        /// <summary>
        /// Returns the value of the child element with the given name, converted to T, or if not present, default(T).
        /// </summary>
        public static T GetElementValue<T>(XmlElement parent, string elementName) where T : IConvertible
        {
            return GetElementValue<T>(parent, elementName, default(T));
        }

        /// <summary>
        /// Returns the value of the child element with the given name, converted to T, or if not present, the specified default value.
        /// </summary>
        public static T GetElementValue<T>(XmlElement parent, string elementName, T defaultValue) where T : IConvertible
        {
            // Uses the first child element with that name. Convert.ChangeType uses the current
            // culture, and empty or malformed text throws FormatException.
            if (parent[elementName] != null)
                return (T)Convert.ChangeType(parent[elementName].InnerText, typeof(T));

            return defaultValue;
        }

        /// <summary>
        /// Sets the value of the child element with the given name, creating it if not present.
        /// </summary>
        public static void SetElementValue(XmlElement parent, string elementName, IConvertible value)
        {
            XmlElement datatypeElement = parent[elementName];
            if (datatypeElement == null)
            {
                datatypeElement = parent.OwnerDocument.CreateElement(elementName);
                parent.AppendChild(datatypeElement);
            }

            // ToString of the value depends on the current culture; a null value throws.
            datatypeElement.InnerText = value.ToString();
        }

        /// <summary>
        /// Adds an empty element with the given name as a child if it doesn't exist already, and returns it.
        /// </summary>
        public static XmlElement EnsureChildElement(XmlElement parent, string childElementName)
        {
            if (parent[childElementName] == null)
            {
				XmlElement newElement = parent.OwnerDocument.CreateElement(childElementName);
				return (XmlElement)parent.AppendChild(newElement);
            }

            return parent[childElementName];
        }

        /// <summary>
        /// Adds an empty element with the given name as a child and returns it.
        /// </summary>
        public static XmlElement CreateChildElement(XmlElement parent, string childElementName)
        {
			XmlElement newElement = parent.OwnerDocument.CreateElement(childElementName);
			return (XmlElement)parent.AppendChild(newElement);
        }

        /// <summary>
        /// Returns the value of the attribute with the given name, converted to T, or if not present, default(T).
        /// </summary>
        public static T GetAttributeValue<T>(string name, XmlNode node) where T : IConvertible
        {
            return GetAttributeValue<T>(name, node, default(T));
        }

        /// <summary>
        /// Returns the value of the attribute with the given name, converted to T, or if not present, the default value.
        /// </summary>
        public static T GetAttributeValue<T>(string name, XmlNode node, T defaultValue) where T : IConvertible
        {
            // Attributes is null for non-element nodes, so node must be an element.
            if (node.Attributes[name] == null)
                return defaultValue;

            return (T)Convert.ChangeType(node.Attributes[name].Value, typeof(T));
        }

        /// <summary>
        /// Sets the value of the attribute with the given name to the string representation of the given value.
        /// </summary>
        public static void SetAttributeValue(string name, IConvertible value, XmlNode node)
        {
            if (node.Attributes[name] == null)
            {
                var att = node.OwnerDocument.CreateAttribute(name);
                // A null value is stored as an empty string.
                att.Value = (value == null) ? string.Empty : value.ToString();
                node.Attributes.Append(att);
            }
            else
                node.Attributes[name].Value = (value == null) ? string.Empty : value.ToString();
        }

        /// <summary>
        /// Renames an attribute if it exists.
        /// </summary>
        public static void RenameAttribute(string newName, string oldName, XmlNode node)
        {
            if (newName == oldName)
                return;

            // The renamed attribute moves to the end. If newName already exists, Append replaces
            // it. The old attribute is removed only after the new one is in place.
            if (node.Attributes[oldName] != null)
            {
                XmlAttribute newAtt = node.OwnerDocument.CreateAttribute(newName);
                newAtt.Value = node.Attributes[oldName].Value;
                node.Attributes.Append(newAtt);
                node.Attributes.Remove(node.Attributes[oldName]);
            }
        }

        /// <summary>
        /// From the given node, removes any attributes whose name is not present in keepAttributeNames.
        /// </summary>
        public static void FilterAttributes(XmlNode node, IEnumerable<string> keepAttributeNames)
        {
            if (node == null)
                throw new ArgumentNullException(nameof(node));
            if (keepAttributeNames == null)
                throw new ArgumentNullException(nameof(keepAttributeNames));

            // Names are collected first because removing during the enumeration of Attributes
            // would change the collection. Matching is case-sensitive on the qualified name.
            List<string> keepAttributes = new List<string>(keepAttributeNames);

            List<string> removeAttributes = new List<string>();
            foreach (XmlAttribute att in node.Attributes)
            {
                // Keep it?
                if (!keepAttributes.Contains(att.Name))
                    removeAttributes.Add(att.Name);
            }

            foreach (string name in removeAttributes)
                node.Attributes.RemoveNamedItem(name);
        }

        /// <summary>
        /// Normalises an XML document in place, so that it is easier to compare (e.g. for unit tests).
        /// Changes all XML tag names to lowercase, and optionally sorts attributes and lowercases attribute
        /// names and values. An alternative to this would be to use a 
        /// tailor-made XML diff such as Microsoft's. 
        /// </summary>
        public static void NormaliseDocument(XmlDocument doc)
        {
            // By default only the attributes are sorted. Element names are always lowercased.
            NormaliseDocument(doc, NormaliseOptions.ReorderAttributes);
        }

        /// <summary>
        /// Normalises an XML document in place, so that it is easier to compare (e.g. for unit tests).
        /// Changes all XML tag names to lowercase, and optionally sorts attributes and lowercases attribute
        /// names and values. An alternative to this would be to use a 
        /// tailor-made XML diff such as Microsoft's. 
        /// </summary>
        public static void NormaliseDocument(XmlDocument doc, NormaliseOptions options)
        {
            // LowercaseElementNames has the value 0, so it cannot be tested as a flag. Element
            // names are therefore always lowercased.
            bool lowercaseElementNames = true;
            bool lowercaseAttributeNames = (options & NormaliseOptions.LowercaseAttributeNames) == NormaliseOptions.LowercaseAttributeNames;
            bool lowercaseAttributeValues = (options & NormaliseOptions.LowercaseAttributeValues) == NormaliseOptions.LowercaseAttributeValues;
            bool reorderAttributes = (options & NormaliseOptions.ReorderAttributes) == NormaliseOptions.ReorderAttributes;

            XmlNodeList nodes = doc.DocumentElement.SelectNodes("//*");

            // Every element is marked first because RenameNode replaces nodes with clones, which
            // makes this list stale. Clones keep the marker, so descendants of a renamed node are
            // still found. A document that already uses a "to_proc" attribute has it removed.
            foreach (XmlNode node in nodes)
            {
                if (node.NodeType != XmlNodeType.Text)
                    SetAttributeValue("to_proc", "true", node);
            }

            // Now signal each node as it's done
            while (true)
            {
                // Each pass queries the document again for any element that is still marked.
                XmlNode node = doc.DocumentElement.SelectSingleNode("//*[@to_proc='true']");
                if (node == null)
                    break;

                if (lowercaseElementNames)
                    RenameNode(ref node, node.Name.ToLower());

                if (reorderAttributes)
                {
                    // The default string comparer orders the attributes. Names are unique within
                    // an element, so Add cannot hit a duplicate.
                    SortedList<string, XmlAttribute> sorted = new SortedList<string, XmlAttribute>();

                    foreach (XmlAttribute att in node.Attributes)
                        sorted.Add(att.Name, att);

                    node.Attributes.RemoveAll();

                    foreach (KeyValuePair<string, XmlAttribute> kvp in sorted)
                    {
                        string name = lowercaseAttributeNames ? kvp.Value.Name.ToLower() : kvp.Value.Name;
                        string value = lowercaseAttributeValues ? kvp.Value.Value.ToLower() : kvp.Value.Value;
                        SetAttributeValue(name, value, node);
                    }
                }
                else
                {
                    // The attributes are copied out because RenameAttribute changes the
                    // collection.
                    List<XmlAttribute> attributes = new List<XmlAttribute>();
                    foreach (XmlAttribute att in node.Attributes)
                        attributes.Add(att);

                    foreach (XmlAttribute att in attributes)
                    {
                        if (lowercaseAttributeValues)
                            att.Value = att.Value.ToLower();
                        if (lowercaseAttributeNames)
                            RenameAttribute(att.Name.ToLower(), att.Name, node);
                    }
                }

                // Removing the marker ends each node's pass; without it the loop never stops. The
                // marker name and value are already lowercase, so the options above leave them
                // intact.
                node.Attributes.RemoveNamedItem("to_proc");
            }
        }

        /// <summary>
        /// Normalises XML text, for tests checking the XML output of generation methods.
        /// </summary>
        public static string NormaliseXmlText(string xml)
        {
            return NormaliseXmlText(xml, NormaliseOptions.ReorderAttributes);
        }

        /// <summary>
        /// Normalises XML text, for tests checking the XML output of generation methods.
        /// </summary>
        public static string NormaliseXmlText(string xml, NormaliseOptions options)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            NormaliseDocument(doc, options);

            // OuterXml is written without indentation, so equal documents compare equal as
            // strings.
            return doc.OuterXml;
        }

        /// <summary>
        /// All is 7, which is the three nonzero flags combined; LowercaseElementNames adds nothing.
        /// </summary>
        [Flags]
        public enum NormaliseOptions
        {
            All = 0x00000007,
            LowercaseElementNames = 0x00000000,
            LowercaseAttributeNames = 0x00000001,
            LowercaseAttributeValues = 0x00000002,
            ReorderAttributes = 0x00000004
        }
    }
}
