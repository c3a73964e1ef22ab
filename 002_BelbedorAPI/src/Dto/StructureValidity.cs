using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Indicates validity of an <see cref="BelbeDor.OnlineObject" />.
    /// An object may not be validated because structure checking may not always be enabled.
    /// This may change in the future.
    /// </summary>
    public enum StructureValidity
    {
        /// <summary>
        /// Invalid is 0, so an unset validity reads as Invalid rather than NotValidated.
        /// </summary>
        [EnumMember] Invalid = 0,
        [EnumMember] Valid = 1,
        [EnumMember] NotValidated = 2,

    /// <summary>
    /// This attribute applies to NotApplicable, which has the explicit value 3.
    /// </summary>
    [EnumMember]
        ///<summary>
        /// Indicates Structure Validity is not applicable for the object
        ///</summary>
        NotApplicable = 3,

    }
}
