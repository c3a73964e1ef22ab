/*
 * Serializable variable kinds with explicit values; Text is 0, so an unset variable type reads as
 * Text.
 */
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// Types of variable.
    /// </summary>
    [DataContract]
    public enum VariableType
    {
        [EnumMember]Text = 0,
        [EnumMember]ListOfValues = 1,
        [EnumMember]System = 2,
        [EnumMember]FileObject = 3
    }
}
