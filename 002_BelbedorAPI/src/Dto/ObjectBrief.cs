using System;
using System.Runtime.Serialization;
using Belbedor.API.Dto;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Serializable by both the WCF DataContractSerializer and binary serialization; property names
    /// form the wire contract.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ObjectBrief
    {
        /// <summary>
        /// An object type
        /// </summary>
        [DataMember]
        public ObjectType ObjectType
        {
            get;
            set;
        }

        /// <summary>
        /// An object identifier
        /// </summary>
        [DataMember]
        public int ObjectId
        {
            get;
            set;
        }

        /// <summary>
        /// An object code
        /// </summary>
        [DataMember]
        public int ObjectCode
        {
            get;
            set;
        }

        /// <summary>
        /// An identifier of a parent variant
        /// </summary>
        [DataMember]
        public int VariantParentId
        {
            get;
            set;
        }

        /// <summary>
        /// An object globally unique identifier
        /// </summary>
        [DataMember]
        public Guid Guid
        {
            get;
            set;
        }

        /// <summary>
        /// An object description
        /// </summary>
        [DataMember]
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// An identifier of parent object on which this object is based on
        /// </summary>
        [DataMember]
        public int BasedOnId
        {
            get;
            set;
        }

        /// <summary>
        /// A description of a parent object on which this object is based on
        /// </summary>
        [DataMember]
        public string BasedOnDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Determines if template settings are defined for this object
        /// </summary>
        [DataMember]
        public bool IsTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// A folder an objects resides in
        /// </summary>
        [DataMember]
        public int FolderId
        {
            get;
            set;
        }

        /// <summary>
        /// A release state identifier
        /// </summary>
        [DataMember]
        public int ReleaseStateId
        {
            get;
            set;
        }

        /// <summary>
        /// An object version
        /// </summary>
        [DataMember]
        public int Version
        {
            get;
            set;
        }

        /// <summary>
        /// A names of a person who make a change to an object most recently
        /// </summary>
        [DataMember]
        public string ModifiedBy { get; set; }

        /// <summary>
        /// The date and time when an object was last modified
        /// </summary>
        [DataMember]
        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// Creates an instance of ObjectBrief with default values
        /// </summary>
        public ObjectBrief()
        {
            // Starts as the earliest UTC value so an unset date still converts cleanly for
            // serialization.
            ModifiedDate = DateTime.MinValue.ToUniversalTime();
        }
    }
}
