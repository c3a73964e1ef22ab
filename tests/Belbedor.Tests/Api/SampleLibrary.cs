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

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
