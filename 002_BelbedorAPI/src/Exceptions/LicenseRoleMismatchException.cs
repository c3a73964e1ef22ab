/*
 * Defines an API exception that reports user ids grouped by review participant type, plus the
 * fault detail type it carries. The FaultProvidingException attribute names the FaultDetail
 * property, which holds the same dictionary as a data contract in the API data namespace.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Belbedor.API.Dto.Reviewer;
using Belbedor.Framework.Wcf;

namespace Belbedor.API.Exceptions
{
    [FaultProvidingException("FaultDetail")]
    public class LicenseRoleMismatchException : APIExceptionBase
    {
        /// <summary>
        /// Without ids the detail is still created, but its dictionary stays null.
        /// </summary>
        public LicenseRoleMismatchException()
        {
            this.FaultDetail = new LicenseRoleMismatchDetail();
        }

        public LicenseRoleMismatchException(Dictionary<ReviewParticipantType, List<int>> userIdsByType)
        {
            this.UserIdsByType = userIdsByType;

            this.FaultDetail = new LicenseRoleMismatchDetail(userIdsByType);

            // The dictionary is also stored in Data, so it can be reached through the standard
            // Exception members.
            this.Data["UserIdsByType"] = userIdsByType;
        }

        public Dictionary<ReviewParticipantType, List<int>> UserIdsByType { get; private set; }

        public LicenseRoleMismatchDetail FaultDetail { get; private set; }

        /// <summary>
        /// Message is always empty; the content is in UserIdsByType and FaultDetail.
        /// </summary>
        public override string Message
        {
            get { return ""; }
        }
    }

    [DataContract(Namespace = Constants.DataNamespace)]
    public class LicenseRoleMismatchDetail
    {
        public LicenseRoleMismatchDetail()
        {
        }

        public LicenseRoleMismatchDetail(Dictionary<ReviewParticipantType, List<int>> userIdsByType)
        {
            this.UserIdsByType = userIdsByType;
        }

        [DataMember]
        public Dictionary<ReviewParticipantType, List<int>> UserIdsByType;
    }
}
