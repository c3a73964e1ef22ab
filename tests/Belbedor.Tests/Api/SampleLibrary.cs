using System;
using System.IO;
using Belbedor.API;
using Belbedor.API.Configuration;
using Belbedor.API.Dto;
using Belbedor.API.Services;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Belbedor.Tests.Api
{
    /// <summary>
    /// A copy of the sample library (root folder 1, folder "Topics" 2, administrator "admin" with
    /// password "admin", release states 4 to 7, topics 8 to 10) in a folder of its own.
    /// </summary>
    internal class SampleLibrary : IDisposable
    {
        public const string Alias = "Sample";

        public SampleLibrary()
        {
            Folder = Path.Combine(Path.GetTempPath(), "belbedor-library-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            FilePath = Path.Combine(Folder, "SampleLibrary.xml");
            System.IO.File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleLibrary.xml"), FilePath);
            Libraries = new LibraryConfigurationList(new JetLibraryConfiguration(Alias, FilePath));
        }

        public string Folder { get; private set; }
        public string FilePath { get; private set; }
        public LibraryConfigurationList Libraries { get; private set; }

        /// <summary>
        /// An in-process context logged in as the administrator.
        /// </summary>
        public ApplicationContext LoggedIn()
        {
            var context = new ApplicationContext(Libraries);
            Assert.AreEqual(LoginResult.Success, context.GetServiceInstance<Authentication>().Login(Alias, "admin", "admin").Result);
            return context;
        }

        /// <summary>
        /// Adds a row to the library file (before a context opens it): fields as name, value pairs.
        /// </summary>
        public void AddRow(string table, int id, params string[] fields)
        {
            var row = new System.Text.StringBuilder(string.Format("<Row Table=\"{0}\" Id=\"{1}\">", table, id));
            for (int i = 0; i < fields.Length; i += 2)
            {
                row.AppendFormat("<Field Name=\"{0}\">{1}</Field>", fields[i], System.Security.SecurityElement.Escape(fields[i + 1]));
            }
            string text = System.IO.File.ReadAllText(FilePath).Replace("</BelbeDorLibrary>", row + "</Row></BelbeDorLibrary>");
            System.IO.File.WriteAllText(FilePath, text);
        }

        /// <summary>
        /// Adds the author "anna" (password "anna"), who may read and write in folder 2 and create
        /// topics there, and use release state 4 (Draft).
        /// </summary>
        public void AddAuthor()
        {
            AddRow("Account", 50, "Name", "anna", "NameType", "User", "PasswordHash", "VVebVXiW0M4XZMR/7WRPmzX1i61iBnSvI/NW2A7QxQM=", "Supervisor", "False", "Author", "True", "Reviewer", "False", "Localizer", "False", "GroupMembers", "");
            AddRow("Rights", 51, "Kind", "Folder", "TargetID", "2", "AccountID", "50", "FolderRights", "22", "ObjectRights", "8");
            AddRow("Rights", 52, "Kind", "State", "TargetID", "4", "AccountID", "50", "FolderRights", "86", "ObjectRights", "0");
        }

        public ApplicationContext LoggedInAs(string user)
        {
            var context = new ApplicationContext(Libraries);
            Assert.AreEqual(LoginResult.Success, context.GetServiceInstance<Authentication>().Login(Alias, user, user).Result);
            return context;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
