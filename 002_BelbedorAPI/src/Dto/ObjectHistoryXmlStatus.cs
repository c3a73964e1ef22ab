using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// The same object history can be either just the object version,
    /// stored as <see cref="InDatabase" />, or the version including all output objects,
    /// <see cref="Archived" />. The difference between these is the size, as the
    /// Archived version includes the output version of all child objects. TotalSize
    /// is populated for the Archived form of the object history.
    /// </summary>
    [DataContractAttribute]
    public enum ObjectHistoryXmlStatus
    {
        /// <summary>
        /// no object history has been enumerated, which indicates a
        /// problem with the library.
        /// </summary>
        [EnumMember]  None = 0,

        /// <summary>
        /// object history has been determined from just the object version of
        /// the object.
        /// </summary>
        [EnumMember]  InDatabase = 1,

        /// <summary>
        /// object history has been determined from the object, plus all output
        /// versions of child objects of this object.
        /// </summary>
        [EnumMember]  Archived = 2,
    }
}
