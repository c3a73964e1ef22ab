/*
 * WCF contract for review options: it reads options with no argument, by user id, or by user id
 * and library alias, and it creates or updates options. Both writes return nothing, and no faults
 * are declared.
 */
using System.ServiceModel;
using Belbedor.API.Dto.Reviewer;

namespace Belbedor.API.Services.Reviewer
{
    [ServiceContract(Namespace = "http://belbedor.api", Name = "ReviewOptions")]
    public interface IReviewOptions
    {
        [OperationContract]
        Dto.Reviewer.ReviewOptions Get();

        [OperationContract]
        Dto.Reviewer.ReviewOptions GetUser(int userId);

        [OperationContract]
        Dto.Reviewer.ReviewOptions GetLibraryOptionsFromAlias(int userId, string libraryAlias);

        [OperationContract]
        void Create(Dto.Reviewer.ReviewOptions reviewOptions);

        [OperationContract]
        void Update(Dto.Reviewer.ReviewOptions reviewOptions);
    }
}
