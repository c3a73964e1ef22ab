using System.Xml.Serialization;
using System.Globalization;
using System.IO;
using System;
using System.Xml;
using System.Xml.Schema;
using Belbedor.API.Exceptions;
using System.Runtime.Serialization;

namespace Belbedor.API.Configuration
{
  /// <summary>
  /// Encapsulates the details of an Belbedor Jet library configuration.
  /// </summary>
  [XmlRoot(ElementName = "Library")]
  public class JetLibraryConfiguration : LibraryConfigurationBase, IXmlSerializable
  {
    #region Constants

    private const String LibraryTypeString = "Jet";

    private static class XmlAttributeNames
    {
      public static String Alias = "Alias";
      public static String Path = "Path";
      public static String Type = "Type";
    }

    private static class XmlElementNames
    {
      public const String Library = "Library";
    }

    #endregion

    #region Constructors
    public JetLibraryConfiguration() : base()
    {
    }

    public JetLibraryConfiguration(string alias, string path)
      : this()
    {
      this.Alias = alias;
      this.Path = path;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets or sets the Jet library path.
    /// </summary>
    [XmlAttribute]
    public string Path { get; set; }

    /// <summary>
    /// Gets a string describing the configuration.
    /// </summary>
    [XmlIgnore]
    public override string Description
    {
      get { return Path; }
    }

    /// <summary>
    /// Gets the library type description.
    /// </summary>
    public override string LibraryType
    {
      get { return LibraryTypeString; }
    }

    #endregion

    #region Public Methods
    
    ///<summary>
    /// Returns the visible string for the library configuration element.
    ///</summary>
    public override string ToString()
    {
      return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Library Type: Jet, Alias: {0}, Path: {1}", this.Alias, this.Path);
    }

    #endregion

    #region IXmlSerializable Implementation

    /// <summary>
    /// This method is reserved and always returns <c>null</c>.
    /// </summary>
    /// <returns>Always returns <c>null</c>.</returns>
    public override XmlSchema GetSchema()
    {
      return null;
    }

    /// <summary>
    /// Generates an object from its XML representation.
    /// </summary>
    /// <param name="reader">The stream from which the object is deserialized.</param>
    public override void ReadXml(XmlReader reader)
    {
      if (reader == null)
      {
        throw new ArgumentNullException("reader");
      }

      try
      {
        // Attributes are read before Skip(), which moves the reader past the Library element,
        // its end tag included.
        this.Alias = reader[XmlAttributeNames.Alias];
        this.Path = reader[XmlAttributeNames.Path];

        reader.Skip();

        // Invalid configurations are refused during load; the ConfigurationException is wrapped in
        // a SerializationException by the catch below.
        if (!Validate())
        {
          throw new ConfigurationException("Library is invalid.");
        }

      }
      catch (Exception ex)
      {
        throw new SerializationException("Failed to read library configuration XML.", ex);
      }
    }

    /// <summary>
    /// Converts a library configuration to its XML representation.
    /// </summary>
    /// <param name="writer">The XmlWriter stream to which the object is serialized.</param>
    public override void WriteXml(XmlWriter writer)
    {
      if (writer == null)
      {
        throw new ArgumentNullException("writer");
      }

      try
      {
        writer.WriteAttributeString(XmlAttributeNames.Alias, this.Alias);
        // Type is written but not read back; the reader relies on the element type instead.
        writer.WriteAttributeString(XmlAttributeNames.Type, this.LibraryType);
        writer.WriteAttributeString(XmlAttributeNames.Path, this.Path);
      }
      catch (Exception ex)
      {
        throw new SerializationException("Failed to write library configuration XML.", ex);
      }
    }
    #endregion
  }
}
