/*
 * WCF contract for topics: it reads, creates and updates topic records, and moves topic text in
 * and out as XML or as XHTML. The read calls declare identifier, authentication and permission
 * faults. Create and Update also declare a read-only fault, Update and SaveTopicTextFromXml also
 * declare a lock fault, and only the text save declares a validation fault.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;

using Belbedor.API.Dto;
using Belbedor.API.Exceptions;

namespace Belbedor.API.Services
{
    [ServiceContract(Namespace = "http://belbedor.api", Name = "Topic")]
    public interface ITopic
    {
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        Dto.Topic Get(Int32 topicId);

        /// <summary>
        /// Declares ObjectCreatePermissionsFaultDetail in place of the identifier and general
        /// permission faults that the other calls list, and returns a Topic instead of void.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ObjectCreatePermissionsFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(ReadOnlyFaultDetail))]
        Dto.Topic Create(Dto.Topic topic);

        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        [FaultContract(typeof(ReadOnlyFaultDetail))]
        [FaultContract(typeof(LockFaultDetail))]
        void Update(Dto.Topic topic);

        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        String GetTopicTextXml(int topicId);

        /// <summary>
        /// This is the only topic call that can reject its input through a ValidationFaultDetail.
        /// The XML string can therefore fail on its content as well as on the identifier,
        /// permissions, read-only state or lock.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        [FaultContract(typeof(ReadOnlyFaultDetail))]
        [FaultContract(typeof(LockFaultDetail))]
        [FaultContract(typeof(ValidationFaultDetail))]
        void SaveTopicTextFromXml(int topicId, string topicText);

        /// <summary>
        /// Unlike GetTopicTextXml, this takes a book identifier as well as an object identifier, so
        /// both values go into the request for the XML.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        String GetResolvedTopicTextXml(int objectId, int bookId);

        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        string GetTopicXhtml(int topicId);
    }
}
