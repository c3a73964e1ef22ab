using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Filters that can be used in object search. The type of the values is specified in brackets.
    /// </summary>
    [DataContractAttribute]
    public enum ObjectSearchField
    {
        /// <summary>
        /// The trailing comment on each member gives the value type the search expects for that
        /// field. Values are pinned explicitly because clients send the numbers.
        /// </summary>
        [EnumMember] ObjectCode = 0, //Object name (string)
        [EnumMember] Description = 1, //Description (string)
        [EnumMember] BasedOnId = 2, //based on code (string)
        [EnumMember] BasedOnDescription = 3, //based on description (string)
        [EnumMember] ObjectType = 4, //OutputType value (integer)
        [EnumMember] ModifiedFromDate = 5, //Modified date from (date)
        [EnumMember] ModifiedToDate = 6, //Modified date to (date)
        [EnumMember] ContainingText = 7, //Containing text (string)
        [EnumMember] InBookId = 8, //In Book code (string)
        [EnumMember] ResolveSubBooks = 9, //Resolve sub books (boolean)
        [EnumMember] ReleaseStateId = 10, //Release state code (string)
        [EnumMember] FolderId = 11, //Folder, code (string)
        [EnumMember] IsTemplate = 12, //Boolean
        /// <summary>
        /// A string holding a comma-separated list of variable names, each written with its
        /// brackets.
        /// </summary>
        [EnumMember] VariableAssignment = 13 //string (comma seperated list of variables, including brackets (&lt;)
    }
}
