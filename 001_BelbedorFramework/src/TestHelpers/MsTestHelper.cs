using System;
using System.IO;

using Microsoft.VisualStudio.TestTools.UnitTesting;

using Belbedor.Framework.Util;

namespace Belbedor.Framework.TestHelpers
{
    public static class MsTestHelper
    {
        /// <summary>
        /// Fixes the base directory of the application domain as it executes a test when run in a .NET 4 environment with Unit Test
        /// Framework (to search for the specified resources folder relative to the "BaseDirectory" folder).
        /// </summary>
        /// <remarks>
        /// For .NET 4 the main application window can no longer be hosted in a separate appdomain using ExecutionContext, even for tests. So...
        /// 
        /// - Simple: put all the resource directories and files directly in the bin folder so they're present under ... bin/Debug or whatever.
        /// - Better: put the resources in a sensibly categorised directory so they can be copied to the output directory recursively.
        /// - Best: Switch to NUnit.
        /// </remarks>
        public static void FixBaseDirectory(string resourcesFolderName)
        {
            // The folder is resolved against the current directory, not the base directory. If the
            // folder does not exist, nothing changes.
            string newBaseDir = Path.Combine(Environment.CurrentDirectory, resourcesFolderName);
            if (Directory.Exists(newBaseDir))
                AppDomain.CurrentDomain.SetData("APPBASE", newBaseDir);
        }

        public static void FixBaseDirectory()
        {
            FixBaseDirectory("TestResources");
        }

        public delegate void ExceptionThrowDelegate();

        /// <summary>
        /// Only an exact type match is returned; derived and unrelated exceptions are rethrown. If
        /// nothing is thrown, the test fails.
        /// </summary>
        public static T AssertExceptionThrown<T>(ExceptionThrowDelegate delegateToCall) where T : Exception
        {
            try
            {
                delegateToCall();
            }
            catch (Exception ex)
            {
                if (ex.GetType() == typeof(T))
                    return (T)ex;
                else
                    throw ex;
            }
            Assert.Fail("No exception thrown.");
            // Assert.Fail throws, so this line never runs; it only satisfies the compiler.
            return null;
        }
    }
}
