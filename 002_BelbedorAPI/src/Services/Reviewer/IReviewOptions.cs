using System.ServiceModel;
using Belbedor.API.Dto.Reviewer;

namespace Belbedor.API.Services.Reviewer
{
    [ServiceContract(Namespace = "http://belbedor.api", Name = "ReviewOptions")]
    public interface IReviewOptions
    {
        [OperationContract]
        ReviewOptions Get();

        /// <summary>
        /// Reads options for one user, while Get takes no user argument.
        /// </summary>
        [OperationContract]
        ReviewOptions GetUser(int userId);

        /// <summary>
        /// Looks up a library by alias string for a given user.
        /// </summary>
        [OperationContract]
        ReviewOptions GetLibraryOptionsFromAlias(int userId, string libraryAlias);

        [OperationContract]
        void Create(ReviewOptions reviewOptions);

        [OperationContract]
        void Update(ReviewOptions reviewOptions);
    }
}
