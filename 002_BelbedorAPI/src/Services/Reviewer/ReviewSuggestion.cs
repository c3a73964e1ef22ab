/*
 * Serves review suggestions from one service instance: each method first validates the call for
 * read or write access, then builds a core ReviewSuggestion on the current library and maps to and
 * from the DTO through ReviewerCore. Get and Update turn a failed Load into an
 * IdentifierException, while Create always writes a new record owned by the current user.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Belbedor.API.Exceptions;
using Belbedor.API.Factories;
using Belbedor.API.Server;

#endregion

namespace Belbedor.API.Services.Reviewer
{
    using Dto = Belbedor.API.Dto.Reviewer;

    /// <summary>
    ///   Methods for accessing the suggestions made on review items
    /// </summary>
    [APIService(Address = "ReviewSuggestion", Contract = typeof(IReviewSuggestion))]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ReviewSuggestion : ServiceBase, IReviewSuggestion
    {
        #region IReviewSuggestion Members

        /// <summary>
        ///   Gets a specific ReviewSuggestion object from the repository
        /// </summary>
        public Dto.ReviewSuggestion Get(int reviewSuggestionId)
        {
            // The access check runs before the library is touched, so a refused call does no work.
            ValidateMethodCall(AccessType.Read);
            var coreReviewSuggestion = new BelbeDor.Reviewer.ReviewSuggestion(this.Library);
            if (!coreReviewSuggestion.Load(reviewSuggestionId))
            {
                // A false Load means no record has this id.
                throw new IdentifierException(reviewSuggestionId);
            }
            return ReviewerCore.GetReviewSuggestionDto(coreReviewSuggestion);
        }

        /// <summary>
        ///   Creates a new ReviewSuggestion for the current user
        /// </summary>
        public Dto.ReviewSuggestionResponse Create(Dto.ReviewSuggestion reviewSuggestion)
        {
            ValidateMethodCall(AccessType.Write);
            var coreReviewSuggestion = new BelbeDor.Reviewer.ReviewSuggestion(this.Library);

            // The DTO's properties are copied first and the id and user are overwritten after, so
            // whatever id or user the client sent, the record gets id 0 and the current user;
            // copying last would let the DTO's values win.
            ReviewerCore.SetCoreReviewSuggestionProperties(coreReviewSuggestion, reviewSuggestion);
            coreReviewSuggestion.ReviewSuggestionId = 0;
            coreReviewSuggestion.UserId = this.Library.CurrentUser.UserID;

            coreReviewSuggestion.Commit();

            // Success is set true on every return, and the returned DTO is read back from the core
            // object after Commit.
            return new Dto.ReviewSuggestionResponse { Success = true, ReviewSuggestion = ReviewerCore.GetReviewSuggestionDto(coreReviewSuggestion) };
        }

        /// <summary>
        ///   Updates a ReviewSuggestion
        /// </summary>
        public Dto.ReviewSuggestion Update(Dto.ReviewSuggestion reviewSuggestion)
        {
            ValidateMethodCall(AccessType.Write);
            var coreReviewSuggestion = new BelbeDor.Reviewer.ReviewSuggestion(this.Library);
            // The record must already exist, and the DTO's properties are copied onto the loaded
            // record.
            if (!coreReviewSuggestion.Load(reviewSuggestion.ReviewSuggestionId))
            {
                throw new IdentifierException(reviewSuggestion.ReviewSuggestionId);
            }

            ReviewerCore.SetCoreReviewSuggestionProperties(coreReviewSuggestion, reviewSuggestion);

            coreReviewSuggestion.Commit();

            return ReviewerCore.GetReviewSuggestionDto(coreReviewSuggestion);
        }

        public List<Dto.ReviewSuggestion> GetByReviewItem(int reviewItemId)
        {
            ValidateMethodCall(AccessType.Read);
            var coreReviewSuggestion = new BelbeDor.Reviewer.ReviewSuggestion(this.Library);
            return coreReviewSuggestion.GetByReviewItem(reviewItemId).Select(ReviewerCore.GetReviewSuggestionDto).ToList();
        }

        public int GetSuggestionCount(int reviewItemId, Dto.ReviewSuggestionType suggestionType, int reviewSuggestionId)
        {
            ValidateMethodCall(AccessType.Read);
            var coreReviewSuggestion = new BelbeDor.Reviewer.ReviewSuggestion(this.Library);
            // The enum goes to the core as its int value, so the DTO and core numbering must
            // match.
            return coreReviewSuggestion.GetSuggestionCount(reviewItemId, (int)suggestionType, reviewSuggestionId);
        }

        public int GetSuggestionCountForReviewItem(int reviewItemId)
        {
            ValidateMethodCall(AccessType.Read);
            var coreReviewSuggestion = new BelbeDor.Reviewer.ReviewSuggestion(this.Library);
            return coreReviewSuggestion.GetSuggestionCountForReviewItem(reviewItemId);
        }

        public bool UserRatingExists(int reviewItemId, int reviewSuggestionId)
        {
            ValidateMethodCall(AccessType.Read);
            var coreReviewSuggestion = new BelbeDor.Reviewer.ReviewSuggestion(this.Library);
            // These read-only queries pass the ids straight to the core without loading a record
            // first.
            return coreReviewSuggestion.UserRatingExists(reviewItemId, reviewSuggestionId);
        }

        #endregion
    }
}
