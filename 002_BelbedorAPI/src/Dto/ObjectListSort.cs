/*
 * Fields an object list can be sorted by; the implicit values run from ObjectId at 0 to
 * StructureValidity at 10, so a default value means ObjectId.
 */
using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Sort fields
    /// </summary>
    [DataContractAttribute]
    public enum ObjectListSort
    {
        [EnumMember] ObjectId,
        [EnumMember] ObjectType,
        [EnumMember] Description,
        [EnumMember] ModifiedByDate,
        [EnumMember] ModifiedByUsername,
        [EnumMember] CreatedDate,
        [EnumMember] BasedOn,
        [EnumMember] ReleaseState,
        [EnumMember] ObjectCode,
        [EnumMember] Version,
        [EnumMember] StructureValidity
    }
}
