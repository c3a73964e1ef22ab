/*
 * Abstract data-contract base carrying the fields every library object shares: identity, lineage
 * through BasedOnId, template flags, folder, release state, version and who last modified it and
 * when; subclasses must supply ObjectType, which serializes with the rest.
 */
using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Base class for all object that can be directly stored in a library.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class BaseObject
    {
        [DataMember]
        public abstract ObjectType ObjectType
        {
            get;
            set;
        }

        [DataMember]
        public int ObjectId { get; set; }

        [DataMember]
        public int ObjectCode { get; set; }

        [DataMember]
        public int VariantParentId { get; set; }

        [DataMember]
        public Guid Guid { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public int BasedOnId { get; set; }

        [DataMember]
        public string BasedOnDescription { get; set; }

        [DataMember]
        public bool IsTemplate { get; set; }

        [DataMember]
        public bool IsStructureTemplate { get; set; }

        [DataMember]
        public int FolderId { get; set; }

        [DataMember]
        public int ReleaseStateId { get; set; }

        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public string ModifiedBy { get; set; }

        [DataMember]
        public DateTime ModifiedDate { get; set; }

        public BaseObject()
        {
            // ModifiedDate starts at DateTime.MinValue converted to UTC; MinValue is read as local
            // time, so on a server behind UTC the result moves forward by the offset, and on one
            // ahead of UTC it stays at MinValue.
            ModifiedDate = DateTime.MinValue.ToUniversalTime();
        }
    }
}
