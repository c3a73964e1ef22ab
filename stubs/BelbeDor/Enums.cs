// Stand-in for the closed core library (BelbeDor): its enumerations and small settings types.
// Where the API copies a value into one of its own enums, the numbers are the API's.
namespace BelbeDor.Enums
{
    /// <summary>
    /// The program a library is opened by (same numbers as the API's BelbeDorModule).
    /// </summary>
    public enum BelbeDorModule
    {
        vNone = 0,
        vEditor = 1,
        vManager = 2,
        vCloudManager = 3,
        vAPI = 4,
        vLive = 5,
        vLocalizationManager = 6,
        vReviewer = 7
    }

    public enum ReviewStatus
    {
        Pending = 0,
        NotStarted = 0,
        InProgress = 1,
        Completed = 2,
        Cancelled = 3,
        CompletedManually = 4
    }

    public enum ReviewParticipantType
    {
        mandatory = 1,
        MandatoryReviewer = 1,
        optional = 2,
        OptionalReviewer = 2,
        editor = 3,
        Editor = 3
    }

    public enum WebApplication
    {
        webReviewer = 1
    }

    public enum aitDocFileType
    {
        aedftAutoDetect = 0,
        aedftLinked = 1,
        aedftLinkedOLE = 2,
        aedftEmbedded = 3,
        aedftDefaultExt = 4,
        aedftLinkedHTTP = 5
    }

    public enum aitHelpFileType
    {
        hftAutoDetect = 0,
        hftLinked = 1,
        hftHTMLHelp = 2,
        hftLinkedOLE = 3,
        hftEmbedded = 4,
        hftLinkedHTTP = 6
    }

    public enum aitHTMLFileType
    {
        htftAutoDetect = 0,
        htftLinked = 1,
        htftWellFormed = 2,
        htftPostHTML = 3,
        htftPostURL = 4,
        htftEmbedded = 5,
        htftLinkedHTTP = 6
    }
}

namespace BelbeDor.Data
{
    public enum DatabaseType
    {
        Jet,
        SQL,
        dbSQLServer = SQL
    }
}

namespace BelbeDor.Locks
{
    public enum LockType
    {
        ReadLock,
        WriteLock
    }
}

namespace BelbeDor.Security
{
    public enum SecurityRoleFlag
    {
        Supervisor,
        Author,
        Reviewer,
        Localizer
    }
}

namespace BelbeDor.Common
{
    public enum ObjectType
    {
        Unknown
    }

    public class ValidationException : System.Exception
    {
        public ValidationException(string message)
            : base(message)
        {
        }
    }
}

namespace BelbeDor.Licensing
{
    public enum LicensedProduct
    {
        DEP_LOCALIZE,
        DEP_LIVE,
        DEP_REVIEWER
    }

    /// <summary>
    /// The licences held for a product.
    /// </summary>
    public class LicenseTokens
    {
    }

    /// <summary>
    /// No licence server answers here: no product is licensed.
    /// </summary>
    public class LicenseAllocator
    {
        public System.Collections.Generic.Dictionary<string, LicenseTokens> GetLicenseInformation()
        {
            return new System.Collections.Generic.Dictionary<string, LicenseTokens>();
        }
    }

    /// <summary>
    /// No licence server answers here: nothing is authorized.
    /// </summary>
    public class License
    {
        public bool isAuthorized(LicensedProduct product)
        {
            return false;
        }
    }
}

namespace BelbeDor.Progress
{
    /// <summary>
    /// Progress messages of a long operation.
    /// </summary>
    public class Items : System.Collections.Generic.List<string>
    {
    }
}

namespace BelbeDor.Upgrade
{
    using System;

    public class Upgrader
    {
        private readonly Library _library;
        private readonly Progress.Items _items;

        public Upgrader(Library library, Progress.Items items)
        {
            _library = library;
            _items = items;
        }

        /// <summary>
        /// Marks the library as being of the newest version; true when it is then current, as it is
        /// when there was nothing to upgrade. A library opened read-only cannot be upgraded.
        /// </summary>
        public bool UpgradeToLatestVersion()
        {
            if (_library.IsReadOnly)
            {
                throw new InvalidOperationException("The library is open read-only.");
            }
            Store store = _library.Store;
            if (store.Version == Library.CurrentVersion)
            {
                _items.Add("The library is up to date.");
                return true;
            }
            _items.Add(string.Format("Upgrading from {0} to {1}.", store.Version, Library.CurrentVersion));
            store.Version = Library.CurrentVersion;
            store.Save();
            return true;
        }
    }
}
