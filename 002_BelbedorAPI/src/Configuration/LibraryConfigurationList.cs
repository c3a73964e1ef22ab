/*
 * Holds library configurations keyed by alias, with lookups that ignore case, and reads and writes
 * them as Library XML elements. Add subscribes the list to each item's AliasChanging event, so
 * renaming an item moves it to its new key. ReadXml chooses the item type from each element's Type
 * attribute, lets the item read itself, then passes it through Add, so files obey the same
 * duplicate-alias rule as code. WriteXml emits one Library element per item with no wrapping
 * element, leaving the enclosing Libraries element to the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using BelbeDor.Common;
using Belbedor.Framework.Util;

namespace Belbedor.API.Configuration
{
    [XmlRoot(ElementName = "Libraries")]
    public class LibraryConfigurationList : System.Collections.IEnumerable, IXmlSerializable
    {
        #region Fields

        /// <summary>
        /// Keys are aliases compared with InvariantCultureIgnoreCase, so "Main" and "MAIN" name the
        /// same entry.
        /// </summary>
        private Dictionary<string, LibraryConfigurationBase> _libraryConfigurations;


        #endregion

        #region Properties

        /// <summary>
        /// Builds a new list on each call, so changing the returned list leaves the collection
        /// untouched.
        /// </summary>
        public List<string> Aliases
        {
            get
            {
                return new List<string>(_libraryConfigurations.Keys);
            }
        }

        /// <summary>
        /// Position is the dictionary's enumeration order, which Dictionary does not promise to
        /// match insertion order. ElementAt walks the values, so cost grows with the index, and an
        /// index out of range throws.
        /// </summary>
        public LibraryConfigurationBase this[int index]
        {
            get
            {
                return _libraryConfigurations.Values.ElementAt(index);
            }
        }

        /// <summary>
        /// A missing alias raises ArgumentOutOfRangeException naming that alias, instead of the
        /// dictionary's own KeyNotFoundException.
        /// </summary>
        public LibraryConfigurationBase this[string libraryAlias]
        {
            get
            {
                if (!_libraryConfigurations.ContainsKey(libraryAlias))
                    throw new ArgumentOutOfRangeException("libraryAlias", String.Format(CultureInfo.InvariantCulture, "Specified library alias \"{0}\" doesn't exist.", libraryAlias));

                return _libraryConfigurations[libraryAlias];
            }
        }

        public int Count
        {
            get
            {
                return _libraryConfigurations.Count;
            }
        }

        #endregion

        #region Constructor

        public LibraryConfigurationList()
        {
            // The case-insensitive comparer set here is what every lookup, Add, Remove and the
            // rename handler rely on.
            _libraryConfigurations = new Dictionary<string, LibraryConfigurationBase>(StringComparer.InvariantCultureIgnoreCase);
        }

        public LibraryConfigurationList(LibraryConfigurationBase libraryConfiguration) : this()
        {
            Add(libraryConfiguration);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Rejects null and any alias already present, ignoring case. For example, adding "Lib1"
        /// after "LIB1" throws and leaves the list unchanged.
        /// </summary>
        public void Add(LibraryConfigurationBase libraryConfiguration)
        {
            if (libraryConfiguration == null)
                throw new ArgumentNullException("libraryConfiguration");

            if (_libraryConfigurations.ContainsKey(libraryConfiguration.Alias))
                throw new ArgumentOutOfRangeException("libraryConfiguration.Alias", String.Format(CultureInfo.InvariantCulture, "Library alias \"{0}\" already exists so can't be added.", libraryConfiguration.Alias));

            _libraryConfigurations.Add(libraryConfiguration.Alias, libraryConfiguration);
            // The subscription lets a rename on the item re-key this list. Remove and Clear
            // unsubscribe.
            libraryConfiguration.AliasChanging += libraryConfiguration_AliasChanging;
        }

        /// <summary>
        /// The handler is detached before removal, so later renames of the removed item no longer
        /// touch this list.
        /// </summary>
        public void Remove(string libraryAlias)
        {
            if (!_libraryConfigurations.ContainsKey(libraryAlias))
                throw new ArgumentOutOfRangeException("libraryAlias", String.Format(CultureInfo.InvariantCulture, "Specified library alias \"{0}\" doesn't exist.", libraryAlias));

            _libraryConfigurations[libraryAlias].AliasChanging -= libraryConfiguration_AliasChanging;
            _libraryConfigurations.Remove(libraryAlias);
        }

        /// <summary>
        /// Keys.Contains reaches the key collection's own Contains, which uses the dictionary's
        /// comparer, so this test ignores case just as the indexer does.
        /// </summary>
        public bool Contains(string libraryAlias)
        {
            return _libraryConfigurations.Keys.Contains(libraryAlias);
        }

        public void Clear()
        {
            // Handlers are detached first, so items that are cleared stop re-keying this list.
            foreach (LibraryConfigurationBase libraryConfiguration in _libraryConfigurations.Values)
            {
                libraryConfiguration.AliasChanging -= libraryConfiguration_AliasChanging;
            }
            _libraryConfigurations.Clear();
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _libraryConfigurations.Values.GetEnumerator();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Each entry is a KeyValuePair, so every line is the pair's text, holding both the
            // alias and the item, not the item's own ToString alone.
            foreach (var libraryConfiguration in _libraryConfigurations)
            {
                sb.AppendLine(libraryConfiguration.ToString());
            }
            return sb.ToString();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Runs when an item's alias is about to change, and reads the current and proposed alias
        /// from the event arguments, so the item must still be stored under the old alias. A new
        /// alias that matches another entry throws, but one that differs only in case passes. For
        /// example, renaming "lib" to "Lib" finds "Lib" present, sees the two are equal ignoring
        /// case, then removes "lib" and re-adds the item under "Lib". An exception here propagates
        /// to whatever raised the event.
        /// </summary>
        private void libraryConfiguration_AliasChanging(object sender, PropertyChangingEventArgs e)
        {
            string oldAlias = (string)e.OldValue;
            string newAlias = (string)e.NewValue;

            if (!_libraryConfigurations.ContainsKey(oldAlias))
                throw new ArgumentOutOfRangeException("oldAlias", String.Format(CultureInfo.InvariantCulture, "Specified library alias \"{0}\" doesn't exist.", oldAlias));

            if (_libraryConfigurations.ContainsKey(newAlias) && !string.Equals(oldAlias, newAlias, StringComparison.InvariantCultureIgnoreCase))
                throw new ArgumentOutOfRangeException("newAlias", String.Format(CultureInfo.InvariantCulture, "Specified library alias \"{0}\" already exists in list.", newAlias));

            LibraryConfigurationBase libraryConfiguration = _libraryConfigurations[oldAlias];

            // Remove runs before Add, so a case-only rename does not collide with its own old key.
            _libraryConfigurations.Remove(oldAlias);
            _libraryConfigurations.Add(newAlias, libraryConfiguration);
        }

        #endregion

        #region IXmlSerializable implementation

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            try
            {
                // Acts only when the reader sits on a Libraries element. Otherwise nothing is
                // added, and the final Read just moves the reader on.
                if (reader.MoveToContent() == XmlNodeType.Element &&
                    reader.LocalName == XmlElementNames.Libraries)
                {
                    if (reader.ReadToDescendant(XmlElementNames.Library))
                    {
                        while (reader.MoveToContent() == XmlNodeType.Element &&
                            reader.LocalName == XmlElementNames.Library)
                        {
                            // Type "Jet", compared case-sensitively, gives a Jet item. Any other
                            // value, or no attribute at all, gives a SQL Server item.
                            var type = reader["Type"];

                            if (type == "Jet")
                            {
                                JetLibraryConfiguration config = new JetLibraryConfiguration();
                                // The item's ReadXml must leave the reader past its Library
                                // element, or this loop would meet the same element again.
                                config.ReadXml(reader);
                                // The item is added after reading, so the alias from the XML
                                // becomes the key. A duplicate alias throws here and is wrapped
                                // below.
                                Add(config);
                            }
                            else
                            {
                                SqlServerLibraryConfiguration config = new SqlServerLibraryConfiguration();
                                config.ReadXml(reader);
                                Add(config);
                            }
                        }
                    }
                }

                // Moves the reader one node past where reading stopped.
                reader.Read();
            }
            catch (Exception ex)
            {
                // Every failure, including a duplicate alias from Add, surfaces as
                // SerializationException with the original exception kept as the inner exception.
                throw new System.Runtime.Serialization.SerializationException("Failed to read libraries configuration XML.", ex);
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");

            try
            {
                // No Libraries wrapper is written here. The caller supplies the enclosing element,
                // and each item writes its own attributes and content inside its Library element.
                foreach (LibraryConfigurationBase libraryConfig in _libraryConfigurations.Values)
                {
                    writer.WriteStartElement(XmlElementNames.Library);
                    libraryConfig.WriteXml(writer);
                    writer.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                throw new System.Runtime.Serialization.SerializationException("Failed to write libraries configuration XML.", ex);
            }
        }
        #endregion

        #region XML markup constants

        private static class XmlElementNames
        {
            public const string Libraries = "Libraries";
            public const string Library = "Library";
        }

        #endregion
    }
}
