/*
 * Exposes the library's publishing jobs, publish profiles and publishing-server settings as a
 * service. Each public method first checks the caller's access as Read or Write. It then runs its
 * work inside a try block that rethrows every exception through WrapException, so the
 * IdentifierException raised for unknown IDs also passes through that wrapper. GetJob and
 * SearchJobs both go through the private SearchPublishJobs, which turns library job records into
 * PublishingJob DTOs. CreatePublishingServerJob creates a job as InProgress, commits its variable
 * assignments against the new job ID, and then commits the job as New.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belbedor.API.Dto;
using Belbedor.API.Exceptions;
using Belbedor.API.Server;
using Belbedor.Framework.Logging;
using BelbeDor;
using BelbeDor.Publish;
using System.ServiceModel;
using PublishingJobType = BelbeDor.Publish.PublishType;

namespace Belbedor.API.Services
{
    /// <summary>
    /// Provides services requiring a server. Where possible, use functionality
    /// that requires no server installed (i.e. use DataAccessLayer DLL for
    /// that work where possible)
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    [APIService(Address = "Publishing", Contract = typeof(IPublishing))]
    public class Publishing : ServiceBase, IPublishing
    {
        #region private static fields

        /// <summary>
        /// Logger instance
        /// </summary>
        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(Publishing));

        #endregion

        #region public methods

        /// <summary>
        /// Gets the PublishingJob instance based on the ID
        /// </summary>
        /// <param name="jobId">Publishing Job ID</param>
        public PublishingJob GetJob(int jobId)
        {
            ValidateMethodCall(AccessType.Read);

            try
            {
               // The -1 status and book ID, the full DateTime range and the empty queue name are
               // passed so that only the job ID narrows the search.
               IList<PublishingJob> publishingJobs = SearchPublishJobs(jobId, -1,
                                                                       PublishJobUserSearchOption.AllJobs,
                                                                       DateTime.MinValue, DateTime.MaxValue,
                                                                       string.Empty, -1);
                
                // An empty result means no job has this ID.
                if (publishingJobs.Count == 0)
                {
                    throw new IdentifierException(jobId);
                }

                // Only the first record is returned if the load yields more than one.
                return publishingJobs[0];
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Searches the publishing job based on the job id, userSearchOption, fromDate and toDate
        /// </summary>
        /// <param name="fromDate">From Date</param>
        /// <param name="toDate">To Date</param>
        /// <param name="userSearchOption">there are two options MyJobs/AllJobs</param>
        /// <param name="bookId">the book in context</param>
        /// <param name="jobId">the publishing job id</param>
        public IList<PublishingJob> SearchJobs(DateTime fromDate, DateTime toDate, 
            PublishJobUserSearchOption userSearchOption, int bookId, int jobId)
        {
            ValidateMethodCall(AccessType.Read);

            try
            {
                List<PublishingJob> publishingJobs = new List<PublishingJob>();
                // The status is passed as -1 and the queue name as empty. A positive jobId
                // overrides the date, user and book filters.
                publishingJobs.AddRange(SearchPublishJobs(jobId, -1, userSearchOption, fromDate, toDate, string.Empty, bookId));
                // The comparison runs B against A, so the newest submission comes first. For
                // example, jobs submitted at 09:00 and 10:00 are returned as 10:00, then 09:00.
                publishingJobs.Sort(delegate (PublishingJob jobA, PublishingJob jobB)
                {
                    return jobB.SubmittedTime.CompareTo(jobA.SubmittedTime);
                });
                return publishingJobs;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Gets Profiles for a book
        /// </summary>
        /// <param name="bookId">The book ID</param>
        public IList<ObjectBrief> GetProfilesForBook(int bookId)
        {
            ValidateMethodCall(AccessType.Read);

            try
            {
                ObjectCommon common = GetServiceInstance<ObjectCommon>();

                // The ID must refer to a book, not just any existing object, before its relation
                // is loaded.
                if (!common.CheckExistsWithObjectType(bookId, ObjectType.Book))
                {
                    throw new IdentifierException(bookId);
                }

                Relations relations = new Relations(Library);
                // The collection holds only this book's relation, so the profiles loaded below are
                // those for this one book.
                relations.Add(Library.GetRelation(bookId, true));

                PublishProfiles publishProfiles = new PublishProfiles(Library);
                // The relations collection is passed by ref; the loader fills publishProfiles from
                // it.
                publishProfiles.LoadPublishingProfilesForBooks(ref relations);

                List<ObjectBrief> obs = new List<ObjectBrief>();
                foreach (PublishProfile pp in publishProfiles)
                {
                    obs.Add(DtoFactory.CreateObjectBrief(pp));
                }

                return obs;
            }
            catch(Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Returns false without reading any variables when every profile is XML or Aspect, or when
        /// profileIds is empty. Otherwise it returns true if any assignment on any profile uses a
        /// publish-prompt variable. Failing that, it returns true if any profile still has
        /// variant-criteria variables to assign for the book. For example, profiles [XML, Word] set
        /// hasRtfOrWord, and the variable checks then run over both profiles.
        /// </summary>
        public bool IsVariableAssignmentRequired(int bookId, IList<int> profileIds)
        {
            ValidateMethodCall(AccessType.Read);
            try
            {
                bool assignVariableRequired = false;
                var publishPromptWasHit = false;
                var hasRtfOrWord = false;

                Variable variableService = GetServiceInstance<Variable>();

                //check for if we have rtf or word profiles...
                foreach (int i in profileIds)
                {
                    PublishProfile publishProfile = null;
                    try
                    {
                        // An unknown profile ID makes the constructor throw ObjectNotExist. It is
                        // mapped to IdentifierException carrying that ID.
                        publishProfile = new PublishProfile(Library, i);
                    }
                    catch (ObjectNotExist)
                    {
                        throw new IdentifierException(i);
                    }

                    // The library format is cast to the DTO enum, so this relies on the two enums
                    // sharing numeric values.
                    Dto.PublishType pType = (Dto.PublishType)publishProfile.PublishFormat;
                    switch (pType)
                    {
                        case Dto.PublishType.XML:
                        case Dto.PublishType.Aspect:
                            // XML and Aspect profiles skip to the next ID. Any other format
                            // reaches the break below and ends the scan at the first such profile.
                            continue;
                    }

                    hasRtfOrWord = true;
                    break;
                }

                //if so, we have to check for publish prompt variables to see if we need to
                //prompt...else no point.
                if (hasRtfOrWord)
                {
                    foreach (int i in profileIds)
                    {
                        // This pass covers every profile in the list, including the XML and Aspect
                        // ones.
                        IList<Dto.VariableAssignment> assignments = variableService.GetAssignments(i);
                        foreach (Dto.VariableAssignment assign in assignments)
                        {
                            Dto.Variable variable = variableService.Get(assign.VariableId);
                            if (variable.IsPublishPrompt)
                            {
                                //if we hit this, we need to assign variables...exit
                                publishPromptWasHit = true;
                                break;
                            }
                        }
                        // The break above leaves only the assignments loop; this check stops the
                        // profile loop as well.
                        if (publishPromptWasHit) break;
                    }
                    //if the publish prompt wasn't hit, check for variant criteria variables not assigned
                    //to this publish format.
                    if (!publishPromptWasHit)
                    {
                        foreach (int i in profileIds)
                        {
                            //if we have any unassigned variant criteria, we have to assign to this profile
                            IList<Dto.Variable> variantsToAssign = variableService.GetVariantCriteriaToAssignForPublishing(bookId, i);
                            if (variantsToAssign.Count > 0)
                            {
                                // One profile with unassigned variant criteria is enough, so the
                                // scan stops there.
                                assignVariableRequired = true;
                                break;
                            }
                        }
                    }
                }
                return publishPromptWasHit || assignVariableRequired;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Cancels a publishing job
        /// </summary>
        /// <param name="jobId">The ID of the publishing job to cancel</param>
        public void CancelJob(int jobId)
        {
            ValidateMethodCall(AccessType.Write);
            try
            {
                // Loading by job ID yields no entries when the ID is unknown, which is reported as
                // an IdentifierException.
                PublishJobs pubJobs = new PublishJobs(Library);
                pubJobs.LoadByJobID(jobId);
                if (pubJobs.Count > 0)
                {
                    // Only the first loaded job is cancelled. The status change is saved by
                    // Commit.
                    pubJobs[0].Status = Status.Cancelled;
                    pubJobs[0].Commit();
                }
                else {
                    throw new IdentifierException(jobId);
                }
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Reports whether the publishing server is configured for this
        /// belbedor instance
        /// </summary>
        /// <returns></returns>
        public bool CheckPublishingServerConfigured()
        {
            ValidateMethodCall(AccessType.Read);
            try
            {
                // Publishing counts as configured only when both the path and the URL are
                // non-empty; either one being null or empty gives false.
                return !(string.IsNullOrEmpty(Library.LibraryOptions.PublishingServerPath) ||
                string.IsNullOrEmpty(Library.LibraryOptions.PublishingServerUrl));
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Gets the configured the publishing server UNC path for this instance
        /// </summary>
        public string GetPublishingServerPath()
        {
            ValidateMethodCall(AccessType.Read);
            try
            {
                return Library.LibraryOptions.PublishingServerPath;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Gets the configured the publishing server URL for this instance
        /// </summary>
        public string GetPublishingServerUrl()
        {
            ValidateMethodCall(AccessType.Read);
            try
            {
                return Library.LibraryOptions.PublishingServerUrl;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Checks that the book and profile IDs exist with the right object types, then creates the
        /// job and records its variable assignments. It commits the job as New and returns its DTO.
        /// </summary>
        public PublishingJob CreatePublishingServerJob(int bookId, int profileId, PublishPriority priority, IList<Dto.VariableAssignment> variableAssignments)
        {
            ValidateMethodCall(AccessType.Write);
            try
            {
                ObjectCommon common = GetServiceInstance<ObjectCommon>();

                if (!common.CheckExistsWithObjectType(bookId, ObjectType.Book))
                {
                    throw new IdentifierException(bookId);
                }
                if (!common.CheckExistsWithObjectType(profileId, ObjectType.PublishProfile))
                {
                    throw new IdentifierException(profileId);
                }

                // This goes through the public method, so ValidateMethodCall runs a second time
                // with Read access.
                string UNC = this.GetPublishingServerPath();
                PublishProfile profile = new PublishProfile(Library, profileId);
                // The format is swapped only on this in-memory profile object before it is read
                // into type; the profile itself is not committed here.
                if (profile.PublishFormat == PublishingJobType.FASTHTMLv2)
                {
                    profile.PublishFormat = PublishingJobType.FASTHTMLv2MOON;
                }
                PublishingJobType type = profile.PublishFormat;
                // Cast between the API and library priority enums, which relies on their numeric
                // values matching.
                Priority pri = (Priority)priority;
                bool now = true;
                string queue = string.Empty;
                int pPriority = 0;
                var status = Status.InProgress;

                // The constructor takes several arguments by ref. The job starts InProgress, with
                // now set to true, an empty queue and a priority value of 0.
                PublishJob pj = new PublishJob(Library, ref bookId,
                                               profileId, ref type, ref queue, ref pri, ref now, pPriority, status);

                // The job is reloaded by its new ID so that pj reflects the stored record before
                // assignments are attached.
                pj = PublishJobs.GetPublishJob(Library, pj.JobID);
                Variable variableService = GetServiceInstance<Variable>();
                // A null list means no assignments; the job is still committed as New below.
                if (variableAssignments != null)
                {
                    foreach (Dto.VariableAssignment value in variableAssignments)
                    {
                        BelbeDor.Variable aiVar = new BelbeDor.Variable(Library);
                        // The variable is loaded in the context of the profile so that its
                        // variant-criteria flag and style can be read.
                        aiVar.Load(value.VariableId, profileId);

                        BelbeDor.VariableAssignment asgn = new BelbeDor.VariableAssignment(Library);
                        // Ordinary variables are bound to the profile through ObjectID.
                        // Variant-criteria variables leave ObjectID unset and are tied to the job
                        // only through PublishJobID.
                        if (!aiVar.IsVariantCriteria)
                            asgn.ObjectID = profileId;
                        asgn.VariableID = value.VariableId;
                        // Each assignment costs one more variable lookup through the Variable
                        // service to get the name.
                        asgn.VariableName = variableService.Get(value.VariableId).Name;
                        asgn.Value = value.Value;
                        asgn.ValueObjectID = value.ValueObjectId;
                        asgn.PublishJobID = pj.JobID;
                        asgn.StyleID = aiVar.Style;
                        asgn.PublishPrompt = true;
                        asgn.Commit();
                    }
                }
                // This point is reached only after every assignment has been committed. If any
                // assignment throws, the job keeps the InProgress status it was created with.
                pj.Status = Status.New;
                pj.Commit();

                return DtoFactory.CreatePublishingJob(pj);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

            #endregion

        #region private methods

        /// <summary>
        /// Loads jobs either by one job ID or by submitted date. Each loaded record is converted
        /// with DtoFactory.CreatePublishingJob, in the order the loader returns them.
        /// </summary>
        private IList<PublishingJob> SearchPublishJobs(int jobId, int status, 
            PublishJobUserSearchOption userSearchOption, DateTime fromDate,
            DateTime toDate, string queueName, int bookId)
        {
            List<PublishingJob> publishJobs = new List<PublishingJob>();

            // A userId of 0 is passed for AllJobs. MyJobs passes the current user's ID, as a
            // string, to the date search.
            int userId = 0;
            if (userSearchOption == PublishJobUserSearchOption.MyJobs)
                userId = Library.CurrentUser.UserID;
            PublishJobs pubJobs = new PublishJobs(Library);
            // A positive jobId ignores status, user, dates, queue and book. Zero or a negative ID
            // falls through to the date search.
            if (jobId > 0)
            {
                pubJobs.LoadByJobID(jobId);
                foreach (PublishJob pj in pubJobs)
                {
                    publishJobs.Add(DtoFactory.CreatePublishingJob(pj));
                }
            }
            else
            {
                // The status integer is cast directly to Status, and all filters are passed to the
                // library loader unchanged.
                pubJobs.LoadBySubmittedDate((Status)status, fromDate, toDate,
                                            userId.ToString(), bookId, queueName);
                foreach (PublishJob pj in pubJobs)
                {
                    publishJobs.Add(DtoFactory.CreatePublishingJob(pj));
                }                
            }
            return publishJobs;
        }
        #endregion
    }
}
