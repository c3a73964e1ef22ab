using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Object modified type are the different events that cause an object history row to be created
    /// </summary>
    [DataContractAttribute]
    public enum ObjectHistoryModifiedType
    {
        /// <summary>
        /// History rows carry one of these values starting at 1. Keep the numbers fixed because
        /// stored rows depend on them.
        /// </summary>
        [EnumMember] User = 1,
        [EnumMember] Revert = 2,
        [EnumMember] OfflineCheckIn = 3,
        [EnumMember] LocalizationUpdate = 4,
        [EnumMember] TranslationJob = 5,
        [EnumMember] XMLImport = 6,
        [EnumMember] LibraryImport = 7
    }
}
