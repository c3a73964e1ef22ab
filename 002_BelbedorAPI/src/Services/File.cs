/*
 * WCF file service, run as one shared instance, that reads and writes the library's file objects.
 * Get, Create and Update map between the API File DTO and the library File object through
 * DtoFactory and CoreObjectFactory, checking permissions against the object's folder and state.
 * The four content getters differ only in the flags they pass to GetContentInner, which finds
 * where content lives for the requested output (embedded bytes, a linked path or a linked URL),
 * opens it, and returns it as bytes either directly or after LeadToolFunctions.CreatePreviewImage
 * converts or resizes it. Each IFile method validates the call before its try block and routes
 * failures through WrapException.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Web.Hosting;
using Belbedor.API.Business;
using Belbedor.API.Server;
using BelbeDor;
using BelbeDor.Enums;

namespace Belbedor.API.Services
{
    /// <summary>
    /// Single instance mode means one object serves all calls; the class keeps no per-call state in
    /// fields.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    [APIService(Address = "File", Contract = typeof(IFile))]
    public class File : ServiceBase, IFile
    {
        #region Ctor

        /// <summary>
        /// Sets the LeadTools binaries folder from the directory of the application base directory,
        /// joined with bin\Leadtools when hosted by ASP.NET and with Leadtools otherwise.
        /// </summary>
        public File()
        {
            string currentdir = AppDomain.CurrentDomain.BaseDirectory;
            if (HostingEnvironment.IsHosted)
            {
                //Web server
                BelbeDor.LeadToolFunctions.SetBinPath(Path.GetDirectoryName(currentdir) + "\\bin\\Leadtools");
            }
            else
            {
                BelbeDor.LeadToolFunctions.SetBinPath(Path.GetDirectoryName(currentdir) + "\\Leadtools");
            }
        }

        #endregion

        #region IFile Members

        public Belbedor.API.Dto.File Get(int objectId)
        {
            // Validation runs outside the try, so its exceptions are not passed through
            // WrapException.
            ValidateMethodCall(AccessType.Read);

            try
            {
                BelbeDor.File file = new BelbeDor.File(Library, objectId);
                EnsurePermissions(file.FolderID, file.StateID, Belbedor.API.Dto.Permission.Read);
                return DtoFactory.CreateFile(file);
            }
            catch (BelbeDor.ObjectNotExist)
            {
                // A missing object becomes IdentifierException for the requested id instead of a
                // wrapped generic error.
                throw new Belbedor.API.Exceptions.IdentifierException(objectId);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public Belbedor.API.Dto.File Create(Belbedor.API.Dto.File file)
        {
            ValidateMethodCall(AccessType.Write);

            try
            {
                // Create permissions are checked before the id and guid checks below.
                EnsureObjectCreatePermissions(file);

                // id
                if (file.ObjectId > 0)
                {
                    // A positive ObjectId must not already exist, while zero or below skips the
                    // check; a non-empty Guid must not already exist either. An
                    // IdentifierException thrown here still reaches the catch below and
                    // WrapException.
                    if (GetServiceInstance<ObjectCommon>().CheckExists(file.ObjectId))
                        throw new Belbedor.API.Exceptions.IdentifierException(file.ObjectId);
                }

                // guid
                if ((file.Guid != Guid.Empty) && GetServiceInstance<ObjectCommon>().CheckExistsByGuid(file.Guid))
                    throw new Belbedor.API.Exceptions.IdentifierException(file.Guid);


                // create file object
                BelbeDor.File afile = new BelbeDor.File(Library);

                // set properties
                CoreObjectFactory.SetFileProperties(afile, file, true);

                // The template is applied after the DTO properties are set and before Commit; a
                // BasedOnId of zero or below means no template.
                if (file.BasedOnId > 0)
                    afile.ApplyTemplate(file.BasedOnId);

                // commit
                afile.Commit();

                return DtoFactory.CreateFile(afile);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        // update
        public void Update(Belbedor.API.Dto.File file)
        {
            ValidateMethodCall(AccessType.Write);

            try
            {
                // The locker is disposed on leaving the using block, even when an exception is
                // thrown, so it spans load, permission check, change and Commit.
                using (new ImplicitObjectLocker(this, file.ObjectId))
                {
                    BelbeDor.File afile = new BelbeDor.File(Library, file.ObjectId);
                    EnsurePermissions(afile.FolderID, afile.StateID, Belbedor.API.Dto.Permission.Write);
                    // Create passes true as the last argument where this passes false; otherwise
                    // the DTO is applied the same way.
                    CoreObjectFactory.SetFileProperties(afile, file, false);

                    // The template is applied only when the DTO's BasedOnId differs from the
                    // stored BasedOn: stored 5 with DTO 5 skips it, while DTO 7 applies template
                    // 7.
                    if (afile.BasedOn != file.BasedOnId)
                        afile.ApplyTemplate(file.BasedOnId);

                    // commit
                    afile.Commit();
                }
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// No conversion and width and height of 0, so the stored content is returned as it is.
        /// </summary>
        public byte[] GetSourceContent(int fileId, Belbedor.API.Dto.OutputType output)
        {
            // ValidatePermissions 
            ValidateMethodCall(AccessType.Read);

            try
            {
                return GetContentInner(fileId, output, false, 0, 0);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Resizing happens only when both width and height are positive; otherwise the raw bytes
        /// are returned unchanged.
        /// </summary>
        public byte[] GetSourceContentResized(int fileId, Belbedor.API.Dto.OutputType output, int width, int height)
        {
            // ValidatePermissions 
            ValidateMethodCall(AccessType.Read);

            try
            {
                return GetContentInner(fileId, output, false, width, height);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// isConvert true always sends the bytes through CreatePreviewImage with the file's
        /// embedded extension, at original size.
        /// </summary>
        public byte[] GetConvertedContent(int fileId, Belbedor.API.Dto.OutputType output)
        {
            // ValidatePermissions 
            ValidateMethodCall(AccessType.Read);

            try
            {
                return GetContentInner(fileId, output, true, 0, 0);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public byte[] GetConvertedContentResized(int fileId, Belbedor.API.Dto.OutputType output, int width, int height )
        {
            // ValidatePermissions 
            ValidateMethodCall(AccessType.Read);

            try
            {
                return GetContentInner(fileId, output, true, width, height);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public void SetSourceContent(int fileId, byte[] content, string fileExtension)
        {
            ValidateMethodCall(AccessType.Write);

            try
            {
                using (new ImplicitObjectLocker(this, fileId))
                {
                    BelbeDor.File file = new BelbeDor.File(Library, fileId);
                    EnsurePermissions(file.FolderID, file.StateID, Belbedor.API.Dto.Permission.Write);
                    // Replaces the embedded bytes and extension; which content an output later
                    // returns still depends on that output's file type, which this method does not
                    // change.
                    file.EmbeddedPicture = content;
                    file.EmbeddedPictureExt = fileExtension;
                    file.Commit();
                }
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        #endregion

        #region Content

        /// <summary>
        /// Where content for one output lives, as chosen by GetContentTypeForOutput.
        /// </summary>
        enum FileContentType
        {
            Embedded = 1,
            LinkedPath = 2,
            LinkedUrl = 3
        }

        /// <summary>
        /// The existence check requires object type File, so an id belonging to another kind of
        /// object also gives IdentifierException; read permission is checked next.
        /// </summary>
        private byte[] GetContentInner(int fileId, Belbedor.API.Dto.OutputType output, bool isConvert, int width, int height)
        {
            var objCommon = GetServiceInstance<ObjectCommon>();
            var result = objCommon.CheckExistsWithObjectType(fileId, Belbedor.API.Dto.ObjectType.File);
            if (!result)
                throw new Belbedor.API.Exceptions.IdentifierException(fileId);

            BelbeDor.File file = new BelbeDor.File(Library, fileId);
            EnsurePermissions(file.FolderID, file.StateID, Belbedor.API.Dto.Permission.Read);
            // The opened stream is disposed at the end of the using block whichever branch
            // returns.
            using (var stream = GetContentForOutput(file, output))
            {
                // The preview path is taken when converting or when both sizes are positive; width
                // 200 with height 0 and no conversion returns raw bytes.
                if ((width > 0 && height > 0) || isConvert)
                {
                    string width2 = String.Empty;
                    string height2 = String.Empty;
                    if (width > 0 && height > 0)
                    {
                        // Sizes go as invariant-culture strings with a px suffix, so 200 becomes
                        // 200px; unset sizes stay empty strings.
                        width2 = width.ToString(CultureInfo.InvariantCulture) + "px";
                        height2 = height.ToString(CultureInfo.InvariantCulture) + "px";
                    }

                    // The extension is passed only when converting; a resize-only call passes an
                    // empty one.
                    string ext = (isConvert ? file.EmbeddedPictureExt : string.Empty);
                    // ReSharper disable CoVariantArrayConversion
                    MemoryStream resultStream = LeadToolFunctions.CreatePreviewImage(GetMemoryStream(stream), ext, width2, height2);
                    // ReSharper restore CoVariantArrayConversion
                    if (resultStream.CanSeek)
                        resultStream.Seek(0, SeekOrigin.Begin);

                    // The rewind above lets ReadStream, which reads from the current position,
                    // return the whole image.
                    return ReadStream(resultStream);
                }
                return ReadStream(stream);
            }
        }

        /// <summary>
        /// Returns an open stream the caller must dispose: a MemoryStream over embedded bytes, a
        /// file opened read-only while others may still read and write it, or an HTTP response
        /// stream.
        /// </summary>
        private Stream GetContentForOutput(BelbeDor.File file, Belbedor.API.Dto.OutputType output)
        {
            string linkedLocation;
            FileContentType fct = GetContentTypeForOutput(file, output, out linkedLocation);

            if (fct == FileContentType.Embedded)
                return new MemoryStream(file.EmbeddedPicture);

            Stream fStream = null;
            try
            {
                if (fct == FileContentType.LinkedPath)
                {
                    try
                    {
                        fStream = System.IO.File.Open(linkedLocation, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    }
                    catch
                    {
                        throw new Exception(String.Format(CultureInfo.InvariantCulture, "File couldn't be read from: {0}", linkedLocation));
                    }
                }
                else if (fct == FileContentType.LinkedUrl)
                {
                    WebRequest wReq = null;
                    WebResponse wResp = null;
                    try
                    {
                        wReq = WebRequest.Create(linkedLocation);
                        wResp = wReq.GetResponse();
                        fStream = wResp.GetResponseStream();
                    }
                    catch
                    {
                        throw new Exception(String.Format(CultureInfo.InvariantCulture, "File couldn't be downloaded from: {0}", linkedLocation));
                    }
                }
            }
            catch
            {
                if (fStream != null)
                {
                    fStream.Close();
                    fStream.Dispose();
                }

                // Any failure, including the messages thrown just above, is replaced by this one
                // exception after closing a stream opened before the failure.
                throw new Exception("Failed to open content for file object.");
            }

            return fStream;
        }

        private FileContentType GetContentTypeForOutput(BelbeDor.File file, Belbedor.API.Dto.OutputType output, out string linkedLocation)
        {
            // Embedded with no location is the default, so output types and file types not matched
            // below use the embedded bytes.
            FileContentType fct = FileContentType.Embedded;
            linkedLocation = null;
            switch (output)
            {
                case Belbedor.API.Dto.OutputType.Print:
                    switch ((aitDocFileType)file.PrintFileType)
                    {
                        // AutoDetect is treated like Linked, and the path is DocFolder combined
                        // with Filename.
                        case aitDocFileType.aedftAutoDetect: case aitDocFileType.aedftLinked:
                            fct = FileContentType.LinkedPath;
                            linkedLocation = Path.Combine(file.DocFolder, file.Filename);
                            break;
                        case aitDocFileType.aedftLinkedHTTP:
                            fct = FileContentType.LinkedUrl;
                            // URL locations are built with UriUtil.Combine rather than
                            // Path.Combine.
                            linkedLocation = Belbedor.Framework.Util.UriUtil.Combine(file.DocFolder, file.Filename);
                            break;
                        case aitDocFileType.aedftLinkedOLE:
                            // Unsupported file types throw NotImplementedException, which the
                            // public methods pass through WrapException.
                            throw new NotImplementedException("Linked OLE output not currently supported by SDK.");   
                        case aitDocFileType.aedftDefaultExt: case aitDocFileType.aedftEmbedded:
                            fct = FileContentType.Embedded;
                            break;
                    }
                    break;
                case Belbedor.API.Dto.OutputType.Help:
                    switch ((aitHelpFileType)file.HelpFileType)
                    {
                        case aitHelpFileType.hftAutoDetect: case aitHelpFileType.hftLinked:
                            fct = FileContentType.LinkedPath;
                            linkedLocation = Path.Combine(file.HelpFolder, file.HelpFileName);
                            break;

                        case aitHelpFileType.hftLinkedHTTP:
                            fct = FileContentType.LinkedUrl;
                            linkedLocation = Belbedor.Framework.Util.UriUtil.Combine(file.HelpFolder, file.HelpFileName);
                            break;

                        case aitHelpFileType.hftLinkedOLE: case aitHelpFileType.hftHTMLHelp:
                            throw new NotImplementedException("Output type not currently supported by SDK.");

                        case aitHelpFileType.hftEmbedded:
                            fct = FileContentType.Embedded;
                            break;
                    }
                    break;
                case Belbedor.API.Dto.OutputType.Web:
                    switch ((aitHTMLFileType)file.HTMLFileType)
                    {
                        case aitHTMLFileType.htftAutoDetect: case aitHTMLFileType.htftLinked:
                            fct = FileContentType.LinkedPath;
                            linkedLocation = Path.Combine(file.HTMLFolder, file.HTMLFileName);
                            break;
                        case aitHTMLFileType.htftLinkedHTTP:
                            fct = FileContentType.LinkedUrl;
                            linkedLocation = Belbedor.Framework.Util.UriUtil.Combine(file.HTMLFolder, file.HTMLFileName);
                            break;
                        case aitHTMLFileType.htftPostHTML: case aitHTMLFileType.htftPostURL: case aitHTMLFileType.htftWellFormed:
                            throw new NotImplementedException("Output type not currently supported by SDK.");
                        case aitHTMLFileType.htftEmbedded:
                            fct = FileContentType.Embedded;
                            break;
                    }
                    break;
            }
            // Only relative linked paths are rooted at the library's Path: DocFolder docs with
            // Filename a.png gives docs\a.png, which then becomes docs\a.png under Library.Path.
            // URL locations are left unchanged.
            if (fct == FileContentType.LinkedPath && !String.IsNullOrEmpty(linkedLocation) && !Path.IsPathRooted(linkedLocation))
                linkedLocation = Path.Combine(Library.Path, linkedLocation);
            return fct;
        }

        /// <summary>
        /// Returns the same object when its type is exactly MemoryStream, as for embedded content;
        /// any other stream, a subclass included, is copied from its current position into a new
        /// MemoryStream.
        /// </summary>
        private MemoryStream GetMemoryStream(Stream stream)
        {
            // ReSharper disable once PossibleNullReferenceException
            // ReSharper disable once PossibleNullReferenceException
            if (stream.GetType() == typeof(MemoryStream))
                return (MemoryStream)stream;

            // Reads in 32 KB (32,768-byte) chunks; Read returning 0 marks the end of the stream.
            byte[] buffer = new byte[1024 * 32];
            MemoryStream outStream = new MemoryStream();
            while (true)
            {
                int count = stream.Read(buffer, 0, buffer.Length);
                if (count <= 0)
                    break;
                outStream.Write(buffer, 0, count);
            }

            return outStream;
        }

        private byte[] ReadStream(Stream stream)
        {
            // Copies everything from the current position to the end into a new array; the source
            // stream is left for the caller to dispose.
            byte[] buffer = new byte[1024 * 32];
            int count;
            using (MemoryStream outStream = new MemoryStream())
            {
                while (true)
                {
                    count = stream.Read(buffer, 0, buffer.Length);
                    if (count <= 0)
                        break;
                    outStream.Write(buffer, 0, count);
                }
                return outStream.ToArray();
            }
        }

        #endregion
    }
}
