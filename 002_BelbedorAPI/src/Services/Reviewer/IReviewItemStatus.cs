using System.ServiceModel;
using Belbedor.API.Dto.Reviewer;

namespace Belbedor.API.Services.Reviewer
{
    /// <summary>
    /// MarkComplete takes a review item, not a status ID, and returns the item's details.
    /// </summary>
    [ServiceContract(Namespace = "http://belbedor.api", Name = "ReviewItemStatus")]
    public interface IReviewItemStatus
    {
        [OperationContract]
        ReviewItemStatus Get(int reviewItemStatusId);

        [OperationContract]
        ReviewItemStatus Create(ReviewItemStatus reviewItemStatus);

        [OperationContract]
        ReviewItemStatus Update(ReviewItemStatus reviewItemStatus);

        [OperationContract]
        ReviewItemDetails MarkComplete(Dto.Reviewer.ReviewItem reviewItem);
    }
}
