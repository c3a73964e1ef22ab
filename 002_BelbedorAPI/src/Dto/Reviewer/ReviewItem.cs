/*
 * Data contract for one item under review, linking a review to an object and its modification and
 * carrying the item's XHTML content, title and display type for serialization.
 */
using System.Runtime.Serialization;
using Belbedor.API.Server;

namespace Belbedor.API.Dto.Reviewer
{
   [DataContract]
    public class ReviewItem
    {
       [DataMember]
        public int ReviewItemId { get; set; }

       [DataMember]
        public int ReviewId { get; set; }

       [DataMember]
       public int ObjectId{ get; set; }

       [DataMember]
       public int ObjectModifiedId { get; set; }

       [DataMember]
       public string Xhtml { get; set; }

       [DataMember]
       public string Title{ get; set; }

       [DataMember]
       public SuggestionDisplayType DisplayType { get; set; }

    }
}
