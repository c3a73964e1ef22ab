/*
 * WCF contract for reviews: get, create, update, delete, complete and cancel, plus a view of a
 * review for cancelling. Only Create and Update declare a licenses-exhausted fault, only Cancel
 * declares a validation fault, and the rest declare no faults.
 */
using System.ServiceModel;
using Belbedor.API.Dto.Reviewer;

namespace Belbedor.API.Services.Reviewer
{
    [ServiceContract(Namespace = "http://belbedor.api", Name = "Review")]
    public interface IReview
    {
        [OperationContract]
        Dto.Reviewer.Review Get(int reviewId);

        [OperationContract]
        ReviewCancelItem GetReviewForCancel(int reviewId);

        [OperationContract]
        [FaultContract(typeof(Exceptions.LicensesExhaustedDetail))]
        Dto.Reviewer.Review Create(Dto.Reviewer.Review review);

        [OperationContract]
        [FaultContract(typeof(Exceptions.LicensesExhaustedDetail))]
        Dto.Reviewer.Review Update(Dto.Reviewer.Review review);

        [OperationContract]
        bool Delete(int reviewId);

        [OperationContract]
        void Complete(int reviewId);

        /// <summary>
        /// Besides the review id, Cancel takes three release state ids: one for no suggestions, one
        /// for suggestions and one for editorial.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(Exceptions.ValidationFaultDetail))]
        void Cancel(int reviewId, int noSuggestionsReleaseStateId, int suggestionsReleaseStateId, int editorialReleaseStateId);
    }
}
