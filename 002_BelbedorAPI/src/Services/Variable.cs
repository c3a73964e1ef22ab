/*
 * Exposes variable definitions and their assignments to objects as a WCF service, turning core
 * library objects into DTOs through DtoFactory. Every public method first checks the caller's read
 * or write access with ValidateMethodCall. It then does its work inside a try block whose
 * exceptions all go through WrapException. Lookups by id or name load the whole non-system
 * variable list through GetAll and search it in memory, while the variant list is built once and
 * then kept in the user cache. Write methods hold an ImplicitObjectLocker on the objects they
 * change while they load, edit and commit assignments, and several call Get first to reject
 * unknown variable ids.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Linq;
using Belbedor.API.Dto;
using Belbedor.API.Exceptions;
using Belbedor.API.Business;
using Belbedor.API.Server;

namespace Belbedor.API.Services
{
    /// <summary>
    /// With InstanceContextMode.Single, WCF routes every call to one shared instance, so per-call
    /// data must live in locals or in the cache, not in instance fields.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    [APIService(Address = "Variable", Contract = typeof(IVariable))]
    public class Variable : ServiceBase, IVariable
    {
        const string VARIABLES_ALL = "VARIABLES_EXCLUDING_SYS";
        /// <summary>
        /// Cache key for the variant list stored by GetAllVariants; it is paired with
        /// typeof(Variable) so it stays apart from entries of other services.
        /// </summary>
        private const string VARIANTS_ALL = "VARIANTS_ALL";

        private static readonly Belbedor.Framework.Logging.Logger _logger = Belbedor.Framework.Logging.LoggerManager.GetLogger(typeof(Variable));

        public Variable()
        {
        }

        public Belbedor.API.Dto.Variable Get(int variableId)
        {
            // Runs before the try block, so an access failure is not passed through WrapException.
            ValidateMethodCall(AccessType.AnyRead);

            try
            {
                // GetAll reloads and converts every non-system variable on each call, so a
                // single-id lookup costs a full load. Any id that GetAll does not return, such as
                // a built-in variable, ends in IdentifierException.
                List<Belbedor.API.Dto.Variable> variables = new List<Belbedor.API.Dto.Variable>(GetAll());
                Belbedor.API.Dto.Variable variable = variables.Find(v => v.VariableId == variableId);
                if (variable == null)
                    throw new IdentifierException(variableId);

                return variable;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public Belbedor.API.Dto.Variable GetByName(string name)
        {
            ValidateMethodCall(AccessType.AnyRead);

            try
            {
                List<Belbedor.API.Dto.Variable> variables = new List<Belbedor.API.Dto.Variable>(GetAll());
                // string.Compare with ignoreCase true makes the match case-insensitive, so
                // "Region" finds a variable named "REGION". The first match in load order wins.
                Belbedor.API.Dto.Variable variable = variables.Find(testVariable => string.Compare(testVariable.Name, name, true) == 0);
                if (variable == null)
                    throw new IdentifierException(name);

                return variable;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public Belbedor.API.Dto.Variable GetVariantByName(string name)
        {
            ValidateMethodCall(AccessType.AnyRead);

            try
            {
                // Unlike GetByName, this searches the cached variant list from GetAllVariants, so
                // a name found here may not be found by GetByName, and the reverse.
                List<Belbedor.API.Dto.Variable> variables = new List<Belbedor.API.Dto.Variable>(GetAllVariants());
                Belbedor.API.Dto.Variable variable = variables.Find(testVariable => string.Compare(testVariable.Name, name, true) == 0);
                if (variable == null)
                    throw new IdentifierException(name);

                return variable;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public IList<Belbedor.API.Dto.Variable> SearchByName(string searchName, bool isVariantsOnly)
        {
            ValidateMethodCall(AccessType.AnyRead);

            try
            {
                // The search runs over the non-system list from GetAll, not over the cached
                // variant list. With isVariantsOnly set, results are filtered by each variable's
                // IsVariantCriteria flag instead.
                IList<Belbedor.API.Dto.Variable> variables = GetAll();
                List<Belbedor.API.Dto.Variable> searchResults = new List<Belbedor.API.Dto.Variable>();

                foreach (Belbedor.API.Dto.Variable var in variables)
                {
                    // Both sides are upper-cased with the invariant culture, so this is a
                    // case-insensitive substring test: searching "reg" matches "Region" and
                    // "AllRegions".
                    if (var.Name.ToUpperInvariant().Contains(searchName.ToUpperInvariant()))
                    {
                        // When isVariantsOnly is false the first operand is true, so every name
                        // match is kept; when it is true, only variables flagged as variant
                        // criteria are kept.
                        if (!isVariantsOnly || (var.IsVariantCriteria))
                            searchResults.Add(var);
                    }
                }
                return searchResults;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Retrieves all variables, except built-in variables, which we don't want sys admins setting.
        /// </summary>
        public IList<Belbedor.API.Dto.Variable> GetAll()
        {
            ValidateMethodCall(AccessType.AnyRead);

            try
            {
                List<Belbedor.API.Dto.Variable> variables = new List<Belbedor.API.Dto.Variable>();
                // A fresh core collection is built from this.Library on every call; nothing here
                // is cached, unlike GetAllVariants.
                BelbeDor.Variables coreVariables = new BelbeDor.Variables(this.Library);
                // Fills coreVariables with the variable set that the summary above describes; each
                // entry is then turned into a DTO in the loop below.
                coreVariables.LoadVariablesExcludeSys(false);

                foreach (BelbeDor.Variable coreVariable in coreVariables.Values)
                {
                    variables.Add(DtoFactory.CreateVariable(coreVariable));
                }
                return variables;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Get all the variant variables.
        /// </summary>
        public IList<Belbedor.API.Dto.Variable> GetAllVariants()
        {
            ValidateMethodCall(AccessType.AnyRead);

            try
            {
                // The cache is checked first; a null result means nothing is stored yet, and only
                // then is the list built from the library.
                List<Belbedor.API.Dto.Variable> variants = Cache.UserCache.GetValue<List<Belbedor.API.Dto.Variable>>(VARIANTS_ALL, typeof(Variable));
                if (variants == null)
                {
                    variants = new List<Belbedor.API.Dto.Variable>();
                    // The core list comes from the library's own VariantVariablesCached call, and
                    // the converted DTO list is then stored under VARIANTS_ALL.
                    BelbeDor.Variables coreVariants = BelbeDor.Variables.VariantVariablesCached(this.Library);

                    foreach (BelbeDor.Variable coreVariable in coreVariants.Values)
                    {
                        variants.Add(DtoFactory.CreateVariable(coreVariable));
                    }
                    // Later calls return this stored list without reloading, so changes to variant
                    // variables are not seen here until the cache entry is gone.
                    Cache.UserCache.SetValue(VARIANTS_ALL, typeof(Variable), variants);
                }
                return variants;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public VariableAssignment GetAssignment(int objectId, int variableId)
        {
            ValidateMethodCall(AccessType.AnyRead);

            try
            {
                // Object existence is checked through the ObjectCommon service before the object
                // is loaded, so a bad objectId gives IdentifierException(objectId) rather than a
                // core load error.
                ObjectCommon objectCommon = GetServiceInstance<ObjectCommon>();
                if (!objectCommon.CheckExists(objectId))
                    throw new IdentifierException(objectId);

                BelbeDor.BaseObject obj = new BelbeDor.BaseObject(this.Library, objectId);

                // Scans the object's assignments for the first whose VariableID matches. If the
                // loop finds none, the code falls through to IdentifierException for the variable
                // id.
                foreach (KeyValuePair<int, BelbeDor.VariableAssignment> variableAssignment in obj.VariableAssignments)
                {
                    if (variableAssignment.Value.VariableID == variableId)
                    {
                        return DtoFactory.CreateVariableAssignment(variableAssignment.Value);
                    }
                }

                throw new IdentifierException(variableId);
            }

            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public VariableAssignment GetAssignmentByName(int objectId, string variableName)
        {
            ValidateMethodCall(AccessType.AnyRead);

            try
            {
                ObjectCommon objectCommon = GetServiceInstance<ObjectCommon>();
                if (!objectCommon.CheckExists(objectId))
                    throw new IdentifierException(objectId);

                BelbeDor.BaseObject obj = new BelbeDor.BaseObject(this.Library, objectId);

                foreach (KeyValuePair<int, BelbeDor.VariableAssignment> variableAssignment in obj.VariableAssignments)
                {
                    // The name match ignores case, as in GetByName. A missing name raises
                    // IdentifierException carrying the name rather than an id.
                    if (string.Compare(variableAssignment.Value.VariableName, variableName, true) == 0)
                    {
                        return DtoFactory.CreateVariableAssignment(variableAssignment.Value);
                    }
                }

                throw new IdentifierException(variableName);
            }

            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public IList<VariableAssignment> GetAssignments(int objectId)
        {
            ValidateMethodCall(AccessType.AnyRead);

            try
            {
                ObjectCommon objectCommon = GetServiceInstance<ObjectCommon>();
                if (!objectCommon.CheckExists(objectId))
                    throw new IdentifierException(objectId);

                List<Belbedor.API.Dto.VariableAssignment> returnList = new List<VariableAssignment>();

                // Every assignment on the object is converted, variant and non-variant alike;
                // GetVariantCriteria loads only the variant criteria.
                BelbeDor.BaseObject obj = new BelbeDor.BaseObject(this.Library, objectId);

                foreach (KeyValuePair<int, BelbeDor.VariableAssignment> variableAssignment in obj.VariableAssignments)
                {
                    returnList.Add(DtoFactory.CreateVariableAssignment(variableAssignment.Value));
                }

                return returnList;

            }

            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public IList<VariableAssignment> GetVariantCriteria(int objectId)
        {
            ValidateMethodCall(AccessType.AnyRead);

            try
            {
                ObjectCommon objectCommon = GetServiceInstance<ObjectCommon>();
                if (!objectCommon.CheckExists(objectId))
                    throw new IdentifierException(objectId);

                List<Belbedor.API.Dto.VariableAssignment> returnList = new List<VariableAssignment>();

                // Instead of loading the whole object, the assignment collection is bound to the
                // object id and asked to load only its variant criteria.
                BelbeDor.VariableAssignments variableAssignments = new BelbeDor.VariableAssignments(this.Library);
                variableAssignments.ObjectID = objectId;
                variableAssignments.LoadVariantCriteria();

                foreach (KeyValuePair<int, BelbeDor.VariableAssignment> variableAssignment in variableAssignments)
                {
                    returnList.Add(DtoFactory.CreateVariableAssignment(variableAssignment.Value));
                }

                return returnList;

            }

            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public IList<Belbedor.API.Dto.Variable> GetVariantCriteriaToAssignForPublishing(int bookId, int publishProfileId)
        {
            ValidateMethodCall(AccessType.AnyRead);

            try
            {
                BelbeDor.VariableAssignments variableAssignments = new BelbeDor.VariableAssignments(this.Library);

                List<Belbedor.API.Dto.Variable> returnList = new List<Belbedor.API.Dto.Variable>();

                // The collection is tied to the book id, but it serves only to gather assignments
                // here. Nothing in this method commits it.
                variableAssignments.ObjectID = bookId;

                BelbeDor.Book book = new BelbeDor.Book(this.Library, bookId);

                BelbeDor.PublishProfile profile = new BelbeDor.PublishProfile(this.Library, publishProfileId);

                // Use a true VariantResolve to collect all the possible resolves
                BelbeDor.VariantResolve resolve = new BelbeDor.VariantResolve(this.Library, new BelbeDor.VariableAssignments(this.Library), true);

                // Enumerating these contents yields the book's entries for the given publish
                // profile, resolved through the resolve built above.
                BelbeDor.Publish.PublishBookContents contents = new BelbeDor.Publish.PublishBookContents(book, profile, resolve);

                BelbeDor.Relations relations = null;

                BelbeDor.ListOfIDs ids = new BelbeDor.ListOfIDs();

                foreach (BelbeDor.EntryItem item in contents)
                {
                    ids.Add(item.ObjectID);
                }

                // The object ids of all entries are passed in one call to fetch their relations in
                // a single batch.
                relations = this.Library.GetRelationsForListOfObjects(ids, true, false);

                foreach (BelbeDor.Relation relation in relations)
                {
                    if (relation.VariantCriteria != null)
                    {
                        foreach (BelbeDor.VariableAssignment assignment in relation.VariantCriteria.Values)
                        {
                            variableAssignments.Add(assignment);
                        }

                    }

                    // A relation that has variant children gets its child variant relations
                    // loaded, so that criteria set only on variants are gathered as well.
                    if (relation.VariantHasChildren)
                    {
                        BelbeDor.Relations childVariantRelations = this.Library.RelationFactory.GetRelationsWithVariants(new BelbeDor.RelationsQueries.Variants(relation.ObjectID));

                        foreach (BelbeDor.Relation variantRelation in childVariantRelations)
                        {
                            if (variantRelation.VariantCriteria != null)
                            {
                                foreach (BelbeDor.VariableAssignment assignment in variantRelation.VariantCriteria.Values)
                                {
                                    variableAssignments.Add(assignment);
                                }

                            }
                        }
                    }
                }

                // Removes duplicate variable ids while building the result. Assignments whose
                // variable ids are 4, 9, 4 produce two Variables, 4 then 9. Each Get call reloads
                // the full variable list, and any variable id missing from GetAll raises
                // IdentifierException.
                foreach (BelbeDor.VariableAssignment variableAssignment in variableAssignments.Values)
                {
                    if (returnList.Find(v => v.VariableId == variableAssignment.VariableID) == null)
                    {
                        returnList.Add(Get(variableAssignment.VariableID));
                    }
                }

                return returnList;


            }

            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public ObjectBrief RemoveVariantAssociation(int objectId)
        {
            ValidateMethodCall(AccessType.AnyWrite);

            try
            {

                // The lock is held while the object is loaded, changed and committed, and it is
                // released when the using block ends.
                using (ImplicitObjectLocker locker = new ImplicitObjectLocker(this, objectId))
                {

                    BelbeDor.BaseObject obj;
                    try
                    {
                        obj = new BelbeDor.BaseObject(this.Library, objectId);
                    }
                    catch (BelbeDor.ObjectNotExist)
                    {
                        throw new IdentifierException(objectId);
                    }

                    // Only an object with a variant parent can be detached. A zero VariantParentID
                    // is reported as IdentifierException for the object.
                    if (obj.VariantParentID != 0)
                    {
                        BelbeDor.VariableAssignments newAssignments = new BelbeDor.VariableAssignments(this.Library);

                        // Builds a new collection that keeps only the non-variant assignments, so
                        // the variant criteria are dropped and the object's ordinary variable
                        // values survive.
                        foreach (BelbeDor.VariableAssignment var in obj.VariableAssignments.Values)
                        {
                            if (!var.IsVariant)
                                newAssignments.Add(var);
                        }

                        obj.VariableAssignments = newAssignments;

                        // Clearing the parent link and committing turns the variant into a
                        // standalone object.
                        obj.VariantParentID = 0;

                        obj.Commit();
                    }
                    else
                    {
                        throw new IdentifierException(objectId);
                    }

                    return DtoFactory.CreateObjectBrief(obj);
                }

            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public bool CheckVariantExists(int variantParentObjectId, IList<Belbedor.API.Dto.VariableAssignment> assignments)
        {
            ValidateMethodCall(AccessType.AnyRead);

            try
            {
                BelbeDor.Service.TemplateService service = new BelbeDor.Service.TemplateService(this.Library);

                List<BelbeDor.VariableAssignment> variableAssignments = new List<BelbeDor.VariableAssignment>();

                // Each DTO becomes a core assignment marked IsVariant, with PublishPrompt copied
                // from the variable's definition, the same way CreateVariant builds them. This
                // lets both methods give the template service matching input.
                for (int index = 0; index < assignments.Count; index++)
                {
                    BelbeDor.VariableAssignment assignment = new BelbeDor.VariableAssignment(this.Library);
                    assignment.VariableID = assignments[index].VariableId;
                    assignment.Value = assignments[index].Value;
                    assignment.IsVariant = true;

                    BelbeDor.Variable variable = BelbeDor.Variables.GetVariableObject(this.Library, assignments[index].VariableId);

                    assignment.PublishPrompt = variable.PublishPrompt;

                    variableAssignments.Add(assignment);
                }

                // Returns the template service's verdict on whether the parent already has a
                // variant with these criteria.
                return service.VariantExists(variantParentObjectId, 0, variableAssignments);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }


        public ObjectBrief CreateVariant(int parentObjectId, IList<VariableAssignment> assignments)
        {
            ValidateMethodCall(AccessType.AnyWrite);
            // The object permission check also runs outside the try, so its failure skips
            // WrapException, unlike errors raised later.
            EnsurePermissionsForObject(parentObjectId, Permission.Write);

            try
            {
                BelbeDor.Relation parentRelation = this.Library.GetRelation(parentObjectId, true);

                BelbeDor.Service.TemplateService service = new BelbeDor.Service.TemplateService(this.Library);

                List<BelbeDor.VariableAssignment> variableAssignments = new List<BelbeDor.VariableAssignment>();

                for (int index = 0; index < assignments.Count; index++)
                {
                    BelbeDor.VariableAssignment assignment = new BelbeDor.VariableAssignment(this.Library);
                    assignment.VariableID = assignments[index].VariableId;
                    assignment.Value = assignments[index].Value;
                    assignment.IsVariant = true;

                    BelbeDor.Variable variable = BelbeDor.Variables.GetVariableObject(this.Library, assignments[index].VariableId);

                    assignment.PublishPrompt = variable.PublishPrompt;

                    variableAssignments.Add(assignment);
                }

                try
                {
                    // The template service gets a copy of the parent's relation instead of the
                    // loaded relation itself.
                    BelbeDor.BaseObject variant = service.CreateVariant(BelbeDor.Relation.Copy(parentRelation), variableAssignments);

                    return DtoFactory.CreateObjectBrief(variant);
                }
                catch (BelbeDor.Common.ValidationException exception)
                {
                    // A validation failure from variant creation becomes an OperationException
                    // carrying the same message, and the outer catch then passes it through
                    // WrapException.
                    throw new OperationException(exception.Message);
                }

            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public bool CheckAssignmentExists(VariableAssignment assignment)
        {
            ValidateMethodCall(AccessType.AnyRead);

            try
            {
                // This reuses GetAssignments, so an unknown object id raises IdentifierException
                // instead of returning false.
                IList<VariableAssignment> existing = GetAssignments(assignment.ObjectId);

                foreach (VariableAssignment a in existing)
                {
                    if (assignment.VariableId == a.VariableId)
                    {
                        bool valueMatch = true;
                        // An empty or null Value in the query acts as a wildcard. A query with
                        // Value "A" fails against a stored "B", but a query with no Value matches
                        // any stored value.
                        if (!string.IsNullOrEmpty(assignment.Value) && assignment.Value != a.Value)
                            valueMatch = false;

                        bool refMatch = true;
                        // A ValueObjectId of zero or below also acts as a wildcard. A query of 12
                        // fails against a stored 15, while 0 matches anything. Only the first
                        // assignment with the matching variable id is judged, and no match at all
                        // returns false.
                        if (assignment.ValueObjectId > 0 && assignment.ValueObjectId != a.ValueObjectId)
                            refMatch = false;

                        return valueMatch && refMatch;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public void RemoveAssignment(int variableId, int objectId)
        {
            ValidateMethodCall(AccessType.AnyWrite);

            try
            {
                using (ImplicitObjectLocker locker = new ImplicitObjectLocker(this, objectId))
                {
                    BelbeDor.BaseObject obj;
                    try
                    {
                        obj = new BelbeDor.BaseObject(this.Library, objectId);
                    }
                    catch (BelbeDor.ObjectNotExist)
                    {
                        throw new IdentifierException(objectId);
                    }

                    // The collection is keyed by the variable id as text, so variable 42 is
                    // removed under the key "42".
                    string assignmentKey = variableId.ToString();
                    obj.VariableAssignments.Remove(ref assignmentKey);
                    // Only the assignment collection is committed; the object itself is not
                    // committed here.
                    obj.VariableAssignments.Commit();
                }
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public void Assign(VariableAssignment assignment)
        {
            ValidateMethodCall(AccessType.AnyWrite);

            try
            {
                using (ImplicitObjectLocker locker = new ImplicitObjectLocker(this, assignment.ObjectId))
                {

                    BelbeDor.BaseObject obj = null;
                    try
                    {
                        obj = new BelbeDor.BaseObject(this.Library, assignment.ObjectId);
                    }
                    catch (BelbeDor.ObjectNotExist)
                    {
                        throw new IdentifierException(assignment.ObjectId);
                    }

                    // throws IdentifierException if it doesn't exist
                    Get(assignment.VariableId);

                    // If the object already holds an assignment for this variable, its value and
                    // value object are overwritten in place, the collection is committed and the
                    // method returns early.
                    foreach (KeyValuePair<int, BelbeDor.VariableAssignment> _assignment in obj.VariableAssignments)
                    {
                        if (_assignment.Value.ObjectID == assignment.ObjectId && _assignment.Value.VariableID == assignment.VariableId)
                        {
                            _assignment.Value.Value = assignment.Value;
                            _assignment.Value.ValueObjectID = assignment.ValueObjectId;
                            obj.VariableAssignments.Commit();
                            return;
                        }
                    }

                    // Otherwise a new assignment is built and committed on its own; it is not
                    // added to obj.VariableAssignments.
                    BelbeDor.VariableAssignment va = new BelbeDor.VariableAssignment(this.Library);
                    va.ObjectID = assignment.ObjectId;
                    va.VariableID = assignment.VariableId;
                    va.Value = assignment.Value;
                    va.ValueObjectID = assignment.ValueObjectId;
                    va.Commit();
                }
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public void AssignMultiple(IList<VariableAssignment> assignments)
        {
            ValidateMethodCall(AccessType.AnyWrite);

            try
            {
                // Distinct gives each object id once. Assignments for objects 3, 3, 8 lock objects
                // 3 and 8.
                IEnumerable<int> assignmentIds = assignments.Select(a => a.ObjectId).Distinct();

                using (ImplicitObjectLocker locker = new ImplicitObjectLocker(this, assignmentIds))
                {
                    // Each Assign call takes its own lock on its object inside the outer one and
                    // commits on its own. If one assignment fails, the loop stops and the
                    // assignments already made stay committed.
                    foreach (VariableAssignment va in assignments)
                    {
                        Assign(va);
                    }
                }
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        public void SetAssignments(IList<VariableAssignment> assignments)
        {
            ValidateMethodCall(AccessType.AnyWrite);

            try
            {
                // This is a deferred LINQ query, so both the locker and the loop below re-run it
                // over the same assignments list.
                IEnumerable<int> objectIds = assignments.Select(assignment => assignment.ObjectId).Distinct();

                using (ImplicitObjectLocker locker = new ImplicitObjectLocker(this, objectIds))
                {
                    foreach (int objectId in objectIds)
                    {
                        BelbeDor.BaseObject obj = null;
                        try
                        {
                            obj = new BelbeDor.BaseObject(this.Library, objectId);
                        }
                        catch (BelbeDor.ObjectNotExist)
                        {
                            throw new IdentifierException(objectId);
                        }

                        // The object's existing assignments are cleared and rebuilt only from the
                        // supplied entries. Input for objects 5, 5, 7 leaves object 5 with two
                        // assignments and object 7 with one, and objects not listed are left as
                        // they were.
                        obj.VariableAssignments.Clear();

                        var objectAssignments = assignments.Where(assignment => assignment.ObjectId == objectId);
                        foreach (VariableAssignment va in objectAssignments)
                        {
                            // throws exception if invalid
                            Get(va.VariableId);

                            BelbeDor.VariableAssignment a = new BelbeDor.VariableAssignment(this.Library);
                            a.ObjectID = va.ObjectId;
                            a.VariableID = va.VariableId;
                            a.Value = va.Value;
                            a.ValueObjectID = va.ValueObjectId;
                            obj.VariableAssignments.Add(a);
                        }

                        // One commit per object saves its rebuilt assignment set together.
                        obj.VariableAssignments.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }
    }
}
