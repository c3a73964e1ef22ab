/*
 * WCF contract for text suggestions and suggested topics: it returns suggestion lists or HTML, a
 * highlight color string for paragraph text, and details for one or several suggested topics.
 * Suggestions and highlight colors each come in a plain form and a form that takes a topic id.
 * Only the topic forms add identifier and permission faults to the authentication fault.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

using Belbedor.API.Dto;
using Belbedor.API.Exceptions;

namespace Belbedor.API.Services
{
    [ServiceContract(Namespace = "http://belbedor.api", Name = "Xtend")]
    public interface IXtend
    {
        /// <summary>
        /// Needs both a fragment id and a topic id, and carries the applyHighlighting flag with
        /// them. The result is returned as an HTML string.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        String GetSuggestionHtml(Int32 fragmentId, Int32 topicId, bool applyHighlighting);

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        IList<XtendSuggestion> GetSuggestions(string text);

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        IList<XtendSuggestion> GetSuggestionsInTopic(string text, int topicId);

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        String GetParagraphHighlightColor(string paragraphText);

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        String GetParagraphHighlightColorInTopic(string paragraphText, int topicId);

        [OperationContract]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        XtendSuggestedTopic GetTopicDetails(int id, bool preview);

        /// <summary>
        /// Batch form of GetTopicDetails: it takes an array of ids and a previewFirst flag instead
        /// of one id and a preview flag.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        [FaultContract(typeof(IdentifierFaultDetail))]
        [FaultContract(typeof(PermissionsFaultDetail))]
        IList<XtendSuggestedTopic> GetTopicsDetails(int[] ids, bool previewFirst);
    }
}
