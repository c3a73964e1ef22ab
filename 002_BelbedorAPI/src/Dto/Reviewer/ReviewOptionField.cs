/*
 * Keys for reviewer display options, numbered from 5 to 15, with 1 to 4 left unassigned.
 */
using System.Runtime.Serialization;

namespace Belbedor.API.Dto.Reviewer
{
    [DataContractAttribute]
    public enum ReviewOptionField
    {
        /// <summary>
        /// None lacks EnumMember, so it is outside the data contract and cannot be serialized as a
        /// member value.
        /// </summary>
        None = 0,
        [EnumMember]
        InsertionClass = 5,
        [EnumMember]
        InsertionColor = 6,
        [EnumMember]
        DeletionClass = 7,
        [EnumMember]
        DeletionColor = 8,
        [EnumMember]
        CommentClass = 9,
        [EnumMember]
        CommentColor = 10,
        [EnumMember]
        TocWidth = 11,
        [EnumMember]
        DiscussionPanePosition = 12,
        [EnumMember]
        DiscussionPaneDimension = 13,
        [EnumMember]
        ObjectSelectorPanelSettings = 14,
        [EnumMember]
        ReviewSummaryCharts = 15
    }
}
