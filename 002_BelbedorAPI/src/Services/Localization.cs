/*
 * Exposes the library's localizations and translation jobs over a single shared service instance.
 * Reads load library objects and map them through DtoFactory. Jobs are looked up by id, and a
 * JobID of 0 after loading means the job does not exist. Cancel and export check the job's status
 * before deleting it or producing XML. Every failure, including the IdentifierException and
 * InvalidOperationException thrown here, goes out through WrapException.
 */
namespace Belbedor.API.Services
{
    using System;
    using System.ServiceModel;
    using Belbedor.API.Server;
    using Belbedor.API.Exceptions;
    using Dto = Belbedor.API.Dto;

    using Belbedor.Framework.Logging;
    using BelbeDor.Localize;
    using System.Collections.Generic;
    using Belbedor.API.Factories;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    [APIService(Address = "Localization", Contract = typeof(ILocalization))]
    public class Localization : ServiceBase, ILocalization
    {
        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(Localization));

        public Localization()
            : base()
        {
        }

        public Dto.Localization Get(int localizationId)
        {
            this.ValidateMethodCall(AccessType.Read);
            try
            {
                BelbeDor.Localize.Localization al = new BelbeDor.Localize.Localization(Library, BelbeDor.Localize.LocType.ltLocLibrary, localizationId);
                // A mismatch between the loaded id and the requested one is treated as an unknown
                // id.
                if (al.LocalizationID != localizationId)
                {
                    throw new IdentifierException(localizationId);
                }

                return DtoFactory.CreateLocalization(al);
            }
            catch (Exception e)
            {
                throw WrapException(e);
            }
        }

        public IList<Dto.Localization> GetAll()
        {
            this.ValidateMethodCall(AccessType.Read);
            try
            {
                List<Dto.Localization> localizations = new List<Dto.Localization>();
                BelbeDor.Localize.Localizations lls = new BelbeDor.Localize.Localizations(Library);
                lls.Load();
                foreach (BelbeDor.Localize.Localization al in lls.Values)
                {
                    // Entries with an id of 1 or lower are left out, so the list can be shorter
                    // than the loaded set.
                    if (al.LocalizationID > 1)
                    {
                        localizations.Add(DtoFactory.CreateLocalization(al));
                    }
                }

                return localizations;
            }
            catch (Exception e)
            {
                throw WrapException(e);
            }
        }

        public Dto.TranslationJob GetTranslationJob(int translationJobId)
        {
            this.ValidateMethodCall(AccessType.Read);
            try
            {
                BelbeDor.Localize.TranslationJob tj = new BelbeDor.Localize.TranslationJob(Library);
                // Load takes the id by ref. Whether the job exists is judged only from JobID
                // afterwards.
                tj.Load(ref translationJobId);
                if (tj.JobID == 0)
                {
                    throw new IdentifierException(translationJobId);
                }
                return DtoFactory.CreateTranslationJob(tj);
            }
            catch (Exception e)
            {
                throw WrapException(e);
            }
        }

        public IList<Dto.TranslationJob> GetAllTranslationJobs()
        {
            this.ValidateMethodCall(AccessType.Read);
            try
            {
                List<Dto.TranslationJob> jobs = new List<Dto.TranslationJob>();
                TranslationJob job;
                // Jobs come straight from the library's Guid-keyed collection, in its enumeration
                // order and with no sorting or filtering.
                foreach (KeyValuePair<Guid, TranslationJob> kvp in Library.Localization.TranslationJobs)
                {
                    job = kvp.Value;
                    jobs.Add(DtoFactory.CreateTranslationJob(job));
                }

                return jobs;
            }
            catch (Exception e)
            {
                throw WrapException(e);
            }
        }

        public void CancelTranslationJob(int translationJobId)
        {
            this.ValidateMethodCall(AccessType.Create);
            try
            {
                BelbeDor.Localize.TranslationJob tj = new BelbeDor.Localize.TranslationJob(Library);
                tj.Load(ref translationJobId);
                if (tj.JobID == 0)
                {
                    throw new IdentifierException(translationJobId);
                }
                // Only ready, or in progress, jobs can be cancelled.
                if (this.Library.License.isAuthorized(BelbeDor.Licensing.LicensedProduct.DEP_LOCALIZE) && !tj.isReadyToExport() && !tj.isInProgress())
                {
                    throw new InvalidOperationException("Cannot cancel job due to status");
                }
                tj.delete();
            }
            catch (Exception e)
            {
                throw WrapException(e);
            }
        }

        public string ExportTranslationJob(int translationJobId)
        {
            this.ValidateMethodCall(AccessType.Write);
            try
            {
                BelbeDor.Localize.TranslationJob tj = new BelbeDor.Localize.TranslationJob(Library);
                tj.Load(ref translationJobId);
                if (tj.JobID == 0)
                {
                    throw new IdentifierException(translationJobId);
                }
                // Only a job that is ready to export is written out; any other status throws.
                if (tj.isReadyToExport())
                {
                    tj.ExportAsXML(Library, false);
                    // The path comes from the job's folder and name, so a folder of exports and a
                    // name of Job1 give exports\Job1.xml. It must match where ExportAsXML writes.
                    string exportFileName = System.IO.Path.Combine(tj.XMLFolder, tj.Name + ".xml");
                    if (System.IO.File.Exists(exportFileName))
                    {
                        // The whole XML file is returned as one string, read after the export call
                        // has finished.
                        return System.IO.File.ReadAllText(exportFileName);
                    }
                    else
                    {
                        throw new InvalidOperationException("Translation Job export failed.");
                    }
                }
                else
                {
                    throw new InvalidOperationException("Translation Job cannot be exported due to current status.");
                }
            }
            catch (Exception e)
            {
                throw WrapException(e);
            }
        }
    }
}
