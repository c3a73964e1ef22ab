/*
 * WCF contract for review tables of contents: GetTopLevelToc takes no arguments, and
 * ResolveBookToc returns ReviewTocItem entries for a given review id and review status.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Belbedor.API.Dto.Reviewer;

namespace Belbedor.API.Services.Reviewer
{
    [ServiceContract(Namespace = "http://belbedor.api", Name = "ReviewToc")]
    public interface IReviewToc
    {
        [OperationContract]
        List<ReviewTocItem> GetTopLevelToc();

        [OperationContract]
        List<ReviewTocItem> ResolveBookToc(int reviewId, int reviewStatus);
    }
}
