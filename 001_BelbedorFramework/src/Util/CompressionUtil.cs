/*
 * Wraps SharpZipLib and System.IO.Compression for four jobs: zipping one file or a whole folder,
 * unpacking a ZIP into a directory, gzipping a string in memory, and checking whether the current
 * HTTP request accepts gzip. The methods share no state and can be called in any order. Missing
 * inputs for the zip methods throw the standard file or directory exceptions before any output is
 * created.
 */
using System;
using System.Text;
using System.Web;
using System.IO;

using ICSharpCode.SharpZipLib.Zip;

namespace Belbedor.Framework.Util
{
    /// <summary>
    /// Zips files and folders, unzips archives and gzips strings.
    /// </summary>
    public static class CompressionUtil
    {
        /// <summary>
        /// SharpZipLib takes levels from 0 (store only) to 9 (smallest output).
        /// </summary>
        private const int ZipCompressionLevel = 7;

        /// <summary>
        /// Wraps the given path into a ZIP file in the destination.
        /// </summary>
        public static void ZipFile(string path, string destination)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("File to compress not found.", path);

            using (ZipOutputStream stream = new ZipOutputStream(File.Create(destination)))
            {
                stream.SetLevel(ZipCompressionLevel);
                stream.SetComment(string.Empty);

                var fileStream = File.OpenRead(path);
                // The whole file is read into memory, and the entry size is set from the buffer
                // before PutNextEntry.
                byte[] buffer = new byte[fileStream.Length];
                fileStream.Read(buffer, 0, buffer.Length);
                fileStream.Close();

                // Only the file name is stored, so the archive holds one entry with no folder
                // path.
                ZipEntry entry = new ZipEntry(Path.GetFileName(path));
                entry.Size = buffer.Length;

                stream.PutNextEntry(entry);
                stream.Write(buffer, 0, buffer.Length);
                stream.Finish();
            }
        }

        /// <summary>
        /// Zips a folder to a file.
        /// </summary>
        public static void ZipFolder(string path, string destination)
        {
            ZipFolder(path, destination, string.Empty);
        }

        /// <summary>
        /// Zips a folder to a file with a file filter.
        /// </summary>
        public static void ZipFolder(string path, string destination, string fileFilter)
        {
            if (!Directory.Exists(path))
                throw new DirectoryNotFoundException(string.Format("Directory to compress not found: \"{0}\".", path));

            var destDirectory = Directory.GetParent(destination).FullName; //destDirectory might be a subdirectory of path
            var fastZip = new FastZip();

            // The case-insensitive comparison catches the case where the archive would be written
            // inside the folder being zipped. For path C:\data and destination C:\data\out.zip,
            // the zip is built as C:\out.zip and then moved into C:\data, so it never contains
            // itself. Paths that differ only by a trailing slash take the else branch.
            if (string.Compare(destDirectory, path, true) == 0)
            {
                string destFileName = Path.GetFileName(destination);
                //move up destDirectory before zipping so destination can be a subdirectory
                fastZip.CreateZip(Directory.GetParent(destDirectory).FullName + "\\" + destFileName, path, true, fileFilter);
                File.Move(Directory.GetParent(destDirectory).FullName + "\\" + destFileName, path + "\\" + destFileName);
            }
            else
            {
                // The true argument zips subfolders recursively; an empty filter comes from the
                // two-argument overload.
                fastZip.CreateZip(destination, path, true, fileFilter);
            }
        }

        /// <summary>
        /// Unzips the given ZIP.
        /// </summary>
        public static void UnzipFile(string zipPath, string unzipPath)
        {
            if (!Directory.Exists(unzipPath))
                Directory.CreateDirectory(unzipPath);

            using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipPath)))
            {
                ZipEntry entry;
                while ((entry = s.GetNextEntry()) != null)
                {
                    string directoryName = Path.GetDirectoryName(entry.Name);
                    string fileName = Path.GetFileName(entry.Name);

                    // Folders are created from each entry's path before its file is written, and
                    // an entry with an empty file name only creates its folder.
                    if (!string.IsNullOrEmpty(directoryName))
                    {
                        Directory.CreateDirectory(Path.Combine(unzipPath, directoryName));
                    }

                    if (!string.IsNullOrEmpty(fileName))
                    {
                        string outputPath = Path.Combine(unzipPath, entry.Name);
                        using (FileStream streamWriter = File.Create(outputPath))
                        {
                            int size = 0;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                // The entry is copied in 2048-byte chunks until Read returns 0,
                                // which marks the end of the current entry.
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        // The extracted file gets the timestamp stored in the archive rather than
                        // the extraction time.
                        File.SetLastWriteTime(outputPath, entry.DateTime);
                    }
                }
            }
        }
        
        /// <summary>
        /// Serializes the given string into a byte array then compresses it.
        /// </summary>
        public static byte[] GZipString(string source)
        {
            MemoryStream memStream  = new MemoryStream();

            System.IO.Compression.GZipStream gZip = new System.IO.Compression.GZipStream(memStream, System.IO.Compression.CompressionMode.Compress);
            // The text is encoded as UTF-8 without a byte-order mark.
            byte[] buffer = Encoding.UTF8.GetBytes(source.ToCharArray(), 0, source.Length);
            gZip.Write(buffer, 0, buffer.Length);//write it in gzip
            // Closing the GZipStream writes the final compressed block; memStream.ToArray still
            // works afterwards, even though the MemoryStream is closed too.
            gZip.Close();

            return memStream.ToArray();
        }

        /// <summary>
        /// Checks whether the request supports GZip Encoding.
        /// </summary>
        public static bool IsGZipSupportedByRequest()
        {
            // This needs a live HttpContext, so it can only be called while a web request is being
            // handled.
            string encodingsAccepted = HttpContext.Current.Request.Headers["Accept-Encoding"];

            if (!string.IsNullOrEmpty(encodingsAccepted))
            {
                // A plain substring test, so any header that mentions "gzip", even with "q=0",
                // returns true.
                if (encodingsAccepted.Contains("gzip"))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
