/*
 * Data contract carrying a list of integer folder identifiers; the constructor sets an empty list,
 * so a newly constructed instance starts without null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    [Serializable]
    [DataContract]
    public class LibraryOptions
    {
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public IList<int> FileObjectThumbnailFolderIds { get; set; }

        public LibraryOptions()
        {
            FileObjectThumbnailFolderIds = new List<int>();
        }
    }
}
