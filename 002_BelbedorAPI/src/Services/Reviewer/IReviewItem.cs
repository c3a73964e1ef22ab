/*
 * WCF contract for one review item: Get locates it by review, object and modified ids, and
 * MoveToEditorial takes a ReviewItem and returns ReviewItemDetails. No faults are declared.
 */
using System.ServiceModel;
using Belbedor.API.Dto.Reviewer;

namespace Belbedor.API.Services.Reviewer
{
    [ServiceContract(Namespace = "http://belbedor.api", Name = "ReviewItem")]
    public interface IReviewItem
    {
        [OperationContract]
        Dto.Reviewer.ReviewItem Get(int reviewId, int objtId, int modifiedId);

        [OperationContract]
        ReviewItemDetails MoveToEditorial(Dto.Reviewer.ReviewItem reviewItem);
    }
}
