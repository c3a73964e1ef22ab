/*
 * Publish priorities, numbered inversely to their names: High is 1, Medium 2, Low 3.
 */
namespace Belbedor.API.Dto
{
    using System.Runtime.Serialization;

    public enum PublishPriority
    {
        [EnumMember]
        Low = 3,
        [EnumMember]
        Medium = 2,
        [EnumMember]
        High = 1
    }
}
