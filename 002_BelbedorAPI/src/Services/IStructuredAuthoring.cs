using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

using Belbedor.API.Dto;
using Belbedor.API.Exceptions;

namespace Belbedor.API.Services
{
    /// <summary>
    /// The contract Namespace and Name are part of the WSDL that clients bind to, so changing
    /// either breaks generated proxies.
    /// </summary>
    [ServiceContract(Namespace = "http://belbedor.api", Name = "StructuredAuthoring")]
    public interface IStructuredAuthoring
    {
        /// <summary>Get a list of EnforcedReleaseState IDs for object</summary>
        /// <param name="objectId">Object Id</param>
        /// <returns>List of EnforcedReleaseState IDs</returns>
        /// <remarks>Throws an IdentifierFault exception if the Object ID specified is not valid.</remarks>       
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        IList<Int32> GetEnforcedReleaseStatesForObject(Int32 objectId);
        
        /// <summary>Get a list of EnforcedReleaseState IDs for structure</summary>
        /// <param name="structureTemplateId">Structure Template Id</param>
        /// <returns>List of EnforcedReleaseState IDs</returns>
        /// <remarks>Throws an IdentifierFault exception if the Structure Template ID specified is not valid.</remarks>       
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        IList<Int32> GetEnforcedReleaseStatesForStructure(Int32 structureTemplateId);

        /// <summary>Get a structure</summary>
        /// <param name="structureTemplateId">Structure ID</param>
        /// <returns>Structure</returns>
        /// <remarks>Throws an IdentifierFault exception if the Structure Id specified is not valid.</remarks>       
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        Structure GetStructure(Int32 structureTemplateId);

        /// <summary>
        /// Checks an object against a structure template without saving anything. It declares the
        /// same three faults as the other lookups by ID.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        StructureValidity TestValidateObject(int objectId, int structureTemplateId);

        /// <summary>
        /// Validates the proposed table of contents passed in rather than the stored one, so
        /// callers can check a rearrangement before they commit it.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        StructureValidity ValidateBookContents( Int32 bookId, IList<BookTocEntry> bookTocEntries );

        /// <summary>
        /// Validates unsaved topic XML against the topic's structure. The result is a
        /// StructureValidity value; no validation fault is declared.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        StructureValidity ValidateTopicText( Int32 topicId, string topicTextXml );
    }
}
