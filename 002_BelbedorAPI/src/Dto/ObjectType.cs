/*
 * Serializable library object kinds, numbered from Book at 1 to PublishProfile at 14, so 0 names
 * none; each kind has a create flag pair in ObjectCreatePermission.
 */
using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    [DataContractAttribute]
    public enum ObjectType
    {
        [EnumMember] Book = 1,
        [EnumMember] Topic = 2,
        [EnumMember] File = 3,
        [EnumMember] TableOfContents = 4,
        [EnumMember] TableOfFigures = 5,
        [EnumMember] TitlePage = 6,
        [EnumMember] Glossary = 7,
        [EnumMember] Index = 8,
        [EnumMember] Media = 9,
        [EnumMember] IndexEntry = 10,
        [EnumMember] Hyperlink = 11,
        [EnumMember] Macro = 12,
        [EnumMember] Style = 13,
        [EnumMember] PublishProfile = 14
    }
}
