// Stand-in for the closed core library (BelbeDor): localizations (target libraries of a
// translation) and translation jobs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using BelbeDor.Data;

namespace BelbeDor.Localize
{
    public enum LocType
    {
        ltLocLibrary
    }

    public class Localization : StoredItem
    {
        internal const string LocalizationTable = "Localization";

        internal Localization(Library library)
            : base(library)
        {
        }

        /// <summary>
        /// Loads the localization; an unknown id leaves LocalizationID 0.
        /// </summary>
        public Localization(Library library, LocType type, int localizationId)
            : base(library)
        {
            if (!LoadRow(localizationId))
            {
                LocalizationID = 0;
            }
        }

        internal override string TableName { get { return LocalizationTable; } }

        internal override int Id { get { return LocalizationID; } set { LocalizationID = value; } }

        public int LocalizationID { get; set; }
        public string LocGUID { get; set; }
        public string Abbreviation { get; set; }
        public string Description { get; set; }
        public int TargetLibraryID { get; set; }
        public string TargetLibraryName { get; set; }
    }

    public class Localizations : Dictionary<int, Localization>
    {
        private readonly Library _library;

        public Localizations(Library library)
        {
            _library = library;
        }

        public void Load()
        {
            Clear();
            foreach (Localization localization in StoredItem.LoadAll(_library, () => new Localization(_library)))
            {
                Add(localization.LocalizationID, localization);
            }
        }
    }

    /// <summary>
    /// Status: New 0, ExportedForTranslation 1, ImportedFromTranslation 2, ReadyForTranslation 3,
    /// ReadyForImport 4.
    /// </summary>
    public class TranslationJob : StoredItem
    {
        internal const string JobTable = "TranslationJob";

        public TranslationJob(Library library)
            : base(library)
        {
            ObjectIds = new List<int>();
        }

        internal override string TableName { get { return JobTable; } }

        internal override int Id { get { return JobID; } set { JobID = value; } }

        public int JobID { get; set; }
        public string GUID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int LocalizationID { get; set; }
        public int Status { get; set; }
        public List<int> ObjectIds { get; set; }

        /// <summary>
        /// The folder exports are written to: the library's Translation folder.
        /// </summary>
        public string XMLFolder
        {
            get { return System.IO.Path.Combine(Library.Path, "Translation"); }
        }

        /// <summary>
        /// Loads the job; an unknown id leaves JobID 0.
        /// </summary>
        public void Load(ref int jobId)
        {
            if (!LoadRow(jobId))
            {
                JobID = 0;
            }
        }

        public bool isReadyToExport()
        {
            return Status == 3;
        }

        public bool isInProgress()
        {
            return Status == 1 || Status == 4;
        }

        public void delete()
        {
            DeleteRow();
        }

        /// <summary>
        /// Writes the job's objects to XMLFolder\Name.xml and marks the job exported.
        /// </summary>
        public void ExportAsXML(Library library, bool showProgress)
        {
            var relations = new Relations(library);
            foreach (int objectId in ObjectIds)
            {
                Relation relation = library.FindRelation(objectId);
                if (relation != null)
                {
                    relations.Add(relation);
                }
            }
            var export = new XmlObjectStoreImportExport.XMLExport(library) { Objects = relations };
            export.Export(showProgress);
            Directory.CreateDirectory(XMLFolder);
            System.IO.File.WriteAllText(System.IO.Path.Combine(XMLFolder, Name + ".xml"), export.ExportedXml);
            Status = 1;
            SaveRow();
        }
    }

    public class LocalizationManager
    {
        private readonly Library _library;

        internal LocalizationManager(Library library)
        {
            _library = library;
        }

        public Dictionary<Guid, TranslationJob> TranslationJobs
        {
            get { return StoredItem.LoadAll(_library, () => new TranslationJob(_library)).ToDictionary(j => new Guid(j.GUID)); }
        }
    }

    public class DatabaseConnection
    {
        public DatabaseType DatabaseType { get; internal set; }
    }

    public class JETConnectionDetails : DatabaseConnection
    {
        public string DatabasePath { get; internal set; }
    }

    public class SQLConnectionDetails : DatabaseConnection
    {
        public string ServerName { get; internal set; }
        public string DatabaseName { get; internal set; }
        public bool TrustedConnection { get; internal set; }
        public string UserName { get; internal set; }
        public string UserPassword { get; internal set; }
    }

    /// <summary>
    /// A translation target library and how to reach it.
    /// </summary>
    public class RelatedLibrary
    {
        public RelatedLibrary(Library library, int targetLibraryId)
        {
            Row row = library.Store.Get("TargetLibrary", targetLibraryId);
            if (row == null)
            {
                throw new ArgumentException(string.Format("Target library {0} does not exist.", targetLibraryId));
            }
            if (row.Get<DatabaseType>("DatabaseType") == DatabaseType.SQL)
            {
                DatabaseConnection = new SQLConnectionDetails
                {
                    DatabaseType = DatabaseType.SQL,
                    ServerName = row["ServerName"],
                    DatabaseName = row["DatabaseName"],
                    TrustedConnection = row.Get<bool>("TrustedConnection"),
                    UserName = row["UserName"],
                    UserPassword = row["UserPassword"]
                };
            }
            else
            {
                DatabaseConnection = new JETConnectionDetails { DatabaseType = DatabaseType.Jet, DatabasePath = row["DatabasePath"] };
            }
        }

        public DatabaseConnection DatabaseConnection { get; private set; }
    }
}
