/*
 * Data contract pairing the total licence count with the integer IDs of licensed reviewers.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    [DataContract]
    public class ReviewerLicenses
    {
        [DataMember]
        public int TotalLicenses { get; set; }
        [DataMember]
        public IList<int> LicensedReviewers { get; set; }
    }
}
