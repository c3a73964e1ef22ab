using System;
using System.Collections.Generic;
using System.ServiceModel;
using Belbedor.API.Business;
using Belbedor.API.Dto;
using Belbedor.API.Exceptions;
using Belbedor.API.Server;
using CoreFolder = BelbeDor.Folder;
using CoreFolders = BelbeDor.Folders;

namespace Belbedor.API.Services
{
    /// <summary>
    /// Provides various methods for accessing folders.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    [APIService(Contract = typeof(IFolder), Address = "Folder")]
    public class Folder : ServiceBase, IFolder
    {
        #region Private members

        /// <summary> 
        /// Full path delimiters that may be encountered in folder names.
        /// </summary>
        private readonly char[] PathDelimiters = new char[] { '\\', '/' };

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Folder class.
        /// </summary>
        public Folder()
            : base()
        {
        }

        #endregion

        #region IFolder Members

        /// <summary>
        /// Retrieves a folder using its identifier.
        /// </summary>
        /// <param name="folderId">An identifier of a folder.</param>
        /// <returns>A folder specified by its identifier.</returns>
        public Dto.Folder Get(int folderId)
        {
            // Rejects the call before any library access when the service is not usable in
            // read-only mode; this sits outside the try, so its exception is not passed through
            // WrapException.
            ValidateMethodCall(AccessType.ReadOnly);

            try
            {
                // The root folder is accepted here, so Get can return it; identifiers below the
                // root identifier, or ones that do not load, fail with an IdentifierException.
                if (!IsValidFolderId(folderId, isRootFolderValid: true))
                {
                    throw new IdentifierException(folderId);
                }

                // The List permission is checked before the core folder is loaded, so a caller
                // without rights never receives any folder data.
                EnsurePermissions(folderId, Permission.List);

                CoreFolder coreFolder = new CoreFolder(Library, folderId);

                Dto.Folder folder = DtoFactory.CreateFolder(coreFolder);

                // The root folder is given a sentinel parent identifier, so clients walking
                // upwards can tell when to stop instead of looping on the root.
                if (folder.FolderId == Constants.RootFolderId)
                {
                    folder.ParentFolderId = Constants.NoParentFolderId;
                }

                return folder;
            }
            catch (Exception exception)
            {
                throw WrapException(exception);
            }
        }

        /// <summary>
        /// Gets a list of folders whose names match the specified value.
        /// </summary>
        /// <param name="name">A value that alone represents a folder's name or indicates its entire path.</param>
        /// <returns>A list of folders that match the specified name.</returns>
        /// <remarks>
        /// The name can be a single folder name or a full folder path. The method returns a single-element list or empty
        /// list depending on whether there is a match. If the folder name is of the form "FirstName\SecondName\..." then
        /// merely the folders that satisfy this path will be included in the response list.
        /// </remarks>
        public IList<Dto.Folder> GetByName(string name)
        {
            // Throws NullReferenceException on a null name inside the try, so it reaches the
            // caller wrapped by WrapException.
            ValidateMethodCall(AccessType.ReadOnly);
            try
            {
                var result = new List<Dto.Folder>();
                
                // Either separator marks a full path, so "A\B" and "A/B" search for the same
                // folders.
                if (name.Contains(PathDelimiters[0].ToString()) ||
                    name.Contains(PathDelimiters[1].ToString()))
                {
                    // A full path (a value where significant names are separated using 
                    // either a backslash or slash character) was specified. We split 
                    // the full path into its constituent names, and repeatedly traverse
                    // the folder hierarchy downwards checking whether a corresponding
                    // folder exists in the database at each step.
                    string[] folderPathNames = name.Split(PathDelimiters);

                    // Filter out the empty names that are result of splitting a path such as
                    // "\FirstName\SecondName\" or "FirstName/SecondName]".
                    folderPathNames = Array.FindAll(
                        folderPathNames, (string s) => { return !string.IsNullOrEmpty(s); });

                    // Covers input made only of separators, such as "\" or "//", which leaves no
                    // names to look up.
                    if (folderPathNames.Length == 0)
                    {
                        // No names in path -- return empty result.
                        return result;
                    }
                    else
                    {
                        // A leading separator anchors the path at the root, so "\A\B" only matches
                        // when A is a direct child of the root folder.
                        if (name.StartsWith(PathDelimiters[0].ToString()) ||
                            name.StartsWith(PathDelimiters[1].ToString()))
                        {
                            // The path starts with a delimiter, which means that the first
                            // expected parent folder is the root folder.

                            Dto.Folder folder = VerifyFolderPath(folderPathNames, Constants.RootFolderId);
                            // VerifyFolderPath returns null when any name in the chain is missing,
                            // so a partial match adds nothing.
                            if (folder != null)
                            {
                                result.Add(folder);
                            }
                        }
                        else
                        {
                            // The path doesn't start with a delimiter, which means that we don't
                            // know the first expected parent folder. We must ensure that the path 
                            // is valid for any folder name at the first level.

                            IList<Dto.Folder> firstQueryResult = GetByName(folderPathNames[0]);

                            // Each first-level match is tried as its own anchor, so "A\B" can
                            // return several folders when more than one folder is named A.
                            foreach (Dto.Folder folderAtFirstLevel in firstQueryResult)
                            {
                                // The walk starts from the parent of the match, so the first name
                                // is looked up again under that parent and the match itself
                                // becomes the first step.
                                Dto.Folder folder = VerifyFolderPath(folderPathNames, folderAtFirstLevel.ParentFolderId);

                                if (folder != null)
                                {
                                    result.Add(folder);
                                }
                            }
                        }
                    }
                }
                else  // the specified folder name is just a single word.
                {
                    // No separator, so this is a name search across the whole library rather than
                    // under one parent; the meaning of the true flag is set by GetFoldersByName.
                    CoreFolders coreFolders = CoreFolders.GetFoldersByName(Library, name, true);
                    foreach (CoreFolder folder in coreFolders)
                    {
                        result.Add(DtoFactory.CreateFolder(folder));
                    }
                }

                return result;

            }
            catch (Exception exception)
            {
                throw WrapException(exception);
            }
        }

        /// <summary>
        /// Gets the folder with the specified name located directly in the folder with the specified identifier.
        /// </summary>
        /// <param name="parentFolderId">An identifier of a parent folder.</param>
        /// <param name="name">A name of a child folder.</param>
        /// <returns>
        /// The folder with the specified name that is located directly in the folder with the specified identifier,
        /// or null if such a folder doesn't exist.
        /// </returns>
        public Dto.Folder GetByParentAndName(int parentFolderId, string name)
        {
            ValidateMethodCall(AccessType.ReadOnly);
            try
            {
                // GetChildren returns an empty list when the caller lacks List rights, so a folder
                // the caller cannot list is reported as absent (null), not as an error.
                IList<Dto.Folder> childFolders = GetChildren(parentFolderId);
                foreach (Dto.Folder childFolder in childFolders)
                {
                    // Matching ignores case here, whereas CheckSubfolderExists compares exactly;
                    // the two can disagree on names that differ only in case.
                    if (string.Equals(childFolder.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return childFolder;
                    }
                }

                return null;
            }
            catch (Exception exception)
            {
                throw WrapException(exception);
            }
        }

        /// <summary>
        /// Gets a folder with the specified globally unique identifier.
        /// </summary>
        /// <param name="folderGuid">A folder's globally unique identifier.</param>
        /// <returns>The folder with the specified GUID.</returns>
        public Dto.Folder GetByGuid(Guid folderGuid)
        {
            ValidateMethodCall(AccessType.ReadOnly);
            try
            {
                // Get runs its own validation and permission checks, so an unknown GUID fails in
                // GetIdForGuid and a known one still needs List rights.
                return Get(GetIdForGuid(folderGuid));
            }
            catch (Exception exception)
            {
                throw WrapException(exception);
            }
        }

        /// <summary>
        /// Gets a folder identifier corresponding to the specified globally unique identifier.
        /// </summary>
        /// <param name="folderGuid">A folder's globally unique identifier.</param>
        /// <returns>Return the internal numeric identifier of a folder.</returns>
        public int GetIdForGuid(Guid folderGuid)
        {
            ValidateMethodCall(AccessType.ReadOnly);
            try
            {
                int folderId = Library.GetFolderIDFromGUID(CoreDataConverter.GetCoreGuid(folderGuid));
                // Zero from the library means the GUID has no folder; it is turned into an
                // IdentifierException that carries the GUID.
                if (folderId == 0)
                {
                    throw new IdentifierException(folderGuid);
                }

                return folderId;
            }
            catch (Exception exception)
            {
                throw WrapException(exception);
            }
        }

        /// <summary>
        /// Gets a folder globally unique identifier corresponding to the specified numeric identifier.
        /// </summary>
        /// <param name="folderId">A folder's identifier.</param>
        /// <returns>The folder globally unique identifier.</returns>
        public Guid GetGuidForId(int folderId)
        {
            ValidateMethodCall(AccessType.ReadOnly);
            try
            {
                // Goes through Get, so the List permission is enforced even though only the GUID
                // is returned.
                Dto.Folder folder = Get(folderId);
                return folder.Guid;
            }
            catch (Exception exception)
            {
                throw WrapException(exception);
            }
        }

        /// <summary>
        /// Gets a list of child folders for a folder with the specified identifier.
        /// </summary>
        /// <param name="parentFolderId">An identifier of a folder.</param>
        /// <returns>A list of child folders sorted in alphabetical order.</returns>
        /// <remarks>
        /// If a folder with the specified identifier does not exist or no child folders are present, the method will
        /// return an empty list.
        /// </remarks>
        public IList<Dto.Folder> GetChildren(int parentFolderId)
        {
            ValidateMethodCall(AccessType.ReadOnly);

            try
            {
                // An identifier that does not exist is rejected here, so an empty list only ever
                // means "no children" or "no rights".
                if (!IsValidFolderId(parentFolderId, isRootFolderValid: true))
                {
                    throw new IdentifierException(parentFolderId);
                }

                var result = new List<Dto.Folder>();

                // Check if the current user or their group has right to list objects in the specified folder.
                // If not then continue to return empty list.
                if (parentFolderId != Constants.RootFolderId)
                {
                    var permissions = GetServiceInstance<Belbedor.API.Services.Permissions>();
                    bool hasRight = permissions.CheckPermissionsForFolder(
                        parentFolderId, Permission.List);

                    // A missing right gives an empty list instead of an exception, so callers
                    // cannot tell it apart from a folder with no children.
                    if (!hasRight)
                    {
                        return result;
                    }
                }

                var coreFolder = new CoreFolder(Library, parentFolderId);

                CoreFolders coreChildFolders = coreFolder.get_ChildFolders();
                foreach (CoreFolder childCoreFolder in coreChildFolders)
                {
                    result.Add(DtoFactory.CreateFolder(childCoreFolder));
                }

                // Sort a list of folders by name.
                result.Sort(
                    (Dto.Folder folderA, Dto.Folder folderB) => 
                    {
                        // This is culture-sensitive string.CompareTo; a null Name would throw
                        // here.
                        return folderA.Name.CompareTo(folderB.Name);
                    });

                return result;
            }
            catch (Exception exception)
            {
                throw WrapException(exception);
            }
        }

        /// <summary>
        /// Returns a path to a folder as a path of numeric identifiers starting from the root folder and 
        /// ending at the specified folder.
        /// </summary>
        /// <param name="folderId">A folder identifier</param>
        /// <returns>A path of numeric values.</returns>
        public IList<int> GetPathToFolder(int folderId)
        {
            ValidateMethodCall(AccessType.ReadOnly);

            try
            {
                // The root itself is rejected here; a path is only built for a real folder below
                // the root.
                if (!IsValidFolderId(folderId, isRootFolderValid: false))
                {
                    throw new IdentifierException(folderId);
                }

                // Check if the current user or their group has permissions to view the folder.
                EnsurePermissions(folderId, Permission.List);

                // The walk collects identifiers from the folder up to the root and is reversed
                // afterwards, e.g. folder 9 under 5 under root gives [9,5,root] and then
                // [root,5,9].
                int currentFolderId = folderId;

                var list = new List<int>();
                bool hasReachedRootFolder = false;
                // Stops only at a folder that is its own parent; a cycle in parent links without
                // such a folder would loop forever.
                while (!hasReachedRootFolder)
                {
                    // Check if the user or user's group has permissions to view the folder in the path.
                    EnsurePermissions(currentFolderId, Permission.List);

                    var coreFolder = new CoreFolder(Library, currentFolderId);
                    list.Add(coreFolder.FolderID);

                    currentFolderId = coreFolder.ParentID;

                    // The root folder will have the same folder and parent identifiers.  
                    hasReachedRootFolder = (coreFolder.FolderID == coreFolder.ParentID);
                }

                // Turns the upward walk into root-first order, as the summary promises.
                list.Reverse();

                return list;
            }
            catch (Exception exception)
            {
                throw WrapException(exception);
            }
        }

        /// <summary>
        /// Returns a folder with a specified parentFolderId and name. If no such a folder exists, creates it.
        /// </summary>
        public Belbedor.API.Dto.Folder EnsureExists(int parentFolderId, string name)
        {
            // This is validated as read-only although Create may run; Create then does its own
            // write validation.
            ValidateMethodCall(AccessType.ReadOnly);
            try
            {
                // The lookup ignores case, but Create's duplicate check is exact, so "Docs" is
                // returned when "docs" is asked for rather than being created again.
                Belbedor.API.Dto.Folder folder = GetByParentAndName(parentFolderId, name);
                if (folder != null)
                {
                    return folder;
                }

                return Create(parentFolderId, name);
            }
            catch (Exception exception)
            {
                throw WrapException(exception);
            }
        }

        /// <summary>
        /// Creates a folder with the specified name in the folder with the specified identifier.
        /// </summary>
        /// <param name="parentFolderId">An parent folder identifier.</param>
        /// <param name="name">A child folder name.</param>
        /// <returns>A newly created folder.</returns>
        public Dto.Folder Create(int parentFolderId, string name)
        {
            ValidateMethodCall(AccessType.WriteTransactional);

            try
            {
                if (!IsValidFolderId(parentFolderId, isRootFolderValid: true))
                {
                    throw new IdentifierException(parentFolderId);
                }

                // The exact-name check runs before the permission check, so a caller without
                // ModifyFolders rights can still learn that a name is taken.
                if (CheckSubfolderExists(parentFolderId, name))
                {
                    throw new OperationException("Folder can't be created because a folder with the specified name already exists.");
                }

                EnsurePermissions(parentFolderId, Permission.ModifyFolders);

                var folder = new CoreFolder(Library);
                folder.Name = name;
                folder.ParentID = parentFolderId;

                // Commit reports failure as a message string rather than an exception; any
                // non-empty text is treated as failure.
                string errorMessage = folder.Commit();
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    throw new Exception(errorMessage);
                }

                // Reloads the current user's folder rights so later permission checks in this
                // session take the new folder into account.
                Library.CurrentUser.RefreshFolderRights(true);

                return DtoFactory.CreateFolder(folder);
            }
            catch (Exception exception)
            {
                throw WrapException(exception);
            }
        }

        /// <summary>
        /// Renames an existing folder.
        /// </summary>
        /// <param name="folderId">An identifier of a folder.</param>
        /// <param name="name">A new folder name.</param>
        /// <returns>A folder with the new name.</returns>
        public Dto.Folder Rename(int folderId, string name)
        {
            ValidateMethodCall(AccessType.WriteTransactional);

            try
            {
                // The root folder cannot be renamed.
                if (!IsValidFolderId(folderId, isRootFolderValid: false))
                {
                    throw new IdentifierException(folderId);
                }

                EnsurePermissions(folderId, Permission.ModifyFolders);

                var folder = new CoreFolder(Library, folderId);
                folder.Name = name;

                string errorMessage = folder.Commit();
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    throw new Exception(errorMessage);
                }

                return DtoFactory.CreateFolder(folder);
            }
            catch (Exception exception)
            {
                throw WrapException(exception);
            }
        }

        /// <summary>
        /// Move an existing folder to another folder.
        /// </summary>
        /// <param name="folderId">An identifier of a folder to be moved.</param>
        /// <param name="newParentFolderId">An identifier of where the folder will be moved.</param>
        /// <returns>A folder after the move.</returns>
        public Dto.Folder Move(int folderId, int newParentFolderId)
        {
            ValidateMethodCall(AccessType.WriteTransactional);

            try
            {
                // The root folder cannot be moved, but it is a valid destination.
                if (!IsValidFolderId(folderId, isRootFolderValid: false))
                {
                    throw new IdentifierException(folderId);
                }

                if (!IsValidFolderId(newParentFolderId, isRootFolderValid: true))
                {
                    throw new IdentifierException(newParentFolderId);
                }

                // Rights are needed on both the moved folder and the new parent; no check is made
                // here that the destination is outside the folder's own subtree.
                EnsurePermissions(folderId, Permission.ModifyFolders);
                EnsurePermissions(newParentFolderId, Permission.ModifyFolders);

                var folder = new CoreFolder(Library, folderId);

                folder.ParentID = newParentFolderId;

                string errorMessage = folder.Commit();
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    throw new Exception(errorMessage);
                }

                return DtoFactory.CreateFolder(folder);
            }
            catch (Exception exception)
            {
                throw WrapException(exception);
            }
        }

        /// <summary>
        /// Deletes a folder with the specified identifier. At the moment this method fails if the specified folder 
        /// contains any objects or subfolders.
        /// </summary>
        /// <param name="folderId">An identifier of a folder to be deleted.</param>
        public void Delete(int folderId)
        {
            ValidateMethodCall(AccessType.WriteTransactional);

            try
            {
                if (!IsValidFolderId(folderId, isRootFolderValid: false))
                {
                    throw new IdentifierException(folderId);
                }

                EnsurePermissions(folderId, Permission.ModifyFolders);

                var coreFolder = new CoreFolder(Library, folderId);
                // Only empty folders are deleted; there is no cascading delete of subfolders or
                // objects.
                if (coreFolder.HasChildren || coreFolder.ObjectCount() > 0)
                {
                    throw new OperationException("Folder can't be deleted because it contains subfolders or objects.");
                }

                // DeleteFolder signals failure by returning false, which is turned into an
                // exception here.
                bool wasDeleted = coreFolder.DeleteFolder();
                if (!wasDeleted)
                {
                    throw new Exception("Folder was not deleted successfully.");
                }
            }
            catch (Exception exception)
            {
                throw WrapException(exception);
            }
        }

        /// <summary>
        /// Determines if a folder with the specified identifier exists.
        /// </summary>
        /// <param name="folderId">A folder identifier.</param>
        /// <param name="isRootFolderValid">Indicates if the root folder identifier is considered valid.</param>
        public bool IsValidFolderId(int folderId, bool isRootFolderValid)
        {
            ValidateMethodCall(AccessType.ReadOnly);

            try
            {
                // Identifiers below the root identifier are never valid, so zero and negative
                // values are rejected without touching the library.
                if (folderId < Constants.RootFolderId)
                {
                    return false;
                }
                else if (folderId == Constants.RootFolderId)
                {
                    // The root is answered from the flag alone, without loading it.
                    return isRootFolderValid;
                }

                // Folder id greater than the root folder id so check for folder existence.                
                var folder = new CoreFolder(Library, folderId);
                // Loaded is false when no folder with this identifier exists, so a missing folder
                // returns false instead of throwing.
                return folder.Loaded;
            }
            catch (Exception exception)
            {
                throw WrapException(exception);
            }
        }

        /// <summary>
        /// Determines if a subfolder with the specified name exists.
        /// </summary>
        /// <param name="parentFolderId">A folder identifier.</param>
        /// <param name="name">A subfolder name to validate</param>
        public bool CheckSubfolderExists(int parentFolderId, string name)
        {
            ValidateMethodCall(AccessType.ReadOnly);

            try
            {
                var parentFolder = new CoreFolder(Library, parentFolderId);

                // HasChildren is checked first so the child collection is only built when there
                // are subfolders.
                if (parentFolder.HasChildren)
                {
                    var childFolder = new CoreFolders();

                    // Only direct subfolders are checked, not deeper levels; the meaning of the
                    // three false flags is set by AddSubFoldersToCollection.
                    parentFolder.AddSubFoldersToCollection(childFolder, false, false, false);

                    foreach (CoreFolder folder in childFolder)
                    {
                        // The names should match exactly.
                        if (folder.Name == name)
                            return true;
                    }
                }

                return false;
            }
            catch (Exception exception)
            {
                throw WrapException(exception);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Verify that the full folder path is valid starting with the specified parent folder.
        /// </summary>
        /// <param name="folderPathNames">A list of folder names specifying a full path.</param>
        /// <param name="firstExpectedParentFolderId">An identifier of the first expected parent folder.</param>
        /// <returns>The folder identified by the full path or null if such folder path doesn't exist.</returns>
        private Dto.Folder VerifyFolderPath(
            string[] folderPathNames,
            int firstExpectedParentFolderId)
        {
            // An empty name list yields null, the same as a path that does not exist.
            if (folderPathNames.Length > 0)
            {
                int expectedParentFolderId = firstExpectedParentFolderId;

                Dto.Folder result = null;

                for (int i = 0; i < folderPathNames.Length; ++i)
                {
                    // Each step goes through GetByParentAndName, so case is ignored and a level
                    // the caller cannot list counts as missing.
                    Dto.Folder folder = GetByParentAndName(expectedParentFolderId, folderPathNames[i]);

                    if (folder == null)
                    {
                       return null;
                    }

                    result = folder;
                    // The folder just found becomes the parent for the next name, e.g. ["A","B"]
                    // from root finds A under root, then B under A.
                    expectedParentFolderId = folder.FolderId;
                }

                return result;
            }

            return null;
        }

        #endregion
    }
}
