using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// DTO describing a sigleton object that represents an belbedor library
    /// Folder (also known as an BelbeDor Subject)
    /// </summary>
    [DataContract]
    [Serializable]
    public class Folder
    {
        /// <summary>
        /// Gets or sets the folder identifier
        /// </summary>
        /// <value>The folder identifier (a.k.a. SubjectID)</value>
        [DataMember]
        public int FolderId { get; set; }

        /// <summary>
        /// Gets or sets the folder name
        /// </summary>
        /// <value>The folder name</value>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the parent folder containing this
        /// folder. Will be FolderId.Root if this is the top level folder.
        /// </summary>
        /// <value>Parent folder identifier</value>
        [DataMember]
        public int ParentFolderId { get; set; }

        /// <summary>
        /// Gets or sets the folder globally unique ID
        /// </summary>
        /// <value>The folder unique ID</value>
        [DataMember]
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Folder"/>
        /// has any child subfolders.
        /// </summary>
        /// <value><c>true</c> if it has child subfolders, otherwise <c>false</c>.</value>
        [DataMember]
        public bool HasChildren { get; set; }
    }
}
