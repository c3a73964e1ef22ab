using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// BelbeDor module types.
    /// </summary>
    public enum BelbeDorModule
    {
        /// <summary>
        /// None.
        /// </summary>
        [EnumMember]
        None,
        /// <summary>
        /// Editor.
        /// </summary>
        [EnumMember]
        Editor,
        /// <summary>
        /// Administrator.
        /// </summary>
        [EnumMember]
        Administrator,
        /// <summary>
        /// Cloud Administrator.
        /// </summary>
        [EnumMember]
        CloudAdministrator,
        /// <summary>
        /// Service.
        /// </summary>
        [EnumMember]
        Service,
        /// <summary>
        /// Live.
        /// </summary>
        [EnumMember]
        Live,
        /// <summary>
        /// Localization Manager.
        /// </summary>
        [EnumMember]
        LocalizationManager,
        /// <summary>
        /// Reviewer.
        /// </summary>
        [EnumMember]
        Reviewer
    }
}
