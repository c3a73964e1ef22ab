/*
 * WCF contract for review item statuses: get by id, and create and update, each returning a
 * ReviewItemStatus. MarkComplete takes a ReviewItem rather than a status and returns
 * ReviewItemDetails, as IReviewItem.MoveToEditorial does.
 */
using System.ServiceModel;
using Belbedor.API.Dto.Reviewer;

namespace Belbedor.API.Services.Reviewer
{
    [ServiceContract(Namespace = "http://belbedor.api", Name = "ReviewItemStatus")]
    public interface IReviewItemStatus
    {
        [OperationContract]
        Dto.Reviewer.ReviewItemStatus Get(int reviewItemStatusId);

        [OperationContract]
        Dto.Reviewer.ReviewItemStatus Create(Dto.Reviewer.ReviewItemStatus reviewItemStatus);

        [OperationContract]
        Dto.Reviewer.ReviewItemStatus Update(Dto.Reviewer.ReviewItemStatus reviewItemStatus);

        [OperationContract]
        ReviewItemDetails MarkComplete(Dto.Reviewer.ReviewItem reviewItem);
    }
}
