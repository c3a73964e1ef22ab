using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// General table rule types
    /// </summary>
    [Serializable()]
    public enum StructureTableCellRuleType
    {
        /// <summary>
        /// Header rows
        /// </summary>
        [EnumMember] HeaderRow = 1,
        /// <summary>
        /// First rows of a table
        /// </summary>
        [EnumMember] FirstRow = 2,
        /// <summary>
        /// Odd number rows
        /// </summary>
        [EnumMember] OddRows = 3,
        /// <summary>
        /// Even number rows
        /// </summary>
        [EnumMember] EvenRows = 4,
        /// <summary>
        /// Last row of a table
        /// </summary>
        [EnumMember] LastRow = 5,
        /// <summary>
        /// All rows
        /// </summary>
        [EnumMember] AllRows = 6,
        /// <summary>
        /// Custom rule based range.
        /// </summary>
        [EnumMember] RangeRows = 7,
        /// <summary>
        /// First column of a table.
        /// </summary>
        [EnumMember] FirstColumn = 8,
        /// <summary>
        /// Odd number columns
        /// </summary>
        [EnumMember] OddColumns = 9,
        /// <summary>
        /// Even number columns
        /// </summary>
        [EnumMember] EvenColumns = 10,
        /// <summary>
        /// Last column of a table
        /// </summary>
        [EnumMember] LastColumn = 11,
        /// <summary>
        /// All columns.
        /// </summary>
        [EnumMember] AllColumns = 12,
        /// <summary>
        /// Custom rule based range of columns.
        /// </summary>
        [EnumMember] RangeColumns = 13
    }
}
