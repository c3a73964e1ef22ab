/*
 * Wraps one-off operations on a core library database described by an API configuration object:
 * connection test, schema upgrade, version read and discovery of translation target libraries.
 * Each operation builds a Library through GetCoreLibrary, opens it read-write, does its work and
 * closes it in a finally block when it is still open. Failures in Upgrade, GetVersion and
 * GetTargetLibraryConfiguration are logged and rethrown as UnexpectedException. TestConnection
 * logs and returns false instead. Upgrade changes the static Library.ModuleType, which every
 * Library user shares, and sets it back to vManager when it finishes.
 */
namespace Belbedor.API
{
    using System;
    using System.IO;

    using BelbeDor;
    using BelbeDor.Localize;
    using Belbedor.API.Dto;
    using Belbedor.API.Exceptions;
    using Belbedor.API.Configuration;
    using BelbeDor.Data;
    using BelbeDor.Progress;
    using BelbeDor.Upgrade;
    using Belbedor.API.Security;
    using Belbedor.Framework.Logging;

    using System.Collections.Generic;

    public class LibraryUtility
    {
        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(LibraryUtility));

        /// <summary>
        /// Internal, so only code in this assembly can create an instance.
        /// </summary>
        internal LibraryUtility()
        {
        }

        /// <summary>
        /// Tests that an AIT library connection can be made.
        /// </summary>
        /// <param name="libraryConfiguration"></param>
        /// <returns></returns>
        public bool TestConnection(LibraryConfigurationBase libraryConfiguration)
        {
            if (libraryConfiguration == null)
            {
                throw new ArgumentNullException("libraryConfiguration");
            }

            // Built outside the try block, so an exception raised while building the Library
            // reaches the caller rather than becoming a false result.
            var library = GetCoreLibrary(libraryConfiguration);

            try
            {
                var isReadOnly = false;
                // When the open fails the method returns false without calling CloseLibrary.
                if (!library.OpenLibrary(ref isReadOnly))
                {
                    return false;
                }
                library.CloseLibrary(true, true);
            }
            catch (Exception ex)
            {
                // Any exception thrown while opening or closing is logged and reported as a failed
                // connection.
                _logger.Error(ex.Message, ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Upgrades the library to the newest version.
        /// </summary>
        /// <param name="libraryConfiguration"></param>
        public void Upgrade(LibraryConfigurationBase libraryConfiguration, UserCredentials userCredentials)
        {
            if (libraryConfiguration == null)
            {
                throw new ArgumentNullException("libraryConfiguration");
            }

            if (userCredentials == null)
            {
                throw new ArgumentNullException("userCredentials");
            }

            Library library = null;
            try
            {
                // The module type is switched before the Library is created and opened.
                Library.ModuleType = BelbeDor.Enums.BelbeDorModule.vAPI;
                library = GetCoreLibrary(libraryConfiguration);

                // We don't need R/O access.
                var isReadOnly = false;

                var opened = library.OpenLibrary(ref isReadOnly);
                if (!opened)
                {
                    throw new Exception("Failed to open library.");
                }

                // Login failure stops the upgrade before any admin check or schema change.
                var loggedIn = library.Login(userCredentials.Username, userCredentials.Password);
                if (!loggedIn)
                {
                    throw new Exception("Login to library failed.");
                }

                // Need to be admin to upgrade.
                if (library.CurrentUser.Supervisor == GlobalConstants.InheritBoolean.False)
                {
                    // Only a Supervisor value of exactly InheritBoolean.False is rejected; every
                    // other value passes this check.
                    throw new Exception("Only administrators can upgrade libraries.");
                }

                Items progressItems = new Items();
                Upgrader upgrader = new Upgrader(library, progressItems);
                // A false result is turned into an exception, so every failure path ends in the
                // same catch block and reaches the caller as UnexpectedException.
                bool upgraded = upgrader.UpgradeToLatestVersion();
                if (!upgraded)
                {
                    throw new Exception("Failed to upgrade library.");
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw new UnexpectedException(ex);
            }
            finally
            {
                // Runs on success and failure alike. It sets ModuleType to vManager, not to
                // whatever value it held before Upgrade ran.
                Library.ModuleType = BelbeDor.Enums.BelbeDorModule.vManager;
                // The library may be null when GetCoreLibrary threw, or closed when OpenLibrary
                // failed, so both are checked before closing.
                if (library != null && library.IsLibraryOpen)
                {
                    library.CloseLibrary(true, true);
                }
            }
        }

        /// <summary>
        /// Get the library version.
        /// </summary>
        /// <param name="libraryConfiguration"></param>
        public Version GetVersion(LibraryConfigurationBase libraryConfiguration)
        {
            if (libraryConfiguration == null)
            {
                throw new ArgumentNullException("libraryConfiguration");
            }
          
            Library library = null;
            try
            {
                library = GetCoreLibrary(libraryConfiguration);

                // We don't need R/O access.
                var isReadOnly = false;

                var opened = library.OpenLibrary(ref isReadOnly);
                if (opened)
                {
                    // System.Version parses the text and needs at least a major and a minor part.
                    // Text it cannot parse throws here, and the catch wraps that. The finally
                    // block still closes the library after this return.
                    return new Version(library.Version.ToString());
                }
                else
                {
                    throw new Exception("Failed to open library.");
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw new UnexpectedException(ex);
            }
            finally
            {
                if (library != null && library.IsLibraryOpen)
                {
                    library.CloseLibrary(true, true);
                }
            }
        }

        /// <summary>
        /// Gets the library configuration details of the translation targets for a library.
        /// </summary>
        /// <param name="sourceLibraryConfiguration"></param>
        /// <returns></returns>
        public IDictionary<int, LibraryConfigurationBase> GetTargetLibraryConfiguration(LibraryConfigurationBase sourceLibraryConfiguration)
        {
            if (sourceLibraryConfiguration == null)
            {
                throw new ArgumentNullException("sourceLibraryConfiguration");
            }

            Library library = null;
            // Filled only once the library has opened successfully. Any exception discards the
            // partial result, because the catch rethrows.
            var targets = new Dictionary<int, LibraryConfigurationBase>();
            try
            {
                library = GetCoreLibrary(sourceLibraryConfiguration);

                // We don't need R/O access.
                var isReadOnly = false;

                var opened = library.OpenLibrary(ref isReadOnly);
                if (opened)
                {
                    var coreLocalizations = new Localizations(library);
                    coreLocalizations.Load();
                    foreach (var localization in coreLocalizations.Values)
                    {
                        // Localizations with an id of 1 or less are skipped. For ids 1, 2 and 3,
                        // only 2 and 3 produce target entries.
                        if (!(localization.LocalizationID > 1))
                        {
                            continue;
                        }

                        // The target library's connection details are read through the open source
                        // library, keyed by the localization's TargetLibraryID.
                        var relatedLibrary = new RelatedLibrary(library, localization.TargetLibraryID);

                        LibraryConfigurationBase apiLibraryConfiguration = null;
                        // Jet targets map to a file path and SQL targets to server and database.
                        // Any other database type aborts the whole call with an exception naming
                        // that type.
                        if (relatedLibrary.DatabaseConnection.DatabaseType == DatabaseType.Jet)
                        {
                            var libraryConfiguration = new JetLibraryConfiguration();
                            var connectionDetails = (JETConnectionDetails)relatedLibrary.DatabaseConnection;
                            libraryConfiguration.Path = connectionDetails.DatabasePath;
                            apiLibraryConfiguration = libraryConfiguration;
                        }
                        else if (relatedLibrary.DatabaseConnection.DatabaseType == DatabaseType.SQL)
                        {
                            var libraryConfiguration = new SqlServerLibraryConfiguration();
                            var connectionDetails = (SQLConnectionDetails)relatedLibrary.DatabaseConnection;
                            libraryConfiguration.Server = connectionDetails.ServerName;
                            libraryConfiguration.Database = connectionDetails.DatabaseName;
                            libraryConfiguration.TrustedConnection = connectionDetails.TrustedConnection;
                            // The login and password are copied only for non-trusted SQL
                            // connections, the same rule GetCoreLibrary follows when it builds a
                            // Library.
                            if (!libraryConfiguration.TrustedConnection)
                            {
                                libraryConfiguration.LoginID = connectionDetails.UserName;
                                libraryConfiguration.Password = connectionDetails.UserPassword;
                            }

                            apiLibraryConfiguration = libraryConfiguration;
                        }
                        else
                        {
                            throw new Exception(string.Format("Localization database type not supported: {0}", Enum.GetName(typeof(DatabaseType), relatedLibrary.DatabaseConnection.DatabaseType)));
                        }

                        // The alias is derived from the source alias, for example source "Main"
                        // with target library 5 gives "Main_Target_5".
                        apiLibraryConfiguration.Alias = sourceLibraryConfiguration.Alias + "_Target_" + localization.TargetLibraryID.ToString();
                        // Dictionary.Add throws on a repeated TargetLibraryID. That exception is
                        // wrapped like every other failure, so two localizations that share a
                        // target make the whole call fail.
                        targets.Add(localization.TargetLibraryID, apiLibraryConfiguration);
                    }
                }
                else
                {
                    throw new Exception("Failed to open library.");
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw new UnexpectedException(ex);
            }
            finally
            {
                if (library != null && library.IsLibraryOpen)
                {
                    library.CloseLibrary(true, true);
                }
            }

            return targets;
        }

        /// <summary>
        /// Static and independent of any library instance.
        /// </summary>
        public static decimal GetSupportedLibraryVersion()
        {
            // Convert.ToDecimal(Single) keeps at most seven significant digits, so the float 6.07f
            // becomes exactly 6.07m.
            return Convert.ToDecimal(6.07f);
        }

        public static void SetModuleType(BelbeDorModule module)
        {
            // Casting between the two enum types maps members by their underlying numeric value,
            // not by name.
            Library.ModuleType = (BelbeDor.Enums.BelbeDorModule)module;
        }

        /// <summary>
        /// Callers check for null before calling this, because libraryConfiguration.GetType() would
        /// throw a NullReferenceException on null.
        /// </summary>
        internal static Library GetCoreLibrary(LibraryConfigurationBase libraryConfiguration)
        {
            var library = new Library();
            // The exact runtime type is compared, so a subclass of either configuration class
            // matches neither branch. The Library is then returned with no database settings
            // applied.
            if (libraryConfiguration.GetType() == typeof(JetLibraryConfiguration))
            {
                var jetLibraryConfiguration = (JetLibraryConfiguration)libraryConfiguration;
                library.DatabaseType = DatabaseType.Jet;
                library.Filename = jetLibraryConfiguration.Path;
            }
            else if (libraryConfiguration.GetType() == typeof(SqlServerLibraryConfiguration))
            {
                // Connection pooling is copied for SQL Server only. Jet configurations set just
                // the file path.
                var sqlLibraryConfiguration = (SqlServerLibraryConfiguration)libraryConfiguration;
                library.DatabaseType = DatabaseType.SQL;
                library.SQLServer = sqlLibraryConfiguration.Server;
                library.SQLDatabase = sqlLibraryConfiguration.Database;
                library.SQLTrusted = sqlLibraryConfiguration.TrustedConnection;
                library.SQLConnectionPoolingEnabled = sqlLibraryConfiguration.ConnectionPoolingEnabled;
                // With a trusted connection the login and password are left unset on the Library.
                if (!sqlLibraryConfiguration.TrustedConnection)
                {
                    library.SQLLoginID = sqlLibraryConfiguration.LoginID;
                    library.SQLPassword = sqlLibraryConfiguration.Password;
                }
            }

            // The Library is returned unopened. Callers must call OpenLibrary and then
            // CloseLibrary themselves.
            return library;
        }
    }
}
