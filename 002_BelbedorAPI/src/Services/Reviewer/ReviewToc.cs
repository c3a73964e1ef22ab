/*
 * Builds the reviewer's table of contents: a top-level entry for each loaded review, and the
 * resolved TOC of a single review's book. For each review, GetTopLevelToc first stores that review
 * and its variant variable assignments in instance fields. It then resolves the review's book to a
 * variant through those fields, and it groups the review's participants into mandatory reviewers,
 * optional reviewers and editors. Because the helpers share state through the fields,
 * SetReviewVariableAssignments must run before ResolveVariantBook for the same review.
 * ResolveBookToc relies on the core ReviewTocItems and the ReviewerCore factory to build the child
 * entries.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

using Belbedor.API.Factories;
using Belbedor.API.Server;
using Belbedor.API.Dto.Reviewer;

using BelbeDor;
using BelbeDor.Reviewer;
using Belbedor.API.Dto;

namespace Belbedor.API.Services.Reviewer
{
    using Dto = Belbedor.API.Dto.Reviewer;

    /// <summary>
    /// Methods for accessing a reviewers TOC for a specific review
    /// </summary>
    [APIService(Address = "ReviewToc", Contract = typeof(IReviewToc))]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ReviewToc : ServiceBase, IReviewToc
    {
        /// <summary>
        /// Current Review object
        /// </summary>
        private Dto.Review _currentReview;

        /// <summary>
        /// Variant Assignments for the associated belbedorbook
        /// </summary>
        private BelbeDor.VariableAssignments _variantAssignments;

        /// <summary>
        /// GetTopLevelToc: Gets review table of contents
        /// </summary>
        /// <returns>List(ReviewTocItem)</returns>
        public List<Dto.ReviewTocItem> GetTopLevelToc()
        {
            // Runs outside the try, so an access failure is not passed through WrapException.
            ValidateMethodCall(AccessType.Read);
            try
            {
                var tocItemList = new List<Dto.ReviewTocItem>();
                var coreReviewList = new BelbeDor.Reviewer.Reviews(Library);
                coreReviewList.Load(false);
                foreach (var coreReview in coreReviewList)
                {
                    // Set the variable assignments of the review
                    SetReviewVariableAssignments(coreReview.ReviewId);
                    // Book the review is linked to
                    var bookObjectId = coreReview.BookId;
                    var bookTitle = coreReview.BookName;

                    // Resolve variant book
                    ResolveVariantBook(ref bookObjectId, ref bookTitle);
                    // SpecifyKind labels the stored dates as UTC without shifting their value; for
                    // example, 09:00 stays 09:00, only with its Kind set to Utc.
                    var dtoTocItem = new Dto.ReviewTocItem
                                         {
                                             Id = bookObjectId,
                                             ReviewId = coreReview.ReviewId,
                                             Title = bookTitle,
                                             EntryType = (int)ReviewerReviewTocStatus.Book,
                                             CreatedBy = coreReview.CreatedBy,
                                             ReviewStateName = coreReview.ReviewStateText,                        
                                             StartDate = DateTime.SpecifyKind(coreReview.StartDate, DateTimeKind.Utc),
                                             EndDate = DateTime.SpecifyKind(coreReview.EndDate, DateTimeKind.Utc),
                                         };
                    // A pending review is shown as a leaf, so it has no book TOC to expand.
                    if (coreReview.Status == BelbeDor.Enums.ReviewStatus.Pending)
                    {
                        dtoTocItem.IsLeaf = true;
                        dtoTocItem.ReviewStatus = Dto.ReviewStatus.Pending;
                    }
                    else
                    {
                        dtoTocItem.IsLeaf = false;
                        // The core status is cast by its numeric value, so the two ReviewStatus
                        // enums must keep matching values.
                        dtoTocItem.ReviewStatus = (Dto.ReviewStatus)coreReview.Status;
                    }
                    dtoTocItem.IconCls = "icon-book";



                    // Participants are loaded for each review, so the cost grows with the number
                    // of reviews.
                    var reviewParticipants = new ReviewParticipants(Library);
                    reviewParticipants.LoadForReview(coreReview.ReviewId);

                    var mandatoryRvwr = new List<Belbedor.API.Dto.BasicUser>();
                    var optionalRvwr = new List<Belbedor.API.Dto.BasicUser>();
                    var authEditor = new List<Belbedor.API.Dto.BasicUser>();

                    foreach (var reviewParticipant in reviewParticipants)
                    {
                        var basicUser = new Belbedor.API.Dto.BasicUser();
                        basicUser.Id = reviewParticipant.UserId;
                        basicUser.Name = reviewParticipant.Username;

                        // Participant types other than these three have no case and are left out
                        // of all three lists.
                        switch (reviewParticipant.ParticipantType)
                        {
                            case BelbeDor.Enums.ReviewParticipantType.MandatoryReviewer:
                                mandatoryRvwr.Add(basicUser);
                                break;
                            case BelbeDor.Enums.ReviewParticipantType.OptionalReviewer:
                                optionalRvwr.Add(basicUser);
                                break;
                            case BelbeDor.Enums.ReviewParticipantType.Editor:
                                authEditor.Add(basicUser);
                                break;
                        }

                    }
                    dtoTocItem.MandatoryReviewers = mandatoryRvwr;
                    dtoTocItem.OptionalReviewers = optionalRvwr;
                    dtoTocItem.AuthorizedEditors = authEditor;
                    
                    tocItemList.Add(dtoTocItem);
                }

                return tocItemList;
            }
            catch (Exception ex)
            {
                // Any failure while building the list is rethrown through WrapException, so
                // callers get the service's wrapped form instead of the raw exception.
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// ResolveBookToc: Gets review table of contents for a specific book
        /// </summary>
        /// <returns>List(ReviewTocItem)</returns>
        public List<Dto.ReviewTocItem> ResolveBookToc(int reviewId, int reviewStatus)
        {
            ValidateMethodCall(AccessType.Read);            
            var tocItemList = new List<Dto.ReviewTocItem>();
            // A zero reviewId or reviewStatus gives an empty list without touching the repository.
            if(reviewId ==0 || reviewStatus == 0)
            {
                return tocItemList;
            }
            var reviewTocItems = new BelbeDor.Reviewer.ReviewTocItems(Library);
            // Entries are converted one by one in the order the core returns them, so the DTO list
            // keeps the core TOC order.
            var reviewTocItemList = reviewTocItems.ResolveBookToc(reviewId);
            foreach (var reviewTocItem in reviewTocItemList)
            {
                var dtoTocItem = Belbedor.API.Factories.ReviewerCore.ResolveBookTocDto(reviewTocItem);
                
                tocItemList.Add(dtoTocItem);
            }

            return tocItemList;
            
        }

        #region Helper Methods

        /// <summary>
        /// Set the variable assignments for the associated review
        /// </summary>
        /// <param name="reviewId">reviewId</param>
        private void SetReviewVariableAssignments(int reviewId)
        {
            // Sets _currentReview as a side effect, replacing whichever review was loaded before.
            var reviewService = GetServiceInstance<Review>();
            _currentReview = reviewService.Get(reviewId);
            // A fresh collection on each call keeps one review's assignments from carrying over
            // into the next review's variant resolution.
            _variantAssignments = new BelbeDor.VariableAssignments(Library);

            if (_currentReview.Assignments.Count > 0)
            {
                foreach (var assignment in _currentReview.Assignments)
                {
                    // Assignments whose value is the literal "(none)" are skipped.
                    if (assignment.Value != "(none)")
                    {
                        var coreVa = new BelbeDor.VariableAssignment(Library);
                        coreVa.VariableID = assignment.VariableId;
                        coreVa.Value = assignment.Value;
                        // Only assignments whose core object reports IsVariant are kept, so other
                        // variables never affect book resolution.
                        if (coreVa.IsVariant)
                        {
                            _variantAssignments.Add(coreVa);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolve the book to its variant and take over the variant's title
        /// </summary>
        /// <param name="bookId">bookId</param>
        /// <param name="title">title</param>
        private void ResolveVariantBook(ref int bookId, ref string title)
        {
            // The original id is kept so the title is reloaded only when resolution chose a
            // different book; otherwise the review's BookName stays.
            int tmpBookId = bookId;
            bookId = GetResolvedObjectId(bookId);
            if (tmpBookId != bookId)
            {
                BelbeDor.Relation relation = Library.GetRelation(bookId, false);
                title = relation.Description;
            }
        }

        /// <summary>
        /// Set the objectId to the resolved object
        /// </summary>
        /// <param name="objectId">objectId</param>
        /// <returns>int : objectId</returns>
        private int GetResolvedObjectId(int objectId)
        {
            // Returns the input id unchanged when the library has no variants, or when no variant
            // assignments were collected for the current review.
            if (Library.HasVariants && _variantAssignments != null)
            {
                if (_variantAssignments.Count > 0)
                {
                    var resolveVariant = new VariantResolve(Library, _variantAssignments, true);
                    // The match type and match rules are only needed as ref arguments to
                    // GetVariantObjectID; their values are not used afterwards.
                    BelbeDor.VariantResolve.MatchType coreMatchType = new BelbeDor.VariantResolve.MatchType();
                    var matchRules = string.Empty;
                    objectId = resolveVariant.GetVariantObjectID(objectId, ref coreMatchType, ref matchRules);
                }
            }

            return objectId;
        }

        #endregion

        #region "Private Variables"

        /// <summary>
        /// Dictionary of TOC objects and child TOC objects
        /// </summary>
        Dictionary<int, Relations> _relatedTocObjects = new Dictionary<int, Relations>();

        /// <summary>
        /// Dictionary of resolved objects - Key: object id, Value: resolved object id
        /// </summary>
        Dictionary<int, int> _resolvedTocObjectIds = new Dictionary<int, int>();

        #endregion

    }
}
