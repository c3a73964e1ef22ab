/*
 * Translation job states whose values do not follow declaration order: ReadyForTranslation is 3,
 * ExportedForTranslation 1.
 */
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    [DataContractAttribute]
    public enum TranslationJobStatus
    {
        [EnumMember] New = 0,
        [EnumMember] ReadyForTranslation = 3,
        [EnumMember] ExportedForTranslation = 1,
        [EnumMember] ReadyForImport = 4,
        [EnumMember] ImportedFromTranslation = 2
    }
}
