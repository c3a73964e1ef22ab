/*
 * Data contract for a translation job: its numeric id and Guid, description, status, the
 * localization ids involved, an external job reference and a group id. Every member is a plain
 * settable property with no behaviour, serialized through its DataMember attribute.
 */
namespace Belbedor.API.Dto
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    [Serializable]
    public class TranslationJob
    {
        [DataMember]
        public int TranslationJobId
        { get; set; }

        [DataMember]
        public Guid Guid
        { get; set; }

        [DataMember]
        public string Description
        { get; set; }

        [DataMember]
        public int LocalizatonId
        { get; set; }

        [DataMember]
        public TranslationJobStatus Status
        { get; set; }

        [DataMember]
        public int SourceLocalizationId
        { get; set; }

        [DataMember]
        public int TargetLocalizationId
        { get; set; }

        [DataMember]
        public string JobReference
        { get; set; }

        [DataMember]
        public int GroupId
        { get; set; }
    }
}
