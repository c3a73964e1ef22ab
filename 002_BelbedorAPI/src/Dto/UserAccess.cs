using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>User access history</summary>
    [Serializable]
    [DataContract]
    public class UserAccess
    {
        /// <summary>The identity of the user who attempted access</summary>
        [DataMember]
        public int UserId { get; set; }

        /// <summary>The date and time of the access attempt</summary>
        [DataMember]
        public DateTime AccessTime { get; set; }

        /// <summary>The access attempt result</summary>
        [DataMember]
        public UserAccessResult Result { get; set; }

        /// <summary>The access attempt application</summary>
        [DataMember]
        public BelbeDorModule Application { get; set; }

        /// <summary>The IP address of this user's machine</summary>
        [DataMember]
        public string IpAddress { get; set; }
    }
}
