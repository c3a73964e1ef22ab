/*
 * Data contract recording one user's progress on a review item: when they last viewed it and when
 * they completed it.
 */
using System;
using System.Runtime.Serialization;
using Belbedor.API.Server;

namespace Belbedor.API.Dto.Reviewer
{
    [DataContract]
    public class ReviewItemStatus
    {
        [DataMember]
        public int ReviewItemStatusId { get; set;}

        [DataMember]
        public int ReviewItemId { get; set; }

        [DataMember]
        public DateTime CompletedDate { get; set; }

        [DataMember]
        public DateTime LastViewed { get; set; }

        [DataMember]
        public int UserId { set; get; }
    }
}
