/*
 * Holds the credentials for one library login: library alias, domain, username, password,
 * authentication type and module. They can be turned into an encrypted, separator-joined token and
 * rebuilt from it, or written to and read from XML attributes through IXmlSerializable. Both forms
 * store the type as a one-letter code and the module as its number. Properties have private
 * setters, so values come only from the constructors, the token parser or ReadXml.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Belbedor.Framework.Logging;
using Belbedor.Framework.Util;

namespace Belbedor.API.Security
{
    [XmlRoot(ElementName = "UserCredentials")]
    public class UserCredentials : IXmlSerializable
    {
        /// <summary>
        /// Records token decryption failures before they are rethrown.
        /// </summary>
        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(UserCredentials));

        /// <summary>
        /// Separates the six token fields; a password may itself contain it, and the parser handles
        /// that case.
        /// </summary>
        private const char AUTH_TOKEN_SEPARATOR = '|';

        private static class XmlElementNames
        {
            #region Element Names

            public const string UserCredentials = "UserCredentials";

            #endregion
        }

        private static class XmlAttributeNames
        {
            #region Attribute Names

            public const string LibraryAlias = "LibraryAlias";
            public const string Domain = "Domain";
            public const string Username = "Username";
            public const string Password = "Password";
            public const string AuthenticationType = "AuthenticationType";
            public const string Module = "Module";

            #endregion
        }

        #region Constructor

        /// <summary>
        /// Defaults are empty strings, Basic authentication and the Editor module, which the
        /// chained constructors and ReadXml keep for any value they don't set.
        /// </summary>
        public UserCredentials()
        {
            this.LibraryAlias = string.Empty;
            this.Domain = string.Empty;
            this.Username = string.Empty;
            this.Password = string.Empty;
            this.AuthenticationType = AuthenticationType.Basic;
            this.ModuleType = Dto.BelbeDorModule.Editor;
        }

        /// <summary>
        /// Username, password and domain stay empty; only the alias, integrated type and module are
        /// set.
        /// </summary>
        public UserCredentials(string libraryAlias, Dto.BelbeDorModule moduleType)
            : this()
        {
            // Credentials for use with Active Directory
            this.LibraryAlias = libraryAlias;
            this.AuthenticationType = AuthenticationType.IntegratedActiveDirectory;
            this.ModuleType = moduleType;
        }

        /// <summary>
        /// Keeps the Basic type and Editor module from the parameterless constructor.
        /// </summary>
        public UserCredentials(string libraryAlias, string username, string password)
            : this()
        {
            // Default credentials for use with authentication type: "Basic"
            this.LibraryAlias = libraryAlias;
            this.Username = username;
            this.Password = password;
        }

        public UserCredentials(string libraryAlias, string username, string password, AuthenticationType authenticationType)
            : this()
        {
            // Credentials for use with either authentication types: "Basic" or "IntegratedActiveDirectory"
            this.LibraryAlias = libraryAlias;
            this.Username = username;
            this.Password = password;
            this.AuthenticationType = authenticationType;
        }

        /// <summary>
        /// The module stays Editor.
        /// </summary>
        public UserCredentials(string libraryAlias, string domain, string username, string password, AuthenticationType authenticationType)
            : this()
        {
            // Credentials for use with authentication type: "RemoteActiveDirectory"
            this.LibraryAlias = libraryAlias;
            this.Domain = domain;
            this.Username = username;
            this.Password = password;
            this.AuthenticationType = authenticationType;
        }

        public UserCredentials(string libraryAlias, string domain, string username, string password, AuthenticationType authenticationType, Dto.BelbeDorModule moduleType)
            : this()
        {
            // Credentials for use with authentication type: "RemoteActiveDirectory"
            this.LibraryAlias = libraryAlias;
            this.Domain = domain;
            this.Username = username;
            this.Password = password;
            this.AuthenticationType = authenticationType;
            this.ModuleType = moduleType;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor: the token parser either sets all six
        /// properties or throws FormatException.
        /// </summary>
        public UserCredentials(string authToken, string encryptKey)
        {
            // Creates credentials from authentication token
            SetCredentialsFromAuthToken(this, authToken, encryptKey);
        }

        #endregion

        #region Properties

        public string LibraryAlias { get; private set; }
        public string Domain { get; private set; }
        public string Username { get; private set; }
        public string Password { get; private set; }
        public AuthenticationType AuthenticationType { get; private set; }
        public Dto.BelbeDorModule ModuleType { get; private set; }

        #endregion

        /// <summary>
        /// Token layout: alias|domain|user|password|type letter|module number. For example,
        /// "lib||bob|pw|b|1". A password holding the separator is joined back when the token is
        /// parsed, as the type and module are always the last two fields.
        /// </summary>
        public string GetAuthToken(string encryptKey)
        {
            var authString = LibraryAlias + AUTH_TOKEN_SEPARATOR;
            authString += Domain + AUTH_TOKEN_SEPARATOR;
            authString += Username + AUTH_TOKEN_SEPARATOR;
            authString += Password + AUTH_TOKEN_SEPARATOR;
            // Throws ArgumentOutOfRangeException for a type without a letter code, before anything
            // is encrypted.
            authString += GetStringForAuthenticationType(AuthenticationType) + AUTH_TOKEN_SEPARATOR;
            authString += ((int)ModuleType).ToString(CultureInfo.InvariantCulture);

            // The same key must be passed to the token constructor to read this string back.
            return CryptoUtil.Encrypt(authString, encryptKey);
        }

        /// <summary>
        /// Decrypts and splits the token, then normalizes it to six fields: first rejoining a split
        /// password, then adding a missing domain, then a missing module. Worked through:
        /// 'lib||bob|p|w|b|1' splits into 7 fields; GetRange(3, 2) joins 'p|w' into field 3 and
        /// RemoveRange(4, 1) drops the leftover 'w'.
        /// </summary>
        private static void SetCredentialsFromAuthToken(UserCredentials userCredentials, string authToken, string encryptKey)
        {
            string decryptedToken;
            List<string> fields;

            try
            {
                decryptedToken = CryptoUtil.Decrypt(authToken, encryptKey);
                fields = new List<string>(decryptedToken.Split(AUTH_TOKEN_SEPARATOR));
                // More than 6 fields: the password held the separator.
                if (fields.Count > 6)
                {
                    fields[3] = string.Join(AUTH_TOKEN_SEPARATOR.ToString(), fields.GetRange(3, fields.Count - 5));
                    fields.RemoveRange(4, fields.Count - 6);
                }
                // A 4-field token has no domain, so an empty one is inserted at index 1. The next
                // step then adds the module, so 'lib|bob|pw|b' becomes 'lib||bob|pw|b|1'.
                if (fields.Count == 4)
                {
                    fields.Insert(1, string.Empty);
                }
                // A 5-field token has no module, so it defaults to 1, which is Editor in
                // BelbeDorModule.
                if (fields.Count == 5)
                {
                    fields.Add(1.ToString(CultureInfo.InvariantCulture));
                }

                userCredentials.LibraryAlias = fields[0];
                userCredentials.Domain = fields[1];
                userCredentials.Username = fields[2];
                userCredentials.Password = fields[3];
                // An unknown type letter or a non-numeric module throws here and is reported as
                // FormatException below; the module cast itself accepts numbers that have no
                // defined member.
                userCredentials.AuthenticationType = ParseAuthenticationType(fields[4]);
                userCredentials.ModuleType = (Dto.BelbeDorModule)int.Parse(fields[5]);
            }
            catch (Exception ex)
            {
                // Every failure, including a failed decryption or fewer than four fields (index
                // out of range), is logged and rethrown as FormatException with the caught
                // exception as inner exception.
                var error = "Authentication token couldn't be decrypted.";
                _logger.Error(error, ex);

                throw new FormatException(error, ex);
            }
        }

        /// <summary>
        /// Maps each type to the one-letter code used in tokens and XML; ParseAuthenticationType is
        /// its inverse, and both throw for anything else.
        /// </summary>
        private static string GetStringForAuthenticationType(AuthenticationType authenticationType)
        {
            switch (authenticationType)
            {
                case AuthenticationType.Basic:
                    return "b";
                case AuthenticationType.IntegratedActiveDirectory:
                    return "i";
                case AuthenticationType.RemoteActiveDirectory:
                    return "r";
                default:
                    throw new ArgumentOutOfRangeException("authenticationType");
            }
        }

        /// <summary>
        /// Codes are case-sensitive, and a null string also falls to the default branch and throws.
        /// </summary>
        private static AuthenticationType ParseAuthenticationType(string authenticationType)
        {
            switch (authenticationType)
            {
                case "b":
                    return AuthenticationType.Basic;
                case "i":
                    return AuthenticationType.IntegratedActiveDirectory;
                case "r":
                    return AuthenticationType.RemoteActiveDirectory;
                default:
                    throw new ArgumentOutOfRangeException("authenticationType");
            }
        }

        /// <summary>
        /// Masks a non-empty password with asterisks and shows an empty one as empty; the domain is
        /// not included.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "User Credentials, Library Alias: {0}, Username: {1}, Password: {2}, Authentication Type: {3}, Module: {4}",
                                 LibraryAlias, Username, string.IsNullOrEmpty(Password) ? string.Empty : "********", Enum.GetName(typeof(AuthenticationType), AuthenticationType), Enum.GetName(typeof(Dto.BelbeDorModule), ModuleType));
        }

        /// <summary>
        /// Two UserCredentials are equal when all six properties match, with ordinal string
        /// comparison. For any other object, including a subclass instance, object.Equals decides,
        /// which is reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null && obj.GetType() == typeof(UserCredentials))
            {
                var comparee = (UserCredentials)obj;
                return (LibraryAlias == comparee.LibraryAlias && Domain == comparee.Domain && Username == comparee.Username && Password == comparee.Password && AuthenticationType == comparee.AuthenticationType && ModuleType == comparee.ModuleType);
            }

            return base.Equals(obj);
        }

        #region IXmlSerializable Members

        /// <summary>
        /// No schema is supplied, which IXmlSerializable allows.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads all values from attributes of the current element; a missing attribute gives null
        /// for the strings, and a missing or unknown AuthenticationType throws. An absent or empty
        /// Module keeps the current module, which is Editor after the parameterless constructor.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            try
            {
                this.LibraryAlias = reader[XmlAttributeNames.LibraryAlias];
                this.Domain = reader[XmlAttributeNames.Domain];
                this.Username = reader[XmlAttributeNames.Username];
                this.Password = reader[XmlAttributeNames.Password];
                this.AuthenticationType = ParseAuthenticationType(reader[XmlAttributeNames.AuthenticationType]);

                var moduleTypeAttribute = reader[XmlAttributeNames.Module];
                if (!string.IsNullOrEmpty(moduleTypeAttribute))
                {
                    this.ModuleType = (Dto.BelbeDorModule)int.Parse(moduleTypeAttribute);
                }

                // Moves the reader one node past the element whose attributes were consumed.
                reader.Read();
            }
            catch (Exception ex)
            {
                // Any read error, including a bad type code or module number, becomes a
                // SerializationException with the cause as inner exception.
                throw new SerializationException("Failed to read user credentials XML.", ex);
            }
        }

        /// <summary>
        /// Writes the same six values as attributes, with the type as its letter and the module as
        /// an invariant-culture number, matching what ReadXml parses; the password is written as
        /// given.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            try
            {
                writer.WriteAttributeString(XmlAttributeNames.LibraryAlias, LibraryAlias);
                writer.WriteAttributeString(XmlAttributeNames.Domain, Domain);
                writer.WriteAttributeString(XmlAttributeNames.Username, Username);
                writer.WriteAttributeString(XmlAttributeNames.Password, Password);
                writer.WriteAttributeString(XmlAttributeNames.AuthenticationType, GetStringForAuthenticationType(AuthenticationType));
                writer.WriteAttributeString(XmlAttributeNames.Module, ((int)ModuleType).ToString(CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                throw new SerializationException("Failed to write user credentials XML.", ex);
            }
        }

        #endregion
    }
}
