/*
 * Filesystem helpers for recursive copy with name filters, recursive deletion by name pattern,
 * waiting until a file can be opened exclusively, and reading a file others hold open. String
 * overloads compile each pattern as a case-insensitive Regex and hand over to the Regex overloads,
 * which do the recursion. Patterns test the entry name alone, not the path, and succeed on any
 * substring hit unless anchored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Belbedor.Framework.Util
{
    public static class FileUtil
    {
        public static void CopyDirectory(string source, string destination)
        {
            // Casts null so the call resolves to the string overload; with no filters everything
            // is copied.
            CopyDirectory(source, destination, (IEnumerable<string>)null);
        }
        public static void CopyDirectory(string source, string destination, IEnumerable<string> filters)
        {
            var regexFilters = new List<Regex>();

            if (filters != null)
            {
                foreach (var filter in filters)
                {
                    var regexFilter = new Regex(filter, RegexOptions.IgnoreCase);
                    regexFilters.Add(regexFilter);
                }
            }

            CopyDirectory(source, destination, regexFilters);
        }
        public static void CopyDirectory(string source, string destination, IEnumerable<Regex> filters)
        {
            // The trailing separator lets child paths be built by plain concatenation; an empty
            // destination throws IndexOutOfRangeException here.
            if (destination[destination.Length - 1] != Path.DirectorySeparatorChar)
            {
                destination += Path.DirectorySeparatorChar;
            }

            if (!Directory.Exists(destination)) 
                Directory.CreateDirectory(destination);
            
            // Entries include files and subdirectories, so a filter can exclude either; an
            // excluded directory is skipped with all its contents.
            string[] fileSystemEntries = Directory.GetFileSystemEntries(source);
            foreach (string fileSystemEntry in fileSystemEntries)
            {
                string fileName = Path.GetFileName(fileSystemEntry);
                bool skip = false;

                if (filters != null)
                {
                    foreach (var filter in filters)
                    {
                        // A filter "\.tmp$" passed through the string overload skips "a.TMP",
                        // since that overload adds IgnoreCase.
                        if (filter.Match(fileName).Success == true)
                        {
                            skip = true;
                            break;
                        }
                    }
                }

                if (!skip)
                {
                    if (Directory.Exists(fileSystemEntry))
                    {
                        CopyDirectory(fileSystemEntry, destination + Path.GetFileName(fileSystemEntry), filters);
                    }
                    else
                    {
                        // Overwrite is true, so existing files in the destination are replaced.
                        File.Copy(fileSystemEntry, destination + Path.GetFileName(fileSystemEntry), true);
                    }
                }
            }
        }

        public static void DeleteFiles(string source, IEnumerable<string> patterns)
        {
            var regexPatterns = new List<Regex>();

            if (patterns != null)
            {
                foreach (var pattern in patterns)
                {
                    var regexPattern = new Regex(pattern, RegexOptions.IgnoreCase);
                    regexPatterns.Add(regexPattern);
                }
            }

            DeleteFiles(source, regexPatterns);
        }

        /// <summary>
        /// The ".*" pattern matches every name, so this empties source but keeps the source
        /// directory itself.
        /// </summary>
        public static void DeleteFiles(string source)
        {
            var patterns = new List<Regex>();
            patterns.Add(new Regex(".*"));

            DeleteFiles(source, patterns);
        }

        public static void DeleteFiles(string source, IEnumerable<Regex> patterns)
        {
            // First do directories.
            foreach (var directory in Directory.GetDirectories(source))
            {
                // Depth-first: each subdirectory is cleaned with the same patterns before its
                // parent decides whether to delete it.
                DeleteFiles(directory, patterns);
            }

            string[] fileSystemEntries = Directory.GetFileSystemEntries(source);

            // Then do files and apply patterns.
            foreach (string fileSystemEntry in fileSystemEntries)
            {
                string fileName = Path.GetFileName(fileSystemEntry);
                var match = false;

                foreach (var pattern in patterns)
                {
                    if (pattern.Match(fileName).Success)
                    {
                        match = true;
                        break;
                    }
                }

                if (match)
                {
                    // A matching directory is removed with all its contents, even files that match
                    // no pattern.
                    if (Directory.Exists(fileSystemEntry))
                    {
                        Directory.Delete(fileSystemEntry, true);
                    }
                    else
                    {
                        File.Delete(fileSystemEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Polls by opening with FileShare.None, which fails while another handle is open; a
        /// missing file fails at once, other IO errors retry until timeout.
        /// </summary>
        public static void WaitForReadAccess(string fileName, TimeSpan pollInterval, TimeSpan timeout)
        {
            var startTime = DateTime.Now;
            var iterTime = new TimeSpan(0);

            while (true)
            {
                try
                {
                    // Elapsed time is taken before the open attempt; with a 1 s timeout and 300 ms
                    // polls, tries start near 0, 300, 600, 900 and 1200 ms, and only the one near
                    // 1200 ms throws on failure.
                    iterTime = DateTime.Now.Subtract(startTime);
                    var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
                    fs.Close();
                    break;
                }
                catch (FileNotFoundException)
                {
                    // Must precede the IOException handler, since FileNotFoundException derives
                    // from IOException and would otherwise be retried.
                    throw;
                }
                catch (IOException)
                {
                    if (iterTime.TotalMilliseconds > timeout.TotalMilliseconds)
                    {
                        throw new FileLoadException(string.Format("Timeout waiting for access to file \"{0}\".", fileName));
                    }

                    Thread.Sleep(pollInterval);
                }
            }
        }

        /// <summary>
        /// Opens with FileShare.ReadWrite so others may hold the file open for reading or writing;
        /// a missing file gives an empty string.
        /// </summary>
        public static string ReadAllTextIgnoreLocks(string fileName)
        {
            var stringBuilder = new StringBuilder();

            if (File.Exists(fileName))
            {
                using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (var streamReader = new StreamReader(fileStream))
                    {
                        while (!streamReader.EndOfStream)
                        {
                            // AppendLine turns every line ending into Environment.NewLine and adds
                            // one after the last line even if the file lacked it.
                            stringBuilder.AppendLine(streamReader.ReadLine());
                        }
                    }
                }
            }

            return stringBuilder.ToString();
        }
    }
}
