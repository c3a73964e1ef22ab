/*
 * Abstract serializable set of four independent role flags (supervisor, author, reviewer and
 * localizer) that subclasses inherit; any combination may be set at once, including none.
 */
using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    [Serializable]
    [DataContract]
    public abstract class RoleProfile
    {
        [DataMember]
        public bool IsSupervisor
        {
            get;
            set;
        }

        [DataMember]
        public bool IsAuthor
        {
            get;
            set;
        }

        [DataMember]
        public bool IsReviewer
        {
            get;
            set;
        }

        [DataMember]
        public bool IsLocalizer
        {
            get;
            set;
        }
    }
}
