/*
 * Serves read-only library metadata and options. Each method checks for read access, then builds a
 * fresh DTO from the library, and any failure while building it is passed through WrapException.
 */
using Belbedor.API.Dto;
using Belbedor.API.Server;
using Belbedor.Framework.Logging;
using System;
using System.ServiceModel;
using System.Globalization;

namespace Belbedor.API.Services
{
    /// <summary>
    /// Implementation of the ILibrary web service.
    /// </summary>
    [APIService(
        Address = "Library",
        Contract = typeof(ILibrary))]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class Library : ServiceBase, ILibrary
    {
        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(Library));
 
        public Library()
        {
        }

        #region ILibrary Implementation

        /// <summary>
        /// Gets information about the library.
        /// </summary>
        /// <returns>Information about the library.</returns>
        public LibraryInformation GetInformation()
        {
            // The access check is outside the try, so an exception it raises does not go through
            // WrapException.
            ValidateMethodCall(AccessType.Read);
            try
            {
                // CultureID is turned into a culture name, so 1033 gives "en-US"; an id .NET does
                // not know throws inside the try and is wrapped.
                return new LibraryInformation
                {
                    Title = Library.Title,
                    Subject = Library.Subject,
                    Owner = Library.Owner,
                    Company = Library.Company,
                    Path = Library.Path,
                    Name = Library.Name,
                    Language = new CultureInfo(Library.CultureID).Name,
                    Comments = Library.Comments
                };
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }


        public LibraryOptions GetOptions()
        {
            ValidateMethodCall(AccessType.Read);
            try
            {
                var options = new LibraryOptions();
                // Each folder id is stored as a long and cast to int when copied into the options
                // list.
                foreach (long folderId in Library.LibraryOptions.FileTileFoldersAsArray)
                {
                    options.FileObjectThumbnailFolderIds.Add((int)folderId);
                }
                return options;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        #endregion
    }
}
