/*
 * WCF contract for variables, their assignments to objects, and variants built from those
 * assignments. VariableAssignment records are the shared currency: they are written one at a time
 * or in lists, checked for existence, read back per object, and passed as the criteria for
 * checking or creating a variant of a parent object. Variables themselves are read by id or name,
 * listed, or searched, with separate calls for variant variables. These reads of variables declare
 * no permission fault. Assign, AssignMultiple, SetAssignments and RemoveVariantAssociation declare
 * a read-only fault.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

using Belbedor.API.Dto;
using Belbedor.API.Exceptions;

namespace Belbedor.API.Services
{
    [ServiceContract(Namespace = "http://belbedor.api", Name = "Variable")]
    public interface IVariable
    {
        /// <summary>
        /// Takes a single VariableAssignment. AssignMultiple and SetAssignments take lists of the
        /// same type and declare the same four faults.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        [FaultContract(typeof(ReadOnlyFaultDetail))]
        void Assign(VariableAssignment assignment);

        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        [FaultContract(typeof(ReadOnlyFaultDetail))]
        void AssignMultiple(IList<VariableAssignment> assignments);

        /// <summary>
        /// Answers with a bool for one assignment, while CheckVariantExists answers for a whole set
        /// of assignments under a parent object.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        bool CheckAssignmentExists(VariableAssignment assignment);

        /// <summary>
        /// Takes the same pair of arguments as CreateVariant: a parent object identifier and a list
        /// of assignments.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        bool CheckVariantExists(Int32 variantParentObjectId, IList<VariableAssignment> assignments);

        /// <summary>
        /// Returns an ObjectBrief. Unlike the other writing calls in this contract, it declares no
        /// read-only fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        ObjectBrief CreateVariant(Int32 parentObjectId, IList<VariableAssignment> assignments);

        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        Dto.Variable Get(Int32 variableId);

        /// <summary>
        /// Takes no arguments and declares only an authentication fault, as GetAllVariants does.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        IList<Dto.Variable> GetAll();

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        IList<Dto.Variable> GetAllVariants();

        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        IList<VariableAssignment> GetAssignments(Int32 objectId);

        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        VariableAssignment GetAssignment(Int32 objectId, Int32 variableId);

        /// <summary>
        /// The name-based form of GetAssignment: the variable is given by name instead of by id,
        /// and the same three faults apply.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        VariableAssignment GetAssignmentByName(Int32 objectId, string variableName);

        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        Dto.Variable GetByName(string name);

        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        Dto.Variable GetVariantByName(string name);

        /// <summary>
        /// Returns the criteria as VariableAssignment records, the same type that CreateVariant and
        /// CheckVariantExists accept.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        IList<VariableAssignment> GetVariantCriteria(Int32 objectId);

        /// <summary>
        /// Returns Variable records rather than assignments, and takes both a book identifier and a
        /// publish profile identifier.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        IList<Dto.Variable> GetVariantCriteriaToAssignForPublishing( Int32 bookId, Int32 publishProfileId );

        /// <summary>
        /// Returns an ObjectBrief and declares a read-only fault along with the identifier,
        /// authentication and permission faults.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        [FaultContract(typeof(ReadOnlyFaultDetail))]
        ObjectBrief RemoveVariantAssociation(Int32 objectId);

        /// <summary>
        /// Takes a search string and an isVariantsOnly flag, returns Variable records, and declares
        /// only an authentication fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        IList<Dto.Variable> SearchByName(string searchName, bool isVariantsOnly);

        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        [FaultContract(typeof(ReadOnlyFaultDetail))]
        void SetAssignments(IList<VariableAssignment> assignments);
    }
}
