using System.Collections.Generic;
using System.ServiceModel;
using Belbedor.API.Dto.Reviewer;

namespace Belbedor.API.Services.Reviewer
{
    /// <summary>
    /// Create returns a ReviewSuggestionResponse, while Update returns the suggestion itself.
    /// </summary>
    [ServiceContract(Namespace = "http://belbedor.api", Name = "ReviewSuggestion")]
    public interface IReviewSuggestion
    {
        [OperationContract]
        ReviewSuggestion Get(int reviewSuggestionId);

        [OperationContract]
        ReviewSuggestionResponse Create(ReviewSuggestion reviewSuggestion);

        [OperationContract]
        ReviewSuggestion Update(ReviewSuggestion reviewSuggestion);

        [OperationContract]
        List<ReviewSuggestion> GetByReviewItem(int reviewItemId);

        /// <summary>
        /// Counts suggestions of one type, scoped by both the review item and a suggestion ID.
        /// </summary>
        [OperationContract]
        int GetSuggestionCount(int reviewItemId, ReviewSuggestionType suggestionType, int reviewSuggestionId);

        [OperationContract]
        int GetSuggestionCountForReviewItem(int reviewItemId);

        /// <summary>
        /// Checks a rating by review item and suggestion ID.
        /// </summary>
        [OperationContract]
        bool UserRatingExists(int reviewItemId, int reviewSuggestionId);
    }
}
