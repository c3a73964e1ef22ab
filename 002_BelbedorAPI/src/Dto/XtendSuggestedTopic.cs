/*
 * Serializable data contract for a suggested topic, carrying an ID, a description and HTML.
 */
namespace Belbedor.API.Dto
{
    using System;
    using System.Runtime.Serialization;

    using Belbedor.API.Server;

    /// <summary>
    /// XTend Suggested Topic
    /// </summary>
    [Serializable]
    [DataContract]
    public class XtendSuggestedTopic
    {
        /// <summary>
        /// These defaults mark an unassigned topic: ID is -1, and Description and Html start as
        /// empty strings rather than null.
        /// </summary>
        public XtendSuggestedTopic()
        {
            this.ID = -1;
            this.Description = string.Empty;
            this.Html = string.Empty;
        }

        [DataMember]
        public Int32 ID { get; set;}

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Html { get; set; }
    }
}
