/*
 * Declares a WCF contract for licence queries: one returns ReviewerLicenses and two return bool
 * checks. None of them declares a typed fault.
 */
using Belbedor.API.Exceptions;
using System.ServiceModel;
using Belbedor.API.Dto;

namespace Belbedor.API.Services {

  [ServiceContract(Namespace = "http://belbedor.api", Name = "Licensing")]
  public interface ILicensing {

    [OperationContract()]
    ReviewerLicenses GetReviewerLicenses();

    [OperationContract()]
    bool IsLicensedForReviewer();

    [OperationContract()]
    bool IsLicensedForLive();
  }
}
