using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Belbedor.API.Exceptions;

namespace Belbedor.API.Configuration
{
    /// <summary>
    /// Represents the logging configuration for configuring the Belbedor API logging infrastructure.
    /// This type can be serialized to and deserialized from the API's XML logging configuration
    /// element.
    /// </summary>
    [XmlRoot(ElementName = "Logging")]
    public class LoggingConfiguration : IXmlSerializable
    {
        /// <summary>
        /// Both levels default to None so logging is off unless the XML sets it.
        /// </summary>
        private const string DefaultLogFolderName = "Logs";

        #region Constructors
        public LoggingConfiguration()
        {
            this.TraceLogLevel = LogLevel.None;
            this.FileLogLevel = LogLevel.None;
        }

        public LoggingConfiguration(LogLevel traceLogLevel, LogLevel fileLogLevel)
        {
            this.TraceLogLevel = traceLogLevel;
            this.FileLogLevel = fileLogLevel;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the log level to use when configuring the Belbedor API trace logging.
        /// </summary>
        public LogLevel TraceLogLevel { get; set; }

        /// <summary>
        /// Gets or sets the log level to use when configuring the Belbedor API file logging.
        /// </summary>
        public LogLevel FileLogLevel { get; set; }

        #endregion

        #region IXmlSerializable Implementation

        /// <summary>
        /// This method is reserved and always returns <c>null</c>.
        /// </summary>
        /// <returns>Always returns <c>null</c>.</returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Generates an object from its XML representation.
        /// </summary>
        /// <param name="reader">The stream from which the object is deserialized.</param>
        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            try
            {
                // Expects the TraceLog element before FileLog; FileLog is looked for only as a
                // sibling after the reader's current position.
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == XmlElementNames.Logging)
                {
                    int depth = reader.Depth;
                    if (reader.ReadToDescendant(XmlElementNames.TraceLog))
                    {
                        // A missing Level attribute gives null, which throws in ParseLogLevel and
                        // becomes a ConfigurationException.
                        this.TraceLogLevel = ParseLogLevel(reader[XmlAttributeNames.Level]);
                    }
                    if (reader.ReadToNextSibling(XmlElementNames.FileLog))
                    {
                        this.FileLogLevel = ParseLogLevel(reader[XmlAttributeNames.Level]);
                    }
                    // Climbs back to the Logging element's end tag.
                    while (reader.Depth > depth)
                    {
                        reader.Read();
                    }
                }
                // Advances past the Logging element so the outer serializer can continue reading.
                reader.Read();
            }
            catch
            {
                throw new ConfigurationException("Failed to read logging configuration XML.");
            }
        }

        /// <summary>
        /// Converts a logging configuration to its XML representation.
        /// </summary>
        /// <param name="writer">The XmlWriter stream to which the object is serialized.</param>
        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            try
            {
                // Writes only the child elements; the enclosing Logging element is written by the
                // serializer from XmlRoot.
                writer.WriteStartElement(XmlElementNames.TraceLog);
                writer.WriteStartAttribute(XmlAttributeNames.Level);
                writer.WriteValue(LogLevelToString(this.TraceLogLevel));
                writer.WriteEndAttribute();
                writer.WriteEndElement();

                writer.WriteStartElement(XmlElementNames.FileLog);
                writer.WriteStartAttribute(XmlAttributeNames.Level);
                writer.WriteValue(LogLevelToString(this.FileLogLevel));
                writer.WriteEndAttribute();
                writer.WriteEndElement();
            }
            catch
            {
                throw new ConfigurationException("Failed to write logging configuration XML.");
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Unknown values are written as "None", matching ParseLogLevel's default so round trips
        /// stay stable.
        /// </summary>
        private String LogLevelToString(LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.All:
                    return "All";
                case LogLevel.Debug:
                    return "Debug";
                case LogLevel.Error:
                    return "Error";
                case LogLevel.Fatal:
                    return "Fatal";
                case LogLevel.Info:
                    return "Info";
                case LogLevel.Warn:
                    return "Warn";
                default:
                    return "None";
            }
        }

        private LogLevel ParseLogLevel(string logLevel)
        {
            // Matching is case-insensitive; any unrecognised text turns logging off rather than
            // failing.
            switch (logLevel.ToLowerInvariant())
            {
                case "all":
                    return LogLevel.All;
                case "debug":
                    return LogLevel.Debug;
                case "error":
                    return LogLevel.Error;
                case "fatal":
                    return LogLevel.Fatal;
                case "info":
                    return LogLevel.Info;
                case "warn":
                    return LogLevel.Warn;
                default:
                    return LogLevel.None;
            }
        }

        #endregion

        #region Nested Types

        private static class XmlAttributeNames
        {
            public const String Level = "Level";
        }

        private static class XmlElementNames
        {
            public const String Logging = "Logging";
            public const String TraceLog = "TraceLog";
            public const String FileLog = "FileLog";
        }

        #endregion
    }
}
