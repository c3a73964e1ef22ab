using System.Runtime.Serialization;

namespace Belbedor.API.Dto.Reviewer
{
    /// <summary>
    ///     Provides a review suggestion creation response.
    /// </summary>
    [DataContract]
    public class ReviewSuggestionResponse
    {
        /// <summary>
        ///     Gets or sets a value indicating if the suggestion was created.
        /// </summary>
        [DataMember]
        public bool Success { get; set; }

        /// <summary>
        ///     Gets or sets a value representing the suggestion.
        /// </summary>
        [DataMember]
        public ReviewSuggestion ReviewSuggestion { get; set; }

        /// <summary>
        /// Gets or sets a value representing the item details.
        /// </summary>
        [DataMember]
        public ReviewItemDetails ReviewItemDetails { get; set; }
    }
}
