/*
 * Carries a reviewer's display name, email, time zone, picture bytes and a map of display options
 * keyed by ReviewOptionField across the service contract.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.Serialization;
using Belbedor.API.Exceptions;
using System.Xml.Serialization;

namespace Belbedor.API.Dto.Reviewer
{
    [DataContract]
    [KnownType(typeof(ReviewOptionField))]
    public class ReviewOptions
    {
        public ReviewOptions()
        {
            // Deserialization does not run this constructor, so a received instance may still have
            // null Options.
            Options = new Dictionary<ReviewOptionField, string>();
        }

        [DataMember]
        public string DisplayName { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public string TimeZone { get; set; }
        [DataMember]
        public byte[] Picture { get; set; }
        [DataMember]
        public IDictionary<ReviewOptionField, string> Options { get; set; }
    }
}
