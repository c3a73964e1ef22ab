/*
 * Serves review items, which are stored snapshots of a topic's XHTML for a given review, object
 * and modified id. Get looks for an item matching the requested version and decides whether
 * suggestions are editable, read-only or hidden. This depends on whether that version is still
 * current and on the topic's review or editorial state. When no item exists, Get builds one from
 * the topic's current XHTML, and commits it only if the version is current and the topic is in the
 * review or editorial state. MoveToEditorial checks the caller's editorial rights, finds the item
 * id, moves matching items to the editorial state and reports the object's current state. These
 * methods do not wrap errors through WrapException.
 */
using Belbedor.API.Dto.Reviewer;
using Belbedor.API.Exceptions;
using Belbedor.API.Factories;

using Belbedor.API.Server;
using System;
using System.Linq;
using System.ServiceModel;

namespace Belbedor.API.Services.Reviewer
{
    using Belbedor.API.Dto.Reviewer;
    using Belbedor.API.Exceptions;
    using Belbedor.API.Factories;

    using Belbedor.API.Server;
    using System;
    using System.Linq;
    using System.ServiceModel;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    [APIService(Address = "ReviewItem", Contract = typeof(IReviewItem))]
    public class ReviewItem : ServiceBase, IReviewItem
    {

        public Dto.Reviewer.ReviewItem Get(int reviewId, int objtId, int modifiedId)
        {
            ValidateMethodCall(AccessType.Write);

            BelbeDor.Reviewer.Review review = new BelbeDor.Reviewer.Review(Library, reviewId);
            // A ReviewId of 0 after loading means the review does not exist.
            if (review.ReviewId == 0)
            {
                throw new IdentifierException(reviewId);
            }

            BelbeDor.Topic objt;
            // Any failure while loading the topic, whatever its cause, is reported as an unknown
            // topic id.
            try
            {
                objt = new BelbeDor.Topic(Library, objtId);
            }
            catch
            {
                throw new IdentifierException(objtId);
            }

            Dto.Reviewer.SuggestionDisplayType suggestiontype = SuggestionDisplayType.editableSuggestions;
            BelbeDor.Reviewer.ReviewItem reviewItem = new BelbeDor.Reviewer.ReviewItem(Library);
            // The lookup fills reviewItem in place. The same instance is reused by the later
            // lookups and by the branches that create a new item.
            if (reviewItem.GetByUniqueConstraint(reviewId, objtId, modifiedId))
            {
                // The item is editable only if the requested version is still the topic's current
                // one and the topic sits in the review's state. If a stored version 5 is requested
                // while the topic is now at 7 and has 2 suggestions, the result is read-only.
                if ((modifiedId == objt.ModifiedID) && (objt.StateID == review.ReviewStateId))
                {
                    suggestiontype = SuggestionDisplayType.editableSuggestions;
                }
                else
                {
                    ReviewSuggestion serviceReviewSuggestion = GetServiceInstance<ReviewSuggestion>();
                    int suggestionCount = serviceReviewSuggestion.GetSuggestionCountForReviewItem(reviewItem.ReviewItemId);
                    if (suggestionCount > 0)
                        suggestiontype = SuggestionDisplayType.readOnlySuggestions;
                    else
                        suggestiontype = SuggestionDisplayType.noSuggestions;

                }
                return ReviewerCore.GetReviewItemDto(reviewItem, suggestiontype);
            }
            else
            {
                BelbeDor.ReleaseState releaseState = new BelbeDor.ReleaseState(Library);
                releaseState.Load(objt.StateID);
                // If no item exists for the requested version and the topic is editorial, the item
                // for the topic's current version is returned as editable, if there is one.
                if (releaseState.Type == BelbeDor.ReleaseState.StateType.RS_EDITORIAL)
                {
                    if (reviewItem.GetByUniqueConstraint(reviewId, objtId, objt.ModifiedID))
                    {
                        return ReviewerCore.GetReviewItemDto(reviewItem, Dto.Reviewer.SuggestionDisplayType.editableSuggestions);
                    }
                }
            }

            Topic serviceTopic = GetServiceInstance<Topic>();
            string xhtml = serviceTopic.GetTopicXhtml(objt.ObjectID);
            // A new item is saved only when the requested version is current and the topic is in
            // the review or editorial state.
            if (modifiedId == objt.ModifiedID)
            {
                if (objt.StateID == review.ReviewStateId || objt.StateID == review.EditorialStateId)
                {
                    reviewItem.ReviewId = reviewId;
                    reviewItem.ObjectId = objt.ObjectID;
                    reviewItem.ObjectModifiedId = objt.ModifiedID;
                    reviewItem.Xhtml = xhtml;
                    reviewItem.Commit();

                    return ReviewerCore.GetReviewItemDto(reviewItem, Dto.Reviewer.SuggestionDisplayType.editableSuggestions);
                }
            }
            // Otherwise the item is filled but not committed, using the topic's current modified
            // id and XHTML even when an older version was requested, and it is returned without
            // suggestions.
            reviewItem.ReviewId = reviewId;
            reviewItem.ObjectId = objt.ObjectID;
            reviewItem.ObjectModifiedId = objt.ModifiedID;
            reviewItem.Xhtml = xhtml;
            return ReviewerCore.GetReviewItemDto(reviewItem,Dto.Reviewer.SuggestionDisplayType.noSuggestions);
        }

        public Dto.Reviewer.ReviewItemDetails MoveToEditorial(Dto.Reviewer.ReviewItem reviewItem)
        {
            ValidateMethodCall(AccessType.Write);

            Dto.Reviewer.ReviewItemDetails reviewItemDetails = new ReviewItemDetails();
            reviewItemDetails.ReviewId = reviewItem.ReviewId;
            reviewItemDetails.ObjectId = reviewItem.ObjectId;
            reviewItemDetails.ObjectReviewState = Dto.Reviewer.ReviewState.ToBeReviewed;

            BelbeDor.Reviewer.ReviewParticipants participant = new BelbeDor.Reviewer.ReviewParticipants(Library);
            bool hasEditorialPermissions = participant.UserHasEditorialPermissions(reviewItem.ReviewId);
            // A caller without editorial rights gets null instead of an exception, so callers must
            // check for null.
            if (!hasEditorialPermissions)
            {
                return null;
            }

            int itemId = reviewItem.ReviewItemId;
            // An id of 0 triggers a lookup by review, object and modified id, which may still
            // return 0.
            if (itemId == 0)
            {
                // See if we can find this review item by unique constraint.
                // The trouble is that we don't know which modified id to provide.
                BelbeDor.Reviewer.ReviewItem reviewItemBO = new BelbeDor.Reviewer.ReviewItem(Library);
                itemId = reviewItemBO.GetReviewItemId(reviewItem.ReviewId, reviewItem.ObjectId, reviewItem.ObjectModifiedId);
            }

            BelbeDor.Reviewer.Review review = new BelbeDor.Reviewer.Review(Library, reviewItem.ReviewId);
            // With no matching item nothing is moved. The object is reported as editorial only if
            // it is already in that state, and otherwise the method returns null.
            if (itemId == 0)
            {
                if (ObjectInEditorialState(reviewItem.ObjectId, review.EditorialStateId))
                {
                    reviewItemDetails.ObjectReviewState = Dto.Reviewer.ReviewState.Editorial;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // Items are loaded by object and modified id alone, with no review id passed. The
                // result is marked Editorial without reading back the state.
                MoveObjectToEditorialState(
                    reviewItem.ObjectId, 
                    reviewItem.ObjectModifiedId, 
                    review.EditorialStateId);

                reviewItemDetails.ObjectReviewState = Dto.Reviewer.ReviewState.Editorial;
            }
            // Title, state and modified id come from the object's current relation, read after any
            // move.
            BelbeDor.Relation relation = this.Library.GetRelation(reviewItem.ObjectId, false);
            reviewItemDetails.ReleaseStateId = relation.StateID;
            reviewItemDetails.Title = relation.Description;
            reviewItemDetails.ModifiedId = relation.ModifiedID;
            return reviewItemDetails;
        }

        public void MoveObjectToEditorialState(int objectId, int modifiedId, int editorialStateId)
        {
            ValidateMethodCall(AccessType.Write);

            BelbeDor.Reviewer.ReviewItems reviewItems = new BelbeDor.Reviewer.ReviewItems(Library);
            reviewItems.LoadByObjectAndModified(objectId, modifiedId);
            // Every loaded item is moved to the given state. An empty result does nothing.
            foreach (BelbeDor.Reviewer.ReviewItem item in reviewItems)
            {
                item.MoveToEditorial(editorialStateId);
            }
        }

        public bool ObjectInEditorialState(int objectId, int editorialStateId)
        {
            ValidateMethodCall(AccessType.Read);

            BelbeDor.Relation relation = this.Library.GetRelation(objectId, false);
            // Only an exact match with the given state id counts as editorial.
            if (relation.StateID == editorialStateId)
            {
                return true;
            }
            return false;
        }

    }
}
