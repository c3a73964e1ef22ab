/*
 * Turns a book object type and a template flag into the permission needed to create that object.
 * The single static method is a pure lookup with no shared state. Each supported type has a plain
 * create permission and a template-create permission, and the flag picks between them. Any type
 * without a case causes an exception instead of a default permission.
 */
using System;
using Belbedor.API.Dto;

namespace Belbedor.API.Business
{
    internal static class PermissionsHelper
    {
        /// <summary>
        /// Covers fourteen object types, and each case has the same form: isTemplate picks the
        /// ...CreateTemplate value, otherwise the plain ...Create value. For example,
        /// (ObjectType.Topic, true) gives TopicCreateTemplate, and (ObjectType.TableOfContents,
        /// false) gives TOCCreate.
        /// </summary>
        public static ObjectCreatePermission GetCreatePermissionsForTypeAndIsTemplate(ObjectType objectType, bool isTemplate)
        {
            switch (objectType)
            {
                case ObjectType.Book:
                    return isTemplate ? ObjectCreatePermission.BookCreateTemplate : ObjectCreatePermission.BookCreate;
                case ObjectType.File:
                    return isTemplate ? ObjectCreatePermission.FileCreateTemplate : ObjectCreatePermission.FileCreate;
                case ObjectType.Glossary:
                    return isTemplate ? ObjectCreatePermission.GlossaryCreateTemplate : ObjectCreatePermission.GlossaryCreate;
                case ObjectType.Hyperlink:
                    return isTemplate ? ObjectCreatePermission.HyperlinkCreateTemplate : ObjectCreatePermission.HyperlinkCreate;
                case ObjectType.Index:
                    return isTemplate ? ObjectCreatePermission.IndexCreateTemplate : ObjectCreatePermission.IndexCreate;
                case ObjectType.IndexEntry:
                    return isTemplate ? ObjectCreatePermission.IndexEntryCreateTemplate : ObjectCreatePermission.IndexEntryCreate;
                case ObjectType.Macro:
                    return isTemplate ? ObjectCreatePermission.MacroCreateTemplate : ObjectCreatePermission.MacroCreate;
                case ObjectType.Media:
                    return isTemplate ? ObjectCreatePermission.MediaCreateTemplate : ObjectCreatePermission.MediaCreate;
                case ObjectType.PublishProfile:
                    return isTemplate ? ObjectCreatePermission.PublishProfileCreateTemplate : ObjectCreatePermission.PublishProfileCreate;
                case ObjectType.Style:
                    return isTemplate ? ObjectCreatePermission.StyleCreateTemplate : ObjectCreatePermission.StyleCreate;
                case ObjectType.TableOfContents:
                    return isTemplate ? ObjectCreatePermission.TOCCreateTemplate : ObjectCreatePermission.TOCCreate;
                case ObjectType.TableOfFigures:
                    return isTemplate ? ObjectCreatePermission.TOFCreateTemplate : ObjectCreatePermission.TOFCreate;
                case ObjectType.TitlePage:
                    return isTemplate ? ObjectCreatePermission.TPageCreateTemplate : ObjectCreatePermission.TPageCreate;
                case ObjectType.Topic:
                    return isTemplate ? ObjectCreatePermission.TopicCreateTemplate : ObjectCreatePermission.TopicCreate;

                // Any ObjectType with no case above throws ArgumentOutOfRangeException, so adding
                // a new object type means adding a case here first.
                default:
                    throw new ArgumentOutOfRangeException("baseObject.ObjectType");
            }
        }
    }
}
