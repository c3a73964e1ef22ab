using System.Globalization;
using System.Xml;

namespace Belbedor.API.Configuration
{
    /// <summary>
    /// How many failed logins in a row lock a user out. XML form:
    /// <code>&lt;UserAccessLimiter MaxFailedAttempts="5" /&gt;</code>
    /// </summary>
    public class UserAccessLimiterConfiguration
    {
        private const string ElementName = "UserAccessLimiter";
        private const string MaxFailedAttemptsAttribute = "MaxFailedAttempts";

        public UserAccessLimiterConfiguration(int maxFailedAttempts)
        {
            MaxFailedAttempts = maxFailedAttempts;
        }

        public int MaxFailedAttempts { get; private set; }

        /// <summary>
        /// Null when there is no UserAccessLimiter element: logins are then not limited.
        /// </summary>
        public static UserAccessLimiterConfiguration CreateInstance(XmlNode node)
        {
            if (node == null)
            {
                return null;
            }
            return new UserAccessLimiterConfiguration(int.Parse(((XmlElement)node).GetAttribute(MaxFailedAttemptsAttribute), CultureInfo.InvariantCulture));
        }

        public void Save(XmlElement documentElement)
        {
            XmlElement element = documentElement[ElementName];
            if (element == null)
            {
                element = (XmlElement)documentElement.AppendChild(documentElement.OwnerDocument.CreateElement(ElementName));
            }
            element.SetAttribute(MaxFailedAttemptsAttribute, MaxFailedAttempts.ToString(CultureInfo.InvariantCulture));
        }
    }
}
