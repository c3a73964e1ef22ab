/*
 * Declares the WCF contract for Dto.Localization lookups and translation jobs addressed by int id.
 * A job can be cancelled or exported, and list reads return all localizations or all jobs.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Belbedor.API.Dto;
using Belbedor.API.Exceptions;

namespace Belbedor.API.Services {
  [ServiceContract(Namespace = "http://belbedor.api", Name = "Localization")]
  public interface ILocalization {

    [OperationContract()]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(ReadOnlyFaultDetail))]
    void CancelTranslationJob(int translationJobId);

    /// <summary>
    /// Returns the export as a string, and declares ReadOnlyFaultDetail, as CancelTranslationJob
    /// also does.
    /// </summary>
    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(ReadOnlyFaultDetail))]
    [FaultContract(typeof(IdentifierFaultDetail))]
    string ExportTranslationJob(int translationJobId);

    [OperationContract()]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    Dto.Localization Get(int localizationId);

    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    IList<Dto.Localization> GetAll();

    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    IList<TranslationJob> GetAllTranslationJobs();

    /// <summary>
    /// Like the two list reads, this single-job read declares only AuthenticationFaultDetail.
    /// </summary>
    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    TranslationJob GetTranslationJob(int translationJobId);

  }
}
