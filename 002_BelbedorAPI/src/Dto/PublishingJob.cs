/*
 * Data contract describing one publishing job: which book and format, who submitted it from which
 * computer, its priority, status, message, profile, output path and URL, plus three timestamps.
 * Every member is a plain settable property. The constructor gives each timestamp a defined
 * starting value.
 */
namespace Belbedor.API.Dto
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    [Serializable]
    public class PublishingJob
    {
        [DataMember]
        public int JobId
        { get; set; }

        [DataMember]
        public int BookId
        { get; set; }

        [DataMember]
        public int Format
        { get; set; }

        [DataMember]
        public DateTime SubmittedTime
        { get; set; }

        [DataMember]
        public DateTime StartTime
        { get; set; }

        [DataMember]
        public DateTime EndTime
        { get; set; }

        [DataMember]
        public int UserId
        { get; set; }

        [DataMember]
        public string ComputerName
        { get; set; }

        [DataMember]
        public string Path
        { get; set; }

        [DataMember]
        public PublishPriority Priority
        { get; set; }

        [DataMember]
        public PublishStatus Status
        { get; set; }

        [DataMember]
        public string Message
        { get; set; }

        [DataMember]
        public int ProfileId
        { get; set; }

        [DataMember]
        public string ProfileDescription
        { get; set; }
        
        [DataMember]
        public string BookDescription
        { get; set; }

        [DataMember]
        public string Url
        { get; set; }

        /// <summary>
        /// Instances built in code start with all three timestamps set, so a job that has not been
        /// submitted, started or finished carries one shared start value.
        /// </summary>
        public PublishingJob()
        {
            // DateTime.MinValue has Kind Unspecified, so ToUniversalTime treats it as local time
            // before converting; the same expression is used for all three times so they match.
            this.SubmittedTime = DateTime.MinValue.ToUniversalTime();
            this.StartTime = DateTime.MinValue.ToUniversalTime();
            this.EndTime = DateTime.MinValue.ToUniversalTime();
        }
    }
}
