/*
 * Exposes a WCF service over the object library: looking up objects by id or GUID, brief DTOs,
 * search, XML export and import, locks, templates, versions, release states, moving, duplicating
 * and deleting. Each public method that calls ValidateMethodCall does so before its try block,
 * then does its work inside the try and passes any exception through WrapException. Methods that
 * change objects hold an ImplicitObjectLocker and call EnsurePermissions before changing anything.
 * Many methods reuse GetObjectBrief, so its read-permission check and not-found mapping apply to
 * them as well. SaveXml and Create share a static GUID cache tagged with the library's database
 * name.
 */
namespace Belbedor.API.Services
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.ServiceModel;
    using BelbeDor;
    using BelbeDor.Common.ASP;
    using BelbeDor.Common.Data;
    using BelbeDor.Helper.OM;
    using BelbeDor.Locks;
    using TopicTextConverter.ObjectRelations;
    using Belbedor.API.Business;
    using Belbedor.API.Business.SortRelations;
    using Belbedor.API.Dto;
    using Belbedor.API.Exceptions;
    using Belbedor.API.Server;
    using Belbedor.Framework.Logging;
    using BelbeDor.XmlObjectStoreImportExport;
    using System.Xml;
    using BelbeDor.Service;
    using System.Linq;
    using RecentlyModified = BelbeDor.RelationsQueries.RecentlyModified;
    using Microsoft.VisualBasic;
    using BaseObject = BelbeDor.BaseObject;

    /// <summary>
    /// With InstanceContextMode.Single, WCF routes every call to one service object; the fields
    /// this class declares are static, so they are shared by all callers in the process.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    [APIService(Address = "ObjectCommon", Contract = typeof(IObjectCommon))]
    public class ObjectCommon : ServiceBase, IObjectCommon
    {
        /// <summary>
        /// Re-applies a template to an existing object and returns its refreshed brief. The object
        /// is opened first, so write permission can be checked against its folder and release state
        /// before anything changes. A nonzero basedOnId must name an object that is flagged as a
        /// template and whose API type matches the target's. A basedOnId of 0 skips that check and
        /// is passed to the object unchanged.
        /// </summary>
        public Belbedor.API.Dto.ObjectBrief ApplyTemplate(int objectId, int basedOnId)
        {
            // This call sits outside the try block, so an exception it throws is not passed
            // through WrapException.
            ValidateMethodCall(AccessType.Read);
            try
            {
                // The locker covers the open, the checks and the template change, and it is
                // disposed when the block exits, including when an exception is thrown.
                using (ImplicitObjectLocker locker = new ImplicitObjectLocker(this, objectId))
                {
                    BaseObject obj;

                    try
                    {
                        obj = this.Library.ObjectFactory.OpenObject(objectId, null, true);

                        this.EnsurePermissions(obj.FolderID, obj.StateID, Permission.Write);
                        
                        if (basedOnId != 0)
                        {
                            // GetObjectBrief also checks read permission on the template, so a
                            // template the caller cannot read fails here.
                            ObjectBrief templateObject = this.GetObjectBrief(basedOnId);

                            // The target's type string is turned into an index with
                            // ObjectTypeIndexFromType and cast to the API enum, then compared with
                            // the template's API type; for example, a template of another type, or
                            // any object not flagged IsTemplate, is rejected with the template's
                            // id.
                            if (!(templateObject.IsTemplate && templateObject.ObjectType == (ObjectType)ObjectTypes.ObjectTypeIndexFromType(obj.ObjectType)))
                            {
                                throw new IdentifierException(basedOnId);
                            }
                        }

                        obj.ApplyTemplate(basedOnId);

                        return DtoFactory.CreateObjectBrief(obj);
                    }
                    catch(BelbeDor.ObjectNotExist)
                    {
                        // Reports a missing target under the requested id rather than as a library
                        // exception.
                        throw new IdentifierException(objectId);
                    }
                }
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }
        
		/// <summary>
		/// Builds a one-entry VB Collection holding the id and asks the library whether those ids
		/// exist. The second collection is passed by reference for the ids found invalid and is
		/// then discarded. No folder permission check is made, so the answer depends only on
		/// existence.
		/// </summary>
		public bool CheckExists(int objectId)
		{
            ValidateMethodCall(AccessType.None); 
            try
            {
                Microsoft.VisualBasic.Collection ids = new Microsoft.VisualBasic.Collection();
                // The key is the id formatted with the invariant culture, so 1234 always becomes
                // "1234", with no group separators from the server culture.
                ids.Add(objectId, objectId.ToString(CultureInfo.InvariantCulture), null, null);

                Microsoft.VisualBasic.Collection invalidIds = new Microsoft.VisualBasic.Collection();

                return this.Library.ObjectsExists(ref ids, ref invalidIds);
            }
			catch (Exception ex)
			{
                throw this.WrapException(ex);
            }
        }
        
        /// <summary>
        /// Converts the API Guid into the library's GUID format and treats any non-null relation
        /// for it as proof that the object exists. No permission check is made.
        /// </summary>
        public bool CheckExistsByGuid(Guid objectGuid)
        {
            ValidateMethodCall(AccessType.None);
            try
            {
                var relation = Library.GetRelationFromGUID(CoreDataConverter.GetCoreGuid(objectGuid));

                return relation != null;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Compares the type string the library stores for the id with the string mapped from the
        /// enum's integer index, so the result is true only when both strings are equal.
        /// </summary>
        public bool CheckExistsWithObjectType(int objectId, ObjectType objectType)
        {
            ValidateMethodCall(AccessType.None); 
            try
            {
                return this.Library.ObjectTypeFromID(objectId) == ObjectTypes.ObjectTypeFromIndex((int)objectType);
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

		/// <summary>
		/// Builds a brief for one object. The object is loaded directly, its folder and release
		/// state are checked for read permission, and then it is converted to a DTO. A missing
		/// object becomes an IdentifierException carrying the requested id. Other methods here call
		/// this one to get the same checks.
		/// </summary>
		public ObjectBrief GetObjectBrief(int objectId)
		{
            ValidateMethodCall(AccessType.None);
            try
            {
                try
                {
                    // Constructing BaseObject for an unknown id raises ObjectNotExist, which the
                    // inner catch turns into an identifier error.
                    BaseObject obj = new BaseObject(this.Library, objectId);

                    this.EnsurePermissions(obj.FolderID, obj.StateID, Permission.Read);

                    return DtoFactory.CreateObjectBrief(obj);
                }
                catch (BelbeDor.ObjectNotExist)
                {
                    throw new IdentifierException(objectId);
                }
            }
			catch (Exception ex)
			{
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Writes brief properties back to an object under a lock, after checking write permission.
        /// Properties are copied first, the template is re-applied only when BasedOnId differs from
        /// the stored one, and a single Commit saves both kinds of change.
        /// </summary>
        public ObjectBrief UpdateObjectBrief(ObjectBrief objectBrief)
        {
            ValidateMethodCall(AccessType.Read);
            try
            {
                using (ImplicitObjectLocker locker = new ImplicitObjectLocker(this, objectBrief.ObjectId))
                {
                    BaseObject obj = new BaseObject(this.Library, objectBrief.ObjectId);
                    this.EnsurePermissions(obj.FolderID, obj.StateID, Permission.Write);

                    CoreObjectFactory.SetBaseObjectProperties(obj, objectBrief);

                    // Skipping an unchanged BasedOnId means an ordinary property edit does not
                    // re-run template application.
                    if (obj.BasedOn != objectBrief.BasedOnId)
                    {
                        obj.ApplyTemplate(objectBrief.BasedOnId);
                    }
						
						// Commit runs after ApplyTemplate so that the template's effect and the
						// copied properties are saved together.
						obj.Commit();

                    // The brief is built from the committed object, so it reflects what was saved
                    // rather than the request.
                    return DtoFactory.CreateObjectBrief(obj);
                }
            }
			catch (Exception ex)
			{
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Returns one brief per id, in input order, by calling GetObjectBrief for each. A repeated
        /// id yields a repeated brief, and an empty list yields an empty result. The first missing
        /// or unreadable id aborts the whole call, and no partial list is returned.
        /// </summary>
        public IList<ObjectBrief> GetObjectBriefs(IList<int> objectIds)
        {
            ValidateMethodCall(AccessType.None);  
            try
            {
                List<ObjectBrief> objects = new List<ObjectBrief>(objectIds.Count);

                foreach (int objectId in objectIds)
                {
                    objects.Add(this.GetObjectBrief(objectId));
                }

                return objects;
            }
			catch (Exception ex)
			{
                throw this.WrapException(ex);
            }
        }
        
        /// <summary>
        /// Resolves the GUID to an id with GetIdForGuid, which throws for an unknown GUID, and then
        /// reuses GetObjectBrief for the read check and the conversion.
        /// </summary>
        public ObjectBrief GetObjectBriefByGuid(Guid objectGuid)
        {
            ValidateMethodCall(AccessType.None); 
            try
            {
                return this.GetObjectBrief(this.GetIdForGuid(objectGuid));
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public Int32 GetIdForGuid(Guid objectGuid)
        {
            ValidateMethodCall(AccessType.None);  
            try
            {
                  // Zero is passed as the fallback the library returns when it finds no match, and
                  // the check below treats that value as "not found".
                  var defaultValue = 0;
                var objectId = this.Library.GetObjectIDFromGUID(CoreDataConverter.GetCoreGuid(objectGuid), defaultValue);
                
                if (objectId == 0)
                {
                    // The error carries the GUID the caller sent, not an id.
                    throw new IdentifierException(objectGuid);
                }

                return objectId;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public Guid GetGuidForId(int objectId)
        {
            ValidateMethodCall(AccessType.None);
            try
            {
                // The library returns the GUID as a string; null or empty means the id has no GUID
                // and is reported as an unknown id.
                string guid = this.Library.GetGUIDFromObjectID(objectId);
                
                if (string.IsNullOrEmpty(guid))
                {
                    throw new IdentifierException(objectId);
                }

                // ParseCoreGuid converts from the library's string format back to a .NET Guid, the
                // reverse of GetCoreGuid used in the other direction.
                return CoreDataConverter.ParseCoreGuid(guid);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Lists the objects found by searching on one folder id, sorted as requested. The folder
        /// is validated through the Folder service and then checked for List permission before the
        /// search runs. Per-object read permission is not checked here; each search result becomes
        /// a brief directly.
        /// </summary>
        public IList<ObjectBrief> GetObjectsInFolder(int folderId,
													 ObjectListSort sortBy,
													 SortDirection sortDirection)
		{
            ValidateMethodCall(AccessType.None); 
            try
            {
                Folder folderService = this.GetServiceInstance<Folder>();

                // An unknown folder is reported as an identifier error before any permission
                // check, so missing and forbidden folders produce different errors.
                if (!folderService.IsValidFolderId(folderId, true))
                {
                    throw new IdentifierException(folderId);
                }

                this.EnsurePermissions(folderId, Permission.List);

                SearchItems searchCriteria = new SearchItems();

                // A single equality item on FOLDER with the folder id as its value is the whole
                // search.
                SearchItem folderSearchCriteria = new SearchItem("FOLDER",
                                                                SearchItem.SearchOperation.SearchOperationEqual,
                                                                SearchItem.SearchOperationQualifier.SearchOperationQualifierValue,
                                                                folderId);

                searchCriteria.Add(folderSearchCriteria);
                var objectSearch = new ObjectSearching();
                var searchResults = objectSearch.ObjectSearch(this.Library, searchCriteria, null);

                // The library results are sorted in place before conversion, so the returned list
                // follows sortBy and sortDirection.
                RelationsSorter.Sort(searchResults, sortBy, sortDirection);

                List<ObjectBrief> objects = new List<ObjectBrief>();

                foreach (BelbeDor.Relation relation in searchResults)
                {
                    objects.Add(DtoFactory.CreateObjectBrief(relation));
                }

                return objects;
            }
			catch (Exception ex)
			{
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Translates API search criteria into library SearchItems, runs the search, sorts the
        /// results and converts them to briefs. Single-value fields (ContainingText, Description,
        /// ObjectCode, BasedOnDescription, IsTemplate, ModifiedFromDate, ModifiedToDate) throw a
        /// ValidationException when they occur more than once. List fields (FolderId, InBookId,
        /// BasedOnId, ObjectType, ReleaseStateId, VariableAssignment) gather all their values into
        /// one InList item. A value that cannot be parsed throws a ValidationException naming the
        /// field and the raw value. Criteria with no matching branch add nothing.
        /// </summary>
        public IList<ObjectBrief> Search(IList<ObjectSearchCriteria> criteria,
                                             ObjectListSort sortBy,
                                             SortDirection sortDirection)
        {
            ValidateMethodCall(AccessType.None);
            try
            {
                SearchItems srchItms = new SearchItems();

                //process criteria:
                IEnumerable<ObjectSearchCriteria> containingTextCriteria = criteria.Where<ObjectSearchCriteria>(c => c.Field == ObjectSearchField.ContainingText);
                // Where is deferred, so each Count and First call below enumerates the criteria
                // list again; the list must not change during the call.
                if(containingTextCriteria.Count() > 1)
                    throw new ValidationException(Enum.GetName(typeof(ObjectSearchField), ObjectSearchField.ContainingText), string.Empty, "Only one ContainingText search criteria can be processed.");
                if (containingTextCriteria.Count() == 1)
                {
                    //Add ContainingText
                    SearchItem srchContainingText = new SearchItem("CONTAININGTEXT", SearchItem.SearchOperation.SearchOperationLike, SearchItem.SearchOperationQualifier.SearchOperationQualifierValue, containingTextCriteria.First().Value);
                    // Text search is case-insensitive and also matches parts of words.
                    srchContainingText.CaseSensitive = false;
                    srchContainingText.MatchWholeWord = false;
                    srchItms.Add(srchContainingText);
                }

                IEnumerable<ObjectSearchCriteria> descriptionCriteria = criteria.Where<ObjectSearchCriteria>(c => c.Field == ObjectSearchField.Description);
                if (descriptionCriteria.Count() > 1)
                    throw new ValidationException(Enum.GetName(typeof(ObjectSearchField), ObjectSearchField.Description), string.Empty, "Only one Description search criteria can be processed.");
                if (descriptionCriteria.Count() == 1)
                {
                    //Add Description
                    SearchItem srchDescription = new SearchItem("DESCRIPTION", SearchItem.SearchOperation.SearchOperationLike, SearchItem.SearchOperationQualifier.SearchOperationQualifierValue, descriptionCriteria.First().Value);
                    srchItms.Add(srchDescription);
                }

                IEnumerable<ObjectSearchCriteria> objCodeCriteria = criteria.Where<ObjectSearchCriteria>(c => c.Field == ObjectSearchField.ObjectCode);
                if (objCodeCriteria.Count() > 1)
                    throw new ValidationException(Enum.GetName(typeof(ObjectSearchField), ObjectSearchField.ObjectCode), string.Empty, "Only one ObjectCode search criteria can be processed.");
                if (objCodeCriteria.Count() == 1)
                {
                    //ObjectCode
                    ObjectSearchCriteria objCodeSearchObj = objCodeCriteria.First();
                    int objCodeParsed = 0;
                    // Parsed with invariant culture and integer style: "42" and " 42" pass, while
                    // "4.2" or "abc" raise a ValidationException with the field name and the raw
                    // value.
                    bool success = int.TryParse(objCodeSearchObj.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out objCodeParsed);
                    if (!success)
                    {
                        throw new ValidationException(Enum.GetName(typeof(ObjectSearchField), objCodeSearchObj.Field), objCodeSearchObj.Value);
                    }
                    // The parsed integer, not the raw string, is given to the Like operation.
                    SearchItem srchObjectCode = new SearchItem("OBJECTCODE", SearchItem.SearchOperation.SearchOperationLike, SearchItem.SearchOperationQualifier.SearchOperationQualifierValue, objCodeParsed);
                    srchItms.Add(srchObjectCode);
                }

                //FolderId
                IEnumerable<ObjectSearchCriteria> folderIdCriteria = criteria.Where<ObjectSearchCriteria>(c => c.Field == ObjectSearchField.FolderId);
                if (folderIdCriteria.Count() > 0)
                {
                    // For example, FolderId criteria "10" and "20" produce one FOLDER item with
                    // values 10 and 20, rather than two separate items.
                    SearchItem srchFolderId = new SearchItem("FOLDER", SearchItem.SearchOperation.SearchOperationInList, SearchItem.SearchOperationQualifier.SearchOperationQualifierValue);
                    foreach (ObjectSearchCriteria oscFolderId in folderIdCriteria)
                    {
                        int folderIdParsed = 0;
                        bool success = int.TryParse(oscFolderId.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out folderIdParsed);
                        if (!success)
                        {
                            throw new ValidationException(Enum.GetName(typeof(ObjectSearchField), oscFolderId.Field), oscFolderId.Value);
                        }
                        srchFolderId.Values.Add(folderIdParsed);
                    }
                    srchItms.Add(srchFolderId);
                }

                //InBookId
                IEnumerable<ObjectSearchCriteria> inBookIdCriteria = criteria.Where<ObjectSearchCriteria>(c => c.Field == ObjectSearchField.InBookId);
                if (inBookIdCriteria.Count() > 0)
                {
                    // Book ids are gathered into a single BOOK InList item, in the same way as the
                    // folder ids.
                    var srchInBookId = new SearchItem("BOOK", SearchItem.SearchOperation.SearchOperationInList, SearchItem.SearchOperationQualifier.SearchOperationQualifierValue);
                    foreach (var oscInBookId in inBookIdCriteria)
                    {
                        int inBookIdParsed = 0;
                        bool success = int.TryParse(oscInBookId.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out inBookIdParsed);
                        if (!success)
                        {
                            throw new ValidationException(Enum.GetName(typeof(ObjectSearchField), oscInBookId.Field), oscInBookId.Value);
                        }
                        srchInBookId.Values.Add(inBookIdParsed);
                    }
                    srchItms.Add(srchInBookId);

                    //ResolveSubBooks
                    bool resolveSubBooks = false;
                    // ResolveSubBooks is read only when at least one InBookId is present;
                    // otherwise it is ignored even when supplied. Only the first occurrence is
                    // used.
                    ObjectSearchCriteria oscResolveSubBooks = criteria.Where<ObjectSearchCriteria>(c => c.Field == ObjectSearchField.ResolveSubBooks).FirstOrDefault();
                    if (oscResolveSubBooks != null)
                    {
                        // bool.TryParse accepts "true" or "False" in any case but rejects "1" and
                        // "yes".
                        bool success = bool.TryParse(oscResolveSubBooks.Value, out resolveSubBooks);
                        if (!success)
                        {
                            throw new ValidationException(Enum.GetName(typeof(ObjectSearchField), oscResolveSubBooks.Field), oscResolveSubBooks.Value);
                        }
                    }
                    if (resolveSubBooks)
                    {
                        // The item carries no value; its presence alone asks for sub-books, and a
                        // false value adds nothing.
                        var srchResolveSubBooks = new SearchItem("RESOLVESUBBOOKS", SearchItem.SearchOperation.SearchOperationEqual, SearchItem.SearchOperationQualifier.SearchOperationQualifierValue);
                        srchItms.Add(srchResolveSubBooks);
                    }
                }

                //BasedOnId
                IEnumerable<ObjectSearchCriteria> basedOnIdCriteria = criteria.Where<ObjectSearchCriteria>(c => c.Field == ObjectSearchField.BasedOnId);
                if (basedOnIdCriteria.Count() > 0)
                {
                    // BasedOnId values are matched against the TEMPLATEID field as a list.
                    var srchBasedOnId = new SearchItem("TEMPLATEID", SearchItem.SearchOperation.SearchOperationInList, SearchItem.SearchOperationQualifier.SearchOperationQualifierValue);
                    foreach (ObjectSearchCriteria oscBasedOnId in basedOnIdCriteria)
                    {
                        int basedOnIdParsed = 0;
                        bool success = int.TryParse(oscBasedOnId.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out basedOnIdParsed);
                        if (!success)
                        {
                            throw new ValidationException(Enum.GetName(typeof(ObjectSearchField), oscBasedOnId.Field), oscBasedOnId.Value);
                        }
                        srchBasedOnId.Values.Add(basedOnIdParsed);
                    }
                    srchItms.Add(srchBasedOnId);
                }

                //BasedOnDescription
                IEnumerable<ObjectSearchCriteria> basedOnDescCriteria = criteria.Where<ObjectSearchCriteria>(c => c.Field == ObjectSearchField.BasedOnDescription);
                if (basedOnDescCriteria.Count() > 1)
                    throw new ValidationException(Enum.GetName(typeof(ObjectSearchField), ObjectSearchField.BasedOnDescription), string.Empty, "Only one BasedOnDescription search criteria can be processed.");
                if (basedOnDescCriteria.Count() == 1)
                {
                    //Add BasedOnDescription
                    var srchBasedOnDesc = new SearchItem("TEMPLATEDESC", SearchItem.SearchOperation.SearchOperationEqual, SearchItem.SearchOperationQualifier.SearchOperationQualifierValue, basedOnDescCriteria.First().Value);
                    srchItms.Add(srchBasedOnDesc);
                }

                //ObjectType
                IEnumerable<ObjectSearchCriteria> objTypeCriteria = criteria.Where<ObjectSearchCriteria>(c => c.Field == ObjectSearchField.ObjectType);
                if (objTypeCriteria.Count() > 0)
                {
                    var srchObjType = new SearchItem("OBJECTTYPE", SearchItem.SearchOperation.SearchOperationInList, SearchItem.SearchOperationQualifier.SearchOperationQualifierValue);
                    foreach (ObjectSearchCriteria oscObjType in objTypeCriteria)
                    {
                        ObjectType objType;
                        try
                        {
                            // The value is tried first as an integer, such as "3", and then as an
                            // enum member name, such as a type's name, through Enum.Parse, which
                            // is case-sensitive here; only when both fail is a ValidationException
                            // thrown.
                            objType =
                                (ObjectType)
                                    int.Parse(oscObjType.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            try
                            {
                                objType = (ObjectType)Enum.Parse(typeof(ObjectType), oscObjType.Value);
                            }
                            catch
                            {
                                throw new ValidationException(Enum.GetName(typeof(ObjectSearchField), oscObjType.Field), oscObjType.Value);
                            }
                        }

                        // Each API type is turned into the library's type string through its
                        // integer index before it is added to the list.
                        srchObjType.Values.Add(ObjectTypes.ObjectTypeFromIndex((int)objType));
                    }
                    srchItms.Add(srchObjType);
                }

                //ReleaseStateId
                IEnumerable<ObjectSearchCriteria> releaseStateIdCriteria = criteria.Where<ObjectSearchCriteria>(c => c.Field == ObjectSearchField.ReleaseStateId);
                if (releaseStateIdCriteria.Count() > 0)
                {
                    var srchReleaseState = new SearchItem("RELEASESTATEID", SearchItem.SearchOperation.SearchOperationInList, SearchItem.SearchOperationQualifier.SearchOperationQualifierValue);
                    foreach (ObjectSearchCriteria oscReleaseState in releaseStateIdCriteria)
                    {
                        int releaseStateIdParsed = 0;
                        bool success = int.TryParse(oscReleaseState.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out releaseStateIdParsed);
                        if (!success)
                        {
                            throw new ValidationException(Enum.GetName(typeof(ObjectSearchField), oscReleaseState.Field), oscReleaseState.Value);
                        }
                        srchReleaseState.Values.Add(releaseStateIdParsed);
                    }
                    srchItms.Add(srchReleaseState);
                }

                //IsTemplate
                IEnumerable<ObjectSearchCriteria> isTmplIdCriteria = criteria.Where<ObjectSearchCriteria>(c => c.Field == ObjectSearchField.IsTemplate);
                if(isTmplIdCriteria.Count() > 1)
                    throw new ValidationException(Enum.GetName(typeof(ObjectSearchField), ObjectSearchField.IsTemplate), string.Empty, "Only one IsTemplate search criteria can be processed.");
                if (isTmplIdCriteria.Count() == 1)
                {
                    bool isTmplParsed = false;
                    ObjectSearchCriteria oscIsTemp = isTmplIdCriteria.First();
                    bool success = bool.TryParse(oscIsTemp.Value, out isTmplParsed);
                    if (!success)
                    {
                        throw new ValidationException(Enum.GetName(typeof(ObjectSearchField), oscIsTemp.Field), oscIsTemp.Value);
                    }
                    SearchItem srchIsTemplate = new SearchItem("TEMPLATE", SearchItem.SearchOperation.SearchOperationEqual, SearchItem.SearchOperationQualifier.SearchOperationQualifierValue,
                        isTmplParsed ? "1" : "0");
                    srchItms.Add(srchIsTemplate);
                }

                //ModifiedFromDate
                IEnumerable<ObjectSearchCriteria> modifiedFromCriteria = criteria.Where<ObjectSearchCriteria>(c => c.Field == ObjectSearchField.ModifiedFromDate);
                if (modifiedFromCriteria.Count() > 1)
                    throw new ValidationException(Enum.GetName(typeof(ObjectSearchField), ObjectSearchField.ModifiedFromDate), string.Empty, "Only one ModifiedFrom search criteria can be processed.");
                if (modifiedFromCriteria.Count() == 1)
                {
                    ObjectSearchCriteria modifiedFromCriteriaObj = modifiedFromCriteria.First();
                    // DateTime.TryParse without a culture uses the server's current culture, so
                    // the day and month order of the input is read by that culture; the MinValue
                    // start value is overwritten by the parse.
                    DateTime modifiedFromParsed = DateTime.MinValue;
                    bool success = DateTime.TryParse(modifiedFromCriteriaObj.Value, out modifiedFromParsed);
                    if (!success)
                    {
                        throw new ValidationException(Enum.GetName(typeof(ObjectSearchField), modifiedFromCriteriaObj.Field), modifiedFromCriteriaObj.Value);
                    }
                    // Both date bounds use inclusive comparisons on MODIFIED, so giving
                    // ModifiedFromDate and ModifiedToDate together forms a closed range made of
                    // two items.
                    SearchItem srchModifiedFrom = new SearchItem("MODIFIED", SearchItem.SearchOperation.SearchOperationGreaterThanEqualTo, SearchItem.SearchOperationQualifier.SearchOperationQualifierValue,
                        modifiedFromParsed);
                    srchItms.Add(srchModifiedFrom);
                }

                //ModifiedToDate
                IEnumerable<ObjectSearchCriteria> modifiedToCriteria = criteria.Where<ObjectSearchCriteria>(c => c.Field == ObjectSearchField.ModifiedToDate);
                if (modifiedToCriteria.Count() > 1)
                    throw new ValidationException(Enum.GetName(typeof(ObjectSearchField), ObjectSearchField.ModifiedToDate), string.Empty, "Only one ModifiedTo search criteria can be processed.");
                if (modifiedToCriteria.Count() == 1)
                {
                    ObjectSearchCriteria modifiedToCriteriaObj = modifiedToCriteria.First();
                    DateTime modifiedToParsed = DateTime.MaxValue;
                    bool success = DateTime.TryParse(modifiedToCriteriaObj.Value, out modifiedToParsed);
                    if (!success)
                    {
                        throw new ValidationException(Enum.GetName(typeof(ObjectSearchField), modifiedToCriteriaObj.Field), modifiedToCriteriaObj.Value);
                    }
                    SearchItem srchModifiedTo = new SearchItem("MODIFIED", SearchItem.SearchOperation.SearchOperationLessThanEqualTo, SearchItem.SearchOperationQualifier.SearchOperationQualifierValue,
                        modifiedToParsed);
                    srchItms.Add(srchModifiedTo);
                }

                //VariableAssignment
                IEnumerable<ObjectSearchCriteria> varAssignCriteria = criteria.Where<ObjectSearchCriteria>(c => c.Field == ObjectSearchField.VariableAssignment);
                if (varAssignCriteria.Count() > 0)
                {
                    SearchItem srchVarAssign = new SearchItem("VARIABLEASSIGNMENT", SearchItem.SearchOperation.SearchOperationInList, SearchItem.SearchOperationQualifier.SearchOperationQualifierValue);
                    foreach (ObjectSearchCriteria oscVariableAssignment in varAssignCriteria)
                    {
                        // Variable assignment values are passed on as raw strings, with no parsing
                        // or validation.
                        srchVarAssign.Values.Add(oscVariableAssignment.Value);
                    }
                    srchItms.Add(srchVarAssign);
                }
                
                // Every item built above goes into one SearchItems collection for a single search
                // call; how the library combines them is up to ObjectSearch.
                ObjectSearching search = new ObjectSearching();
                var objects = search.ObjectSearch(this.Library, srchItms, null);
                RelationsSorter.Sort(objects, sortBy, sortDirection);

                List<ObjectBrief> results = new List<ObjectBrief>();
                foreach (Relation relation in objects)
                {
                    results.Add(DtoFactory.CreateObjectBrief(relation));
                }

                return results;
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Returns the exported XML as a string by serialising the document from GetXmlAsDocument,
        /// so the permission checks and the parse step happen there.
        /// </summary>
        public string GetXml(int objectId)
        {
            ValidateMethodCall(AccessType.None);  
            try
            {
                var xmlDoc = GetXmlAsDocument(objectId);

                return xmlDoc.InnerXml;
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Exports one object's full XML. GetObjectBrief first confirms the object exists and is
        /// readable, then the folder and release state are checked again for Read. The relation is
        /// wrapped in a one-item Relations collection so XMLExport can export all fields to an
        /// in-memory string. That string is then parsed into an XmlDocument.
        /// </summary>
        public System.Xml.XmlDocument GetXmlAsDocument(int objectId)
        {
            ValidateMethodCall(AccessType.None);
            try
            {
                var objectBrief = this.GetObjectBrief(objectId);

                this.EnsurePermissions(objectBrief.FolderId, objectBrief.ReleaseStateId, Permission.Read);

                // The relation is fetched only after the permission checks have passed.
                Relation relation = this.Library.GetRelation(objectId, true);

                Relations relations = new Relations(this.Library);
                relations.Add(relation);

                XMLExport exporter = new XMLExport(this.Library);
                exporter.Objects = relations;
                exporter.Contents = XmlContents.AllFields;
                exporter.ExportMode = XMLExport.ExportTarget.XmlString;
                // ExportMode XmlString leaves the result in ExportedXml instead of writing a file,
                // and the parse below reads it from there.
                exporter.Export(false);

                try
                {
                    var xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(exporter.ExportedXml);
                    return xmlDoc;
                }
                catch (Exception ex)
                {
                    // The original parse error is written only to the log, together with the
                    // object id.
                    _logger.Error(string.Format(CultureInfo.InvariantCulture, "Failed to create XML for object: {0}", objectId), ex);
                    // The exception thrown to the caller holds only the message; it has no inner
                    // exception, so the log is the only place that keeps the cause.
                    throw new Exception(string.Format(CultureInfo.InvariantCulture, "Failed to create XML for object: {0}", objectId));
                }
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Imports objects from an XML string. It loads or reuses the static GUID cache, answers
        /// the importer's prompts from the arguments, parses the XML, accepts every parsed object,
        /// and runs the import. A false result from either the load or the import step throws a
        /// generic exception.
        /// </summary>
        public void SaveXml(string xml, bool createFolders, bool createVariables)
        {
            ValidateMethodCall(AccessType.Read);
            try
            {
                // The cache is rebuilt when it was never loaded or when the library's database
                // name differs from the one it was loaded for, so switching libraries does not
                // reuse GUIDs from another database.
                if (_libraryDescriptionForCache == null ||
                    _libraryDescriptionForCache != Library.DBName ||
                    _cacheGUIDS == null)
                {
                    _libraryDescriptionForCache = Library.DBName;
                    _cacheGUIDS = this.Library.GetGUIDS();
                }

                var xmlImport = new XMLImport(this.Library);
                // The importer's question about preserving object ids is answered true on every
                // call; callers cannot change it.
                bool preserveObjectIDs = true;

                xmlImport.ImportType = XMLImport.XMLImportType.XMLImportStandard;
                // The importer raises these events to ask questions, and each handler writes the
                // answer through its ref parameter; the lambdas capture this call's arguments.
                xmlImport.PromptCreateFolder += 
                    (ref bool isCreateFolder) =>
                    {
                        isCreateFolder = createFolders;
                    };
                xmlImport.PromptCreateVariable += 
                    (ref bool isCreateVariables) => 
                    {
                        isCreateVariables = createVariables;
                    };
                xmlImport.PromptPreserveObjectIDs +=
                    (ref bool isPreserveObjectIDs) =>
                    {
                        isPreserveObjectIDs = preserveObjectIDs;
                    };

                // The cached GUID collection is handed to the loader together with the XML.
                bool success = xmlImport.LoadXMLString(xml, _cacheGUIDS);

                if (!success)
                {
                    throw new Exception("XML not saved successfully.");
                }

                // No objects are filtered out: each object parsed from the XML is marked as
                // accepted before Import runs.
                foreach (BelbeDor.Relation newRel in xmlImport.Objects)
                {
                    xmlImport.AcceptedObjects.Add(newRel);
                }

                success = xmlImport.Import();

                if (!success)
                {
                    throw new Exception("XML not saved successfully.");
                }

                if (createFolders)
                {
                    // Runs only when folder creation was allowed; it reloads the current user's
                    // folder rights after the import.
                    Library.CurrentUser.RefreshFolderRights(true);
                }
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Requests a write lock on one object. LockObject returns lock details when the object is
        /// already held. An existing lock owned by this same session counts as success, and a lock
        /// owned by another session throws a LockException naming its holder.
        /// </summary>
        public void Lock(int objectId)
        {
            ValidateMethodCall(AccessType.Read);  
            try
            {
                LockType lockType = LockType.WriteLock;
                bool isWriteLock = false;
                // These ref arguments are needed by LockObject's signature; their values after the
                // call are not read here.
                int lockTypeReason = 0;

                LockByUserException lockByUser = this.Library.Locking.LockObject(objectId, ref lockType, ref isWriteLock, ref lockTypeReason);

                if ((lockByUser != null) && (lockByUser.SessionID != this.Library.CurrentUser.SessionID))
                {
                    throw new LockException(objectId, lockByUser.LockedBy);
                }
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Locks ids one at a time through Lock; the first failure stops the loop, and locks
        /// already taken for earlier ids stay in place.
        /// </summary>
        public void LockMultiple(IList<int> objectIds)
        {
            ValidateMethodCall(AccessType.Read);  
            try
            {
                foreach (int objectId in objectIds)
                {
                    this.Lock(objectId);
                }
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Releases one object's lock, passing false for breaking relation locks.
        /// </summary>
        public void Unlock(int objectId)
        {
            ValidateMethodCall(AccessType.Read);  
            try
            {
                bool breakRelationLocks = false;
                this.Library.Locking.UnlockObject(objectId, ref breakRelationLocks);
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Unlocks ids in order through Unlock and stops at the first failure, leaving later ids
        /// locked.
        /// </summary>
        public void UnlockMultiple(IList<int> objectIds)
        {
            ValidateMethodCall(AccessType.Read);
            try
            {
                foreach (int objectId in objectIds)
                {
                    this.Unlock(objectId);
                }
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Returns null when the object is not locked; otherwise the lock details filled in by
        /// IsObjectLocked2 are turned into a DTO using the library and the caller's credentials.
        /// </summary>
        public ObjectLockInformation GetLockInformation(int objectId)
        {
            ValidateMethodCall(AccessType.None);
            try
            {
                bool isRelationLock = false;
                LockByUserException lockInfo = null;
                var isLocked = this.Library.Locking.IsObjectLocked2(
                    objectId, false, ref isRelationLock, 
                    ref lockInfo);

                if (!isLocked)
                {
                    return null;
                }

                return DtoFactory.CreateObjectLockInformation(lockInfo, Library, UserCredentials);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Takes no ids; it delegates to the library's UpdateObjectLocks.
        /// </summary>
        public void RenewLocks()
        {
            ValidateMethodCall(AccessType.Read);  
            try
            {
                this.Library.Locking.UpdateObjectLocks();
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Creates and commits a new object of the given type in a folder, optionally based on a
        /// template. The template is checked and applied before the first Commit. Once the object
        /// is committed and has an id, the template's variable assignments are copied over when
        /// there are any, and for books the template's contents nodes are cloned. The new GUID is
        /// also added to the static import cache.
        /// </summary>
        public ObjectBrief Create(ObjectType objectType, string description, int basedOnId, int folderId)
        {
            ValidateMethodCall(AccessType.Read);  
            try
            {
                // Create permission is checked for the type and folder before any object exists.
                this.EnsureObjectCreatePermissions(objectType, folderId, false);
				
				BaseObject newObject = this.Library.NewObject(ObjectTypes.ObjectTypeFromIndex((int)objectType)) as BaseObject;
                newObject.FolderID = folderId;
                newObject.Description = description;

                if (basedOnId > 0)
                {
                    ObjectBrief templateObject = this.GetObjectBrief(basedOnId);

                    // Same template rule as ApplyTemplate: it must be flagged as a template and
                    // have the requested type, otherwise the error carries basedOnId.
                    if (!(templateObject.IsTemplate && templateObject.ObjectType == objectType))
                    {
                        throw new IdentifierException(basedOnId);
                    }

                    newObject.ApplyTemplate(basedOnId);
                }
				
				newObject.Commit();
                // Keeps the SaveXml GUID cache in step with the new object, so a later import sees
                // this GUID without reloading; this does nothing while the cache has not been
                // loaded.
                this.CacheGuidAdd(newObject.ObjectID, newObject.ObjtGUID);

                if (basedOnId > 0)
                {
                    // The template is reopened by id and type so that its assignments and nodes
                    // can be read after the new object's commit.
                    var templateBaseObject = this.Library.ObjectFactory.OpenObject(basedOnId, ObjectTypes.ObjectTypeFromIndex((int)objectType), true);
                    
                    if(templateBaseObject.VariableAssignments.Count > 0) /*dont overwrite the variables that the template has applied to this newly created object. only do this operation if the template has variable assignments..*/
                    {
                        newObject.VariableAssignments = templateBaseObject.VariableAssignments;
                    }

                    if (objectType == ObjectType.Book)
                    {
                        var bookNewObject = newObject as BelbeDor.Book;
						var bookTemplateObject = templateBaseObject as BelbeDor.Book;
						// Points the new book's node collection at the new object's id before the
						// template's nodes are added to it.
						bookNewObject.ContentsNodes.ObjectID = newObject.ObjectID;
						int i = 1;
						foreach (BelbeDor.TreeNode currTreeNode in bookTemplateObject.ContentsNodes)
                        {
                            // The sequence is copied into a local because C# cannot pass a
                            // property by ref, and Add takes the sequence by reference.
                            int clonedTreeNodeSeq = currTreeNode.Sequence;
                            //clone the tree node from the template
							bookNewObject.ContentsNodes.Add(currTreeNode, ref clonedTreeNodeSeq);
                            i++;
						}
                        // Contents nodes are stored by their own call, separate from the Commit
                        // above, so the cloned nodes are saved only here.
                        bookNewObject.SaveContentsNodes();

                    } 
                }

                return DtoFactory.CreateObjectBrief(newObject);
            }
			catch (Exception ex)
			{
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Adds an entry to the static cache with the id as the item and the GUID as the key. It
        /// does nothing until SaveXml has loaded the cache.
        /// </summary>
        private void CacheGuidAdd(int objectId, string objectGuid)
        {
            if (_cacheGUIDS != null)
			{
				_cacheGUIDS.Add(objectId, objectGuid, null, null);
			}
        }

        /// <summary>
        /// Lists objects linked to one object. Uses returns its children; any other relationship
        /// value returns its parents. The object is loaded first because both queries need its type
        /// string. Results are not checked for permission here.
        /// </summary>
        public IList<ObjectBrief> GetRelated(int objectId, ObjectRelationship relationship)
        {
            ValidateMethodCall(AccessType.None);
            try
            {
                List<ObjectBrief> results = new List<ObjectBrief>();
                var obj = new BaseObject(this.Library, objectId);
                string objectType = obj.ObjectType;

                ImmediateRelations relations = new ImmediateRelations(this.Library);
                BelbeDor.Relations rsRelations;

                if (relationship == ObjectRelationship.Uses)
                {
                    rsRelations = relations.GetChildren(objectId, objectType, true, null);
                }
                else
                {
                    rsRelations = relations.GetRelationsForObjectParents(objectId, objectType, true);
                }

                foreach (BelbeDor.Relation relation in rsRelations)
                {
                    results.Add(DtoFactory.CreateObjectBrief(relation));
                }

                return results; 
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Finds every template of one type with TEMPLATE = 1. When isTemplate is false, templates
        /// whose description contains "*" are left out; when it is true, all are returned. For
        /// example, with templates "Report" and "*Old report", false returns only "Report".
        /// </summary>
        public IList<ObjectBrief> GetTemplates(ObjectType objectType, bool isTemplate)
        {
            ValidateMethodCall(AccessType.None);  
            try
            {
                List<ObjectBrief> templates = new List<ObjectBrief>();
                SearchItems srchItms = new SearchItems();

                SearchItem srch = new SearchItem("OBJECTTYPE", SearchItem.SearchOperation.SearchOperationEqual, SearchItem.SearchOperationQualifier.SearchOperationQualifierValue);
                srch.Value = ObjectTypes.ObjectTypeFromIndex((int)objectType);
                srchItms.Add(srch);

                SearchItem srchTmpl = new SearchItem("TEMPLATE", SearchItem.SearchOperation.SearchOperationEqual, SearchItem.SearchOperationQualifier.SearchOperationQualifierValue);
                // Assigned as the integer 1, whereas Search sends the string "1" for the same
                // field.
                srchTmpl.Value = 1;
                srchItms.Add(srchTmpl);

                var search = new ObjectSearching();
                var relations = search.ObjectSearch(Library, srchItms, null);

                foreach (BelbeDor.Relation relation in relations)
                {
                    if (isTemplate || !relation.Description.Contains("*"))
                    {
                        templates.Add(DtoFactory.CreateObjectBrief(relation));
                    }
                }

                return templates;
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Lists templates matching the object's type. When the object is itself a template, all of
        /// them are returned. Otherwise, templates whose description contains "*" are dropped,
        /// except the object's own BasedOnId template, so a starred template already in use still
        /// appears.
        /// </summary>
        public IList<ObjectBrief> GetTemplatesForObject(int objectId)
        {
            ValidateMethodCall(AccessType.None);
            try
            {
                var templates = new List<ObjectBrief>();
                var obj = this.GetObjectBrief(objectId);

                var srchItms = new SearchItems();
                var srch = new SearchItem("OBJECTTYPE", SearchItem.SearchOperation.SearchOperationEqual,
                    SearchItem.SearchOperationQualifier.SearchOperationQualifierValue);
                srch.Value = ObjectTypes.ObjectTypeFromIndex((int)obj.ObjectType);
                srchItms.Add(srch);

                var srchTmpl = new SearchItem("TEMPLATE", SearchItem.SearchOperation.SearchOperationEqual,
                    SearchItem.SearchOperationQualifier.SearchOperationQualifierValue);
                srchTmpl.Value = 1;
                srchItms.Add(srchTmpl);

                var search = new ObjectSearching();
                var relations = search.ObjectSearch(Library, srchItms, null);

                foreach (BelbeDor.Relation relation in relations)
                {
                    if (obj.IsTemplate || !relation.Description.Contains("*") || relation.ObjectID == obj.BasedOnId)
                    {
                        templates.Add(DtoFactory.CreateObjectBrief(relation));
                    }
                }

                return templates;
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Loads an object's history after a read permission check. The history is addressed by
        /// both the id and its GUID. inDatabaseOnly true selects LoadFromFileOnly and false selects
        /// LoadSmart. Each item becomes a DTO, in the order the history enumerates them.
        /// </summary>
        public IList<ObjectHistoryItem> GetHistory(int objectId, bool inDatabaseOnly)
        {
            ValidateMethodCall(AccessType.None);  
            try
            {
                this.EnsurePermissionsForObject(objectId, Permission.Read);

                List<ObjectHistoryItem> results = new List<ObjectHistoryItem>();

                BelbeDor.History history = new BelbeDor.History(Library);
                history.ObjectID = objectId;
                history.GUID = Library.GetGUIDFromObjectID(objectId);
                history.LoadStatus = inDatabaseOnly ?
										BelbeDor.History.StatusType.LoadFromFileOnly :
										BelbeDor.History.StatusType.LoadSmart;
                history.Load();

                foreach (BelbeDor.HistoryItem historyItem in history)
                {
                    var objHistoryItem = DtoFactory.CreateObjectHistoryItem(historyItem);
                    results.Add(objHistoryItem);
                }

                return results;
            }
			catch (Exception ex)
			{
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Returns the stored XML of one history entry. The history is always loaded with
        /// LoadFromFileOnly and searched linearly, and the first entry whose ModifiedID matches is
        /// returned. No match throws an IdentifierException carrying modifiedId.
        /// </summary>
        public string GetXmlFromHistory(int objectId, int modifiedId)
        {
            ValidateMethodCall(AccessType.None);
            try
            {
                this.EnsurePermissionsForObject(objectId, Permission.Read);

                BelbeDor.History history = new BelbeDor.History(Library);
                history.ObjectID = objectId;
                history.GUID = Library.GetGUIDFromObjectID(objectId);
                history.LoadStatus = BelbeDor.History.StatusType.LoadFromFileOnly;
                history.Load();

                foreach (BelbeDor.HistoryItem historyItem in history)
                {
                    if (historyItem.ModifiedID == modifiedId)
                    {
                        return historyItem.ObjectXML;
                    }
                }

                throw new IdentifierException(modifiedId);
            }
			catch (Exception ex)
			{
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Moves one object by wrapping its id in a list for MoveMultiple and returning the single
        /// brief it yields.
        /// </summary>
        public ObjectBrief Move(int objectId, int destinationFolderId)
        {
            ValidateMethodCall(AccessType.Read);  
            try
            {
				IList<ObjectBrief> movedObjects = this.MoveMultiple(new List<int>{objectId}, destinationFolderId);

                return movedObjects[0];
            }
			catch (Exception ex)
			{
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Moves objects to a folder under a lock on all of them. Only the destination folder is
        /// checked for Write. Each id is passed with an empty name and an Unknown type, and the
        /// move service runs synchronously. The briefs are read again afterwards, in input order,
        /// through GetObjectBriefs.
        /// </summary>
        public IList<ObjectBrief> MoveMultiple(IList<int> objectIds, int destinationFolderId)
        {
            ValidateMethodCall(AccessType.Read);
            try
            {
                using (ImplicitObjectLocker locker = new ImplicitObjectLocker(this, objectIds))
                {
                    this.EnsurePermissions(destinationFolderId, Permission.Write);
                    BelbeDor.Service.TemplateService moveService = new BelbeDor.Service.TemplateService(this.Library);
                    // Running synchronously means MoveObjects has finished before the briefs below
                    // are read, so they show the new folder.
                    moveService.RunServiceAsync = false;
                    ObjectDataItems<ObjectDataItem> objectItems = new ObjectDataItems<ObjectDataItem>();
					foreach (int objectId in objectIds)
					{
						objectItems.Add(new ObjectDataItem(objectId, string.Empty, BelbeDor.Common.ObjectType.Unknown));
					}
					moveService.MoveObjects(objectItems, destinationFolderId);


                    return this.GetObjectBriefs(objectIds);
                }
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Copies an object into a new one. The target folder is the requested one when folderId is
        /// greater than zero, and the original's folder otherwise. Write permission is checked
        /// against that folder and the state the copy will have. The copy gets the original's
        /// fields through CopyTo, then its own description, Status 1, Version 1, its folder and
        /// optionally the default state. It is then committed and unlocked.
        /// </summary>
        public ObjectBrief DuplicateToFolderWithDescription(int objectId, int folderId, string description)
        {
            ValidateMethodCall(AccessType.Read);
            try
            {
                var originalObject = this.Library.ObjectFactory.OpenObject(objectId, null, true);

                // For example, folderId 0 or -3 keeps the original's folder, while 15 places the
                // copy in folder 15.
                int actualFolderId = originalObject.FolderID;
                if (folderId > 0)
                {
                    actualFolderId = folderId;
                }

                // The new object will be released if the library is configured to do so
                if (this.Library.LibraryOptions.DefaultReleaseState > 0)
                {
                    // Permission is checked against the state the copy will actually receive,
                    // which is the library's default release state when one is configured.
                    this.EnsurePermissions(actualFolderId, this.Library.LibraryOptions.DefaultReleaseState, Permission.Write);
                }
                else
                {
                    this.EnsurePermissions(actualFolderId, originalObject.StateID, Permission.Write);
                }

                BaseObject newObject = (BaseObject)this.Library.NewObject(originalObject.ObjectType);
                
                originalObject.CopyTo(ref newObject);
                
                //if desc not specific apply a default copy of description
                if (string.IsNullOrEmpty(description))
                {
                    // With no description given, the copy of an object described as "Invoice" is
                    // named "Copy of Invoice".
                    newObject.Description = string.Format("Copy of {0}", originalObject.Description);
                }
                else
                {
                    newObject.Description = description;
                }

                // Status 1 is the value SetActiveVersion treats as already active, so the copy
                // starts as active version 1 rather than inheriting the original's version.
                newObject.Status = 1;     
                newObject.Version = 1;
                newObject.FolderID = actualFolderId;

                // The new object will be released if the library is configured to do so
                if (this.Library.LibraryOptions.DefaultReleaseState > 0)
                {
                    newObject.StateID = this.Library.LibraryOptions.DefaultReleaseState;
                }
                
                newObject.Commit();
                // Releases the lock on the new object once it has been committed.
                newObject.UnlockObject();

                return DtoFactory.CreateObjectBrief(newObject);
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        public ObjectBrief DuplicateToFolder(int objectId, int folderId)
        {
            // Passes a null description, so the copy is named "Copy of" plus the original's
            // description.
            return DuplicateToFolderWithDescription(objectId,folderId,null);
        }

        public ObjectBrief DuplicateWithDescription(int objectId, string description)
        {
            // Passes folder 0, which keeps the copy in the original's folder.
            return DuplicateToFolderWithDescription(objectId, 0, description);
        }

        public ObjectBrief Duplicate(int objectId)
        {
            // Passes both defaults: the original's folder and a "Copy of" description.
            return DuplicateToFolderWithDescription(objectId, 0, null);
        }

        /// <summary>
        /// Redirects the relations of one object to another. Write permission is checked only on
        /// the object being replaced; the replacement object is not loaded or checked here.
        /// </summary>
        public void Replace(int objectIdToReplace, int objectIdToReplaceWith)
        {
            ValidateMethodCall(AccessType.Read);  
            try
            {
                BaseObject obj = new BaseObject(this.Library, objectIdToReplace);

                this.EnsurePermissions(obj.FolderID, obj.StateID, Permission.Write);

                this.Library.ReplaceRels(objectIdToReplace, objectIdToReplaceWith, obj.ObjectType, false);
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Creates a new version under a lock and returns the brief of the new version object, not
        /// of the original. Objects of type "STYLE" are refused before the ChangeVersion permission
        /// check.
        /// </summary>
        public ObjectBrief CreateVersion(int objectId)
        {
            ValidateMethodCall(AccessType.Read);  
            try
            {
                using (ImplicitObjectLocker locker = new ImplicitObjectLocker(this, objectId))
                {
                    BaseObject obj = this.Library.ObjectFactory.OpenObject(objectId, null, true);

                    if (obj.ObjectType == "STYLE")
                    {
                        throw new OperationException("You cannot create new versions of style objects.");
                    }

                    this.EnsurePermissions(obj.FolderID, obj.StateID, Permission.ChangeVersion);

                    BaseObject newObject = obj.NewVersion();

                    return DtoFactory.CreateObjectBrief(newObject);
                }
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Makes an existing version the active one. It refuses "STYLE" objects and objects whose
        /// Status is already 1, then checks ChangeVersion permission, then calls MakeActive and
        /// Commit.
        /// </summary>
        public Belbedor.API.Dto.ObjectBrief SetActiveVersion(int objectId)
        {
            ValidateMethodCall(AccessType.Read);  
            try
            {
                using (ImplicitObjectLocker locker = new ImplicitObjectLocker(this, objectId))
                {
                    BaseObject obj = this.Library.ObjectFactory.OpenObject(objectId, null, true);

                    if (obj.ObjectType == "STYLE")
                    {
                        throw new OperationException("Style objects can't have versions.");
                    }

                    if (obj.Status == 1)
                    {
                        throw new OperationException("Object is already active.");
                    }

                    this.EnsurePermissions(obj.FolderID, obj.StateID, Permission.ChangeVersion);

                    try
                    {
                        obj.MakeActive();

                        obj.Commit();
                    }
                    catch (Exception)
                    {
                        // Any failure from MakeActive or Commit is replaced by this fixed message,
                        // and the original exception is not kept.
                        throw new OperationException("Unexpected exception versioning object.");
                    }

                    return DtoFactory.CreateObjectBrief(obj);
                }
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Delegates to the bulk method with a one-item list; the method validation and the lock
        /// happen there.
        /// </summary>
        public void ChangeReleaseState(int objectId, int releaseStateId)
        {
            try
            {
                this.ChangeReleaseStateMultiple(new List<int> { objectId }, releaseStateId);
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Changes the release state of several objects at once. Under a lock on all ids, it
        /// validates the target state through the ReleaseState service, loads the relations for the
        /// ids, and runs a bulk change. StateUserCannotTarget maps to a PermissionsException and
        /// LockError to a LockException; any other result returns normally.
        /// </summary>
        public void ChangeReleaseStateMultiple(IList<int> objectIds, int releaseStateId)
        {
            ValidateMethodCall(AccessType.Read);
            try
            {
                using (ImplicitObjectLocker locker = new ImplicitObjectLocker(this, objectIds))
                {
                    var releaseStateService = this.GetServiceInstance<ReleaseState>();

                    var isValidReleaseState = releaseStateService.IsValidReleaseStateId(releaseStateId);
                    if (!isValidReleaseState)
                    {
                        throw new IdentifierException(releaseStateId);
                    }

                    ListOfIDs ids = new ListOfIDs();
                    ids.AddRange(objectIds);

                    // The ids are copied into the library's ListOfIDs type because
                    // GetRelationsForListOfObjects takes that type rather than an IList.
                    Relations relations = this.Library.GetRelationsForListOfObjects(ids, true, false);

                    BulkReleaseStateChange releaseStateChange = new BulkReleaseStateChange(this.Library, releaseStateId,
                                                                                              relations);

                    var result = releaseStateChange.ReleaseStateChange();
                    switch (result)
                    {
                        case BulkReleaseStateChange.ReleaseStateResult.StateUserCannotTarget:
                            throw new PermissionsException();
                        case BulkReleaseStateChange.ReleaseStateResult.LockError:
                            throw new LockException();
                    }
                }
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Loads the object and returns its VariantHasChildren flag; no permission check is made.
        /// </summary>
        public bool IsVariantParent(int objectId)
        {
            ValidateMethodCall(AccessType.None);  
            try
            {
                BaseObject obj = new BaseObject(this.Library, objectId);
                return obj.VariantHasChildren;
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// A single static logger serves the whole service; GetXmlAsDocument uses it to record
        /// parse failures.
        /// </summary>
        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(ObjectCommon));

        //cache the guids for the SaveXml import operation..
		private static Collection _cacheGUIDS;
		/// <summary>
		/// Holds the DBName of the library the static GUID cache was loaded from; SaveXml compares
		/// it with the current DBName and reloads the cache when they differ.
		/// </summary>
		private static string _libraryDescriptionForCache;

        /// <summary>
        /// Asks the library for the current user's recently modified objects, up to the given
        /// limit, through the security-aware relation query. A null result is returned as null
        /// rather than as an empty list; otherwise each relation becomes a brief.
        /// </summary>
        public List<ObjectBrief> GetRecentlyModified(int limit)
        {
            ValidateMethodCall(AccessType.None);
            try
            {
                Relations objectRelations =
                    Library.RelationFactory.GetRelationsWithSecurity(new
                        RecentlyModified(Library.CurrentUser.UserID, limit));

                if (objectRelations == null)
                {
                    return null;
                }

                return objectRelations
                    .Cast<Relation>()
                    .Select(relation => DtoFactory.CreateObjectBrief(relation))
                    .ToList();
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Deletes one object under a lock after a Delete permission check. Relation locks are
        /// broken, and any result other than -1 from DeleteObject is reported as an error about
        /// relationships.
        /// </summary>
        public void Delete(int objectId)
        {
            ValidateMethodCall(AccessType.Read);
            try
            {
                using (ImplicitObjectLocker locker = new ImplicitObjectLocker(this, objectId))
                {
                    this.EnsurePermissionsForObject(objectId, Permission.Delete);

                    bool isBreakRelationLocks = true; //relations are always clobbered, due to circular lock dependency issue
                    int result = this.Library.DeleteObject(objectId, ref isBreakRelationLocks);
                    if (result != -1)
                    {
                        throw new OperationException("Object can't be deleted because it has relationships to other objects.");
                    }
                }
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Deletes several objects under one lock. Delete permission is checked for every id first,
        /// then ValidateDeletion rejects the batch if anything outside it still references one of
        /// them, and only then are the objects deleted one by one.
        /// </summary>
        public void DeleteMultiple(IList<int> objectIds)
        {
            ValidateMethodCall(AccessType.Read);
            try
            {
                using (ImplicitObjectLocker locker = new ImplicitObjectLocker(this, objectIds))
                {
                    foreach (int objectId in objectIds)
                    {
                        this.EnsurePermissionsForObject(objectId, Permission.Delete);
                    }

                    this.ValidateDeletion(objectIds);

                    // Unlike Delete, relation locks are not broken here, and the return value of
                    // DeleteObject is not checked.
                    bool isBreakRelationLocks = false;
                    foreach (int objectId in objectIds)
                    {
                        this.Library.DeleteObject(objectId, ref isBreakRelationLocks);
                    }
                }
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        /// <summary>
        /// Throws if any object in the batch has a parent that is not itself in the batch. For
        /// example, deleting A and B where A is B's only parent passes, but if C also references B
        /// and C is not in the list, the whole batch is refused before anything is deleted.
        /// </summary>
        private void ValidateDeletion(IList<int> objectIdsToDelete)
        {
            foreach (int objectId in objectIdsToDelete)
            {
                var obj = new BaseObject(Library, objectId);
                var relations = new ImmediateRelations(Library);
                var parents = relations.GetRelationsForObjectParents(obj.ObjectID, obj.ObjectType, true);

                foreach (BelbeDor.Relation parent in parents)
                {
                    // Contains scans the list linearly, so the check costs about the batch size
                    // times the number of parents.
                    if (!objectIdsToDelete.Contains(parent.ObjectID))
                    {
                        throw new OperationException("Object can't be deleted because it is referenced by other objects.");
                    }
                }
            }
        }
    }
}
