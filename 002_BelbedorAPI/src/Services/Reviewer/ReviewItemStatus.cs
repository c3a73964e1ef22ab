/*
 * Reads, creates and updates per-user status records for review items, and records a reviewer
 * finishing a review item. Each operation checks the caller's access before it builds a core
 * ReviewItemStatus bound to this.Library. Writes go through the ReviewerCore factory, are
 * committed, and the same core object is turned back into a DTO. MarkComplete also works through
 * the Review and ReviewItem services. It finds the matching review item, stores a completion
 * record for the current user, and may move the object into the review's editorial state once
 * enough mandatory reviewers have finished.
 */
#region Using Directives

using System;
using System.ServiceModel;
using Belbedor.API.Factories;
using Belbedor.API.Server;
using Belbedor.API.Services.Reviewer;

using BelbeDor;

#endregion
namespace Belbedor.API.Services.Reviewer
{
    using Dto = Belbedor.API.Dto.Reviewer;

    /// <summary>
    /// Methods for accessing Reviewer ReviewItemStatus data
    /// </summary>
    [APIService(Address = "ReviewItemStatus", Contract = typeof(IReviewItemStatus))]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ReviewItemStatus : ServiceBase, IReviewItemStatus
    {
        #region IReviewItemStatus Members

        /// <summary>
        ///   Gets a specific ReviewItemStatus object from the repository
        /// </summary>
        /// <returns> Returns the object </returns>
        public Dto.ReviewItemStatus Get(int ReviewItemStatusId)
        {
            // The read check runs before the core object is built, so a caller without access
            // fails before any repository lookup.
            ValidateMethodCall(AccessType.Read);
            var coreReviewItemStatus = new BelbeDor.Reviewer.ReviewItemStatus(this.Library, ReviewItemStatusId);
            return ReviewerCore.GetReviewItemStatusDto(coreReviewItemStatus);
        }


        /// <summary>
        ///   Creates a new ReviewItemStatus
        /// </summary>
        /// <param name="ReviewItemStatus"> The object to create </param>
        /// <returns> Returns the created object </returns>
        public Dto.ReviewItemStatus Create(Dto.ReviewItemStatus ReviewItemStatus)
        {
            ValidateMethodCall(AccessType.Write);
            // Built without an id, so Commit creates a new record rather than changing an existing
            // one.
            var coreReviewItemStatus = new BelbeDor.Reviewer.ReviewItemStatus(this.Library);

            ReviewerCore.SetCoreReviewItemStatusProperties(coreReviewItemStatus, ReviewItemStatus);

            // The DTO is built only after Commit, so the returned object reflects the stored
            // record.
            coreReviewItemStatus.Commit();

            return ReviewerCore.GetReviewItemStatusDto(coreReviewItemStatus);
        }


        /// <summary>
        ///   Updates a ReviewItemStatus
        /// </summary>
        /// <param name="ReviewItemStatus"> The object to update </param>
        /// <returns> Returns the updated object </returns>
        public Dto.ReviewItemStatus Update(Dto.ReviewItemStatus ReviewItemStatus)
        {
            ValidateMethodCall(AccessType.Write);
            // Loads the existing record by the id carried in the DTO, and then every property is
            // overwritten from that DTO.
            var coreReviewItemStatus = new BelbeDor.Reviewer.ReviewItemStatus(this.Library, ReviewItemStatus.ReviewItemStatusId);

            ReviewerCore.SetCoreReviewItemStatusProperties(coreReviewItemStatus, ReviewItemStatus);

            coreReviewItemStatus.Commit();

            return ReviewerCore.GetReviewItemStatusDto(coreReviewItemStatus);
        }

        /// <summary>
        ///   Marks a review item as complete for the current user
        /// </summary>
        /// <param name="reviewItem"> The review item to mark complete </param>
        /// <returns> Returns the review item details, or null if the review item was not found </returns>
        public Dto.ReviewItemDetails MarkComplete(Dto.ReviewItem reviewItem)
        {
            ValidateMethodCall(AccessType.Write);

            
            var reviewService = GetServiceInstance<Review>();
            var reviewItemService = GetServiceInstance<ReviewItem>();
            // The default outcome is ReviewedByUser; later steps raise it to Editorial only when
            // the object is in, or is moved to, the editorial state.
            var reviewItemDetails = new Dto.ReviewItemDetails {ReviewId = reviewItem.ReviewId, ObjectId = reviewItem.ObjectId, ObjectReviewState = Dto.ReviewState.ReviewedByUser};
            var review = reviewService.Get(reviewItem.ReviewId);

            bool objectInEditorialState = false;
            var coreReviewItem = new BelbeDor.Reviewer.ReviewItem(this.Library);
            // First looks for an exact match on review, object and modified version; zero means no
            // review item has that exact version.
            var reviewItemId = coreReviewItem.GetReviewItemId(reviewItem.ReviewId,
                                                         reviewItem.ObjectId, reviewItem.ObjectModifiedId);

            if (reviewItemId == 0)
            {
                // objectInEditorialState can become true only here, when the exact match failed.
                objectInEditorialState = reviewItemService.ObjectInEditorialState(reviewItem.ObjectId, review.EditorialStateId);

                if (objectInEditorialState)
                {
                    // An object already in the review's editorial state may have a newer modified
                    // id, so the lookup retries on review and object alone.
                    reviewItemId = coreReviewItem.GetReviewItemIdPartialMatch(reviewItem.ReviewId, reviewItem.ObjectId);
                }

                // Returns null when the object is not in the editorial state, or when it is but
                // even the partial match finds nothing; no status record is written in either
                // case.
                if (!objectInEditorialState || reviewItemId == 0)
                {
                    return null;
                }
            }

            // Each call writes a new status record for the current user, with CompleteDate and
            // LastViewed both set to the same UTC moment.
            var coreReviewItemStatus = new BelbeDor.Reviewer.ReviewItemStatus(this.Library);
            coreReviewItemStatus.ReviewItemId = reviewItemId;
            coreReviewItemStatus.CompleteDate = DateTime.UtcNow;
            coreReviewItemStatus.LastViewed = DateTime.UtcNow;
            coreReviewItemStatus.UserId = this.Library.CurrentUser.UserID;
            coreReviewItemStatus.Commit();
            // An object reached only through the partial match is already editorial, so no
            // completion count is made.
            if (objectInEditorialState)
            {
                reviewItemDetails.ObjectReviewState = Dto.ReviewState.Editorial;
            }
            else
            {
                var numMandatoryComplete = coreReviewItemStatus.GetReviewItemCompleteCount(reviewItemId, reviewItem.ReviewId);
                var numMandatoryUsers = review.MandatoryReviewers.Count;
                // The object moves on when every mandatory reviewer has completed, or when
                // FinishOnMandatory is set and the completion count reaches MinMandatoryUsers.
                // With 3 mandatory reviewers, a minimum of 2 and FinishOnMandatory true, the
                // second completion moves it; with FinishOnMandatory false it takes all 3.
                if (numMandatoryComplete == numMandatoryUsers || 
                    (numMandatoryComplete >= review.MinMandatoryUsers && review.FinishOnMandatory) )
                {
                    reviewItemService.MoveObjectToEditorialState(reviewItem.ObjectId, reviewItem.ObjectModifiedId, review.EditorialStateId);
                    reviewItemDetails.ObjectReviewState = Dto.ReviewState.Editorial;
                }
            }

            // Title, release state and modified id come from the object's relation read after any
            // move, so they reflect the editorial transition.
            var coreRelation = this.Library.GetRelation(reviewItem.ObjectId, false);
            reviewItemDetails.ReleaseStateId = coreRelation.StateID;
            reviewItemDetails.Title = coreRelation.Description;
            reviewItemDetails.ModifiedId = coreRelation.ModifiedID;
            return reviewItemDetails;
        }

        #endregion
    }
}
