namespace Belbedor.API.Configuration
{
    using System;
    using System.Globalization;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using BelbeDor;
    using Belbedor.API.Exceptions;

    /// <summary>
    /// Class for the storing and serialization of SQL Server library configurations.
    /// </summary>
    [XmlRoot(ElementName = XmlElementNames.Library)]
    public class SqlServerLibraryConfiguration : LibraryConfigurationBase, IXmlSerializable
    {
        // Type attribute to match string as defined in configuration file. 
        // Constant useful in UI.
        private const string LibraryTypeString = "SqlServer";

        /// <summary>
        /// Attribute names shared by ReadXml and WriteXml; renaming one changes the file format and
        /// old files stop loading.
        /// </summary>
        private static class XmlAttributeNames
        {
            public static string Alias = "Alias";

            public static string Type = "Type";

            public static string Server = "Server";

            public static string Database = "Database";

            public static string TrustedConnection = "TrustedConnection";

            public static string LoginID = "LoginID";

            public static string Password = "Password";
        }

        /// <summary>
        /// Root element name; also used by the XmlRoot attribute on the class, so it has to stay a
        /// compile-time constant.
        /// </summary>
        private static class XmlElementNames
        {
            public const string Library = "Library";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlServerLibraryConfiguration"/> class.
        /// </summary>
        public SqlServerLibraryConfiguration()
        {
            // Pooling is on for every instance, because all constructors chain here and ReadXml
            // never reads or writes this setting.
            ConnectionPoolingEnabled = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlServerLibraryConfiguration"/> class using credential object.
        /// Assumes that no SqlServer authentication will be required, thus the loginid and password will not be required.
        /// </summary>
        /// <param name="alias">The virtual library alias.</param>
        /// <param name="server">The SQL Server name (or server/instance).</param>
        /// <param name="database">Name of the SQL Server database.</param>
        public SqlServerLibraryConfiguration(string alias, string server, string database)
            : this()
        {
            Alias = alias;
            Server = server;
            Database = database;
            // With no login supplied, NT authentication is the only option, so LoginID and
            // Password stay null.
            TrustedConnection = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlServerLibraryConfiguration"/> class using credential object.
        /// </summary>
        /// <param name="alias">The virtual library alias.</param>
        /// <param name="server">The SQL Server name (or server/instance).</param>
        /// <param name="database">Name of the SQL Server database.</param>
        /// <param name="loginID">The name of the SQL Server login ID.</param>
        /// <param name="password">The password to the SQL Server login.</param>
        public SqlServerLibraryConfiguration(string alias, string server, string database, string loginID, string password)
            : this()
        {
            Alias = alias;
            Server = server;
            Database = database;
            // SQL Server authentication is used only when a login and password are given
            // explicitly.
            TrustedConnection = false;
            LoginID = loginID;
            Password = password;
        }

        /// <summary>
        /// Gets or sets the SQL Server instance name.
        /// E.g. SERVER_NAME; SERVER_NAME\INST_NAME.
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// Gets or sets the name of the SQL Server database.
        /// </summary>
        public string Database { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we
        /// use NT authentication and 
        /// avoid login / password.
        /// </summary>
        public bool TrustedConnection { get; set; }

        /// <summary>
        /// Gets or sets the SQL Server login ID if not using NT authentication.
        /// </summary>
        public string LoginID { get; set; }

        /// <summary>
        /// Gets or sets the SQL Server login ID password if not using NT authentication.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a SQL Server connection
        /// uses connection pooling.
        /// </summary>
        public bool ConnectionPoolingEnabled { get; set; }

        /// <summary>
        /// Returns a readable summary of the configuration that can be
        /// used in controls to inform the user.
        /// </summary>
        public override string Description
        {
            get
            {
                return string.Format(CultureInfo.InvariantCulture, "SQL Server: {0} on {1}", Database, Server);
            }
        }

        /// <summary>
        /// Returns a string that represents the type of library the object represents,
        /// as defined in the library configuration file.
        /// </summary>
        public override string LibraryType
        {
            get
            {
                return LibraryTypeString;
            }
        }

        /// <summary>
        /// Returns a String that represents the current Object.
        /// </summary>
        /// <returns>A String that represents the current Object.</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "Library Type: SQL Server, Alias: {0}, Server: {1}, Database: {2}, Trusted Connection: {3}, Login ID: {4}, Connection Pooling Enabled: {5}",
                Alias,
                Server,
                Database,
                TrustedConnection,
                LoginID,
                ConnectionPoolingEnabled);
        }

        #region IXmlSerializable Members

        /// <summary>
        /// This method is reserved and should not be used.
        /// When implementing the IXmlSerializable interface,
        /// you should return null from this method,
        /// and instead, if specifying a custom schema is required,
        /// apply the XmlSchemaProviderAttribute to the class.
        /// </summary>
        /// <returns>An XmlSchema that describes the XML representation of the object that is produced by the System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter) method and consumed by the System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader)	 method.</returns>
        public override XmlSchema GetSchema() { return null; }

        /// <summary>
        /// Parses a library configuration string and populates the class.
        /// </summary>
        /// <param name="reader">The configuration xml to parse.</param>
        public override void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            try
            {
                // Alias is optional in the XML; when the attribute is missing, any alias already
                // set on the instance is kept.
                if (reader[XmlAttributeNames.Alias] != null)
                {
                    Alias = reader[XmlAttributeNames.Alias];
                }

                Server = reader[XmlAttributeNames.Server];
                Database = reader[XmlAttributeNames.Database];
                // bool.Parse throws when the attribute is missing or is not "True" or "False"
                // (case-insensitive), so TrustedConnection is effectively required.
                TrustedConnection = bool.Parse(reader[XmlAttributeNames.TrustedConnection]);
                LoginID = reader[XmlAttributeNames.LoginID];
                Password = reader[XmlAttributeNames.Password];
                // This moves the reader past the Library element, its end tag included, so the
                // caller can go on with the next sibling.
                reader.Skip();

                // Validate is inherited. Its ConfigurationException is caught below and wrapped
                // like every other read failure.
                if (!Validate())
                {
                    throw new ConfigurationException("Library is invalid.");
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a bad boolean or failed validation, comes out as
                // SerializationException with the cause as InnerException.
                throw new SerializationException("Failed to read library configuration XML.", ex);
            }
        }

        /// <summary>
        /// Converts the object into its XML representation.
        /// </summary>
        /// <param name="writer">The System.Xml.XmlWriter stream to which the object is serialized. </param>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            try
            {
                // Attributes are written in the same names ReadXml expects; Type is written but
                // ReadXml never reads it back.
                writer.WriteAttributeString(XmlAttributeNames.Alias, Alias);
                writer.WriteAttributeString(XmlAttributeNames.Type, LibraryType);
                writer.WriteAttributeString(XmlAttributeNames.Server, Server);
                writer.WriteAttributeString(XmlAttributeNames.Database, Database);
                // Invariant culture gives "True" or "False", which bool.Parse in ReadXml can read
                // back.
                writer.WriteAttributeString(XmlAttributeNames.TrustedConnection, TrustedConnection.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString(XmlAttributeNames.LoginID, LoginID);
                // The password is stored as plain text in the attribute, just as ReadXml reads it.
                writer.WriteAttributeString(XmlAttributeNames.Password, Password);
            }
            catch (Exception ex)
            {
                throw new SerializationException("Failed to write library configuration XML.", ex);
            }
        }

        #endregion     
    }
}
