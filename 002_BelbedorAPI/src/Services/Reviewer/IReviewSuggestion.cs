/*
 * WCF contract for review suggestions: get by id, create, update, list those of a review item,
 * count them, and check whether a user rating exists. Create returns a ReviewSuggestionResponse,
 * while Update returns the suggestion type itself. No faults are declared.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Belbedor.API.Dto.Reviewer;

namespace Belbedor.API.Services.Reviewer
{
    [ServiceContract(Namespace = "http://belbedor.api", Name = "ReviewSuggestion")]
    public interface IReviewSuggestion
    {
        [OperationContract]
        Dto.Reviewer.ReviewSuggestion Get(int reviewSuggestionId);

        [OperationContract]
        ReviewSuggestionResponse Create(Dto.Reviewer.ReviewSuggestion reviewSuggestion);

        [OperationContract]
        Dto.Reviewer.ReviewSuggestion Update(Dto.Reviewer.ReviewSuggestion reviewSuggestion);

        [OperationContract]
        List<Dto.Reviewer.ReviewSuggestion> GetByReviewItem(int reviewItemId);

        /// <summary>
        /// Narrows the count by suggestion type and a suggestion id, whereas
        /// GetSuggestionCountForReviewItem takes only the review item id.
        /// </summary>
        [OperationContract]
        int GetSuggestionCount(int reviewItemId, ReviewSuggestionType suggestionType, int reviewSuggestionId);

        [OperationContract]
        int GetSuggestionCountForReviewItem(int reviewItemId);

        [OperationContract]
        bool UserRatingExists(int reviewItemId, int reviewSuggestionId);
    }
}
