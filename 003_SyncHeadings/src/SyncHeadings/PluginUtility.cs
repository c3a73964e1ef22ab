using System.IO;
using Belbedor.API.Configuration;
using BelbedorExtensibility;

namespace SyncHeadings
{
    /// <summary>
    /// Describes the library the host has open, as the API's library configuration.
    /// </summary>
    internal static class PluginUtility
    {
        /// <summary>
        /// One configuration, named after the host's library: a SQL Server library (trusted
        /// connection) when the host names a server, else a Jet library file.
        /// </summary>
        public static LibraryConfigurationList GetLibraryConfigurationList(BelbedorEventArgs args)
        {
            LibraryConfigurationBase library;
            if (!string.IsNullOrEmpty(args.SqlServer))
            {
                library = new SqlServerLibraryConfiguration(args.LibraryName, args.SqlServer, args.SqlDatabase) { TrustedConnection = true };
            }
            else
            {
                library = new JetLibraryConfiguration(args.LibraryName, args.LibraryPath);
            }
            return new LibraryConfigurationList(library);
        }

        /// <summary>
        /// The SQL Server database name, or the Jet library's file name.
        /// </summary>
        public static string GetDatabaseName(BelbedorEventArgs args)
        {
            return string.IsNullOrEmpty(args.SqlServer) ? Path.GetFileName(args.LibraryPath) : args.SqlDatabase;
        }
    }
}
