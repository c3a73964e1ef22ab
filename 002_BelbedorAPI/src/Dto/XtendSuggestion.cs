using System;
using System.Runtime.Serialization;

namespace Belbedor.API.Dto
{
    /// <summary>
    /// singleton object describing a translation (i.e. corresponds to an BelbeDor 
    /// LibraryFragment).
    /// </summary>
    [Serializable]
    [DataContract]
    public class XtendSuggestion
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public XtendSuggestion()
        {
            // Arrays start empty rather than null so a freshly constructed suggestion has no null
            // collections.
            FragmentId = 0;
            Text = string.Empty;
            PercentageMatch = 0;
            ReuseCount = 0;
            // These defaults run only when the constructor is called; a DataContract deserializer
            // does not call it, so a deserialized instance lacking these members can still hold
            // null arrays.
            LocalizationIds = new int[0];
            ReleaseStateIds = new int[0];
            UsedInTopicIds = new int[0];
        }
        
        /// <summary>
        /// Gets and sets the ID of the suggested fragment.
        /// </summary>
        [DataMember]
        public int FragmentId { get; set; }

        /// <summary>
        /// Gets and sets the text of the suggested fragment. 
        /// </summary>
        [DataMember]
        public string Text { get; set; }

        /// <summary>
        /// Gets and sets the percentage match between the suggested fragment
        /// and the search text.
        /// </summary>
        [DataMember]
        public int PercentageMatch { get; set; }

        /// <summary>
        /// Gets and sets the number of times the suggested fragment is reused.
        /// </summary>
        [DataMember]
        public int ReuseCount { get; set; }

        /// <summary>
        /// Gets and sets the localization IDs for the suggested fragment.
        /// </summary>
        [DataMember]
        public int[] LocalizationIds { get; set; }

        /// <summary>
        /// Gets and sets the release states for the suggested fragment.
        /// </summary>
        [DataMember]
        public int[] ReleaseStateIds { get; set; }


        /// <summary>
        /// Gets and sets the IDs of the topics that use the suggested fragment.
        /// </summary>
        [DataMember]
        public int[] UsedInTopicIds { get; set; }
    }
}
