/*
 * Maps review data between the core reviewer model and the API DTOs in both directions. Set
 * methods copy DTO fields onto a core object the caller already created. Get methods build a new
 * DTO from a core object, turn null collections into empty lists and mark dates as UTC. The
 * table-of-contents mapping recurses through child items, so one call converts a whole tree. All
 * members are static and keep no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelbeDor.Enums;
using BelbeDor.Reviewer;
using Belbedor.API.Exceptions;
using Belbedor.Framework.Util;

namespace Belbedor.API.Factories
{
    internal class ReviewerCore
    {
        /// <summary>
        /// Copies the editable review fields from the DTO onto the existing core review; Status and
        /// the participant lists are not copied here.
        /// </summary>
        public static void SetCoreReviewProperties(Review reviewCore, Dto.Reviewer.Review reviewDto, bool isCreate)
        {
            reviewCore.ReviewId = reviewDto.ReviewId;
            reviewCore.BookId = reviewDto.BookId;
            reviewCore.BookName = reviewDto.BookName;
            reviewCore.ReviewStateId = reviewDto.ReviewStateId;
            reviewCore.ReviewStateText = reviewDto.ReviewStateText;
            reviewCore.EditorialStateId = reviewDto.EditorialStateId;
            reviewCore.EditorialStateText = reviewDto.EditorialStateText;
            reviewCore.NextStateId = reviewDto.NextStateId;
            reviewCore.NextStateText = reviewDto.NextStateText;
            reviewCore.StartDate = reviewDto.StartDate;
            reviewCore.EndDate = reviewDto.EndDate;
            reviewCore.ReminderPeriodHours = reviewDto.ReminderPeriodHours;
            reviewCore.MinMandatoryUsers = reviewDto.MinMandatoryUsers;
            reviewCore.FinishOnMandatory = reviewDto.FinishOnMandatory;
        }

        /// <summary>
        /// Builds the review DTO from the core review plus assignment and participant collections
        /// that the caller loads separately; each null collection becomes an empty list instead of
        /// null.
        /// </summary>
        public static Dto.Reviewer.Review GetReviewDto(Review reviewCore, ReviewAssignments assignments,
            ReviewParticipants mandatoryParticipants, ReviewParticipants optionalParticipants,
            ReviewParticipants editors)
        {
            // Status is cast by numeric value, so the core and DTO status enums must keep matching
            // numbers. DateTime.SpecifyKind marks the stored times as UTC without shifting them:
            // 10:00 with an unspecified kind stays 10:00, now flagged as UTC.
            return new Dto.Reviewer.Review
            {
                ReviewId = reviewCore.ReviewId,
                BookId = reviewCore.BookId,
                BookName = reviewCore.BookName,
                Status = (Dto.Reviewer.ReviewStatus)reviewCore.Status,
                Assignments = GetReviewAssignments(assignments),
                ReviewStateId = reviewCore.ReviewStateId,
                ReviewStateText = reviewCore.ReviewStateText,
                EditorialStateId = reviewCore.EditorialStateId,
                EditorialStateText = reviewCore.EditorialStateText,
                NextStateId = reviewCore.NextStateId,
                NextStateText = reviewCore.NextStateText,
                StartDate = DateTime.SpecifyKind(reviewCore.StartDate, DateTimeKind.Utc),
                EndDate = DateTime.SpecifyKind(reviewCore.EndDate, DateTimeKind.Utc),
                ReminderPeriodHours = reviewCore.ReminderPeriodHours,
                FinishOnMandatory = reviewCore.FinishOnMandatory,
                MandatoryReviewers = GetParticipants(mandatoryParticipants),
                MinMandatoryUsers = reviewCore.MinMandatoryUsers,
                OptionalReviewers = GetParticipants(optionalParticipants),
                AuthorizedEditors = GetParticipants(editors)
            };
        }

        /// <summary>
        /// Combines the review's state fields with topic counts that the caller has already worked
        /// out; nothing is counted here.
        /// </summary>
        public static Dto.Reviewer.ReviewCancelItem GetReviewForCancelDto(Review reviewCore, int noSuggestionCount, int suggestionCount, int editorialCount)
        {
            return new Dto.Reviewer.ReviewCancelItem
            {
                ReviewId = reviewCore.ReviewId,
                ReviewStateId = reviewCore.ReviewStateId,
                ReviewStateText = reviewCore.ReviewStateText,
                EditorialStateId = reviewCore.EditorialStateId,
                EditorialStateText = reviewCore.EditorialStateText,
                ReviewTopicsWithNoSuggestions = noSuggestionCount,
                ReviewTopicsWithSuggestions = suggestionCount,
                EditorialTopics = editorialCount
            };
        }

        /// <summary>
        /// Maps each assignment to a BasicAssignment holding its variable id and value, in
        /// enumeration order; a null collection yields an empty list.
        /// </summary>
        private static IList<Dto.BasicAssignment> GetReviewAssignments(ReviewAssignments assignments)
        {
            var result = new List<Dto.BasicAssignment>();

            if (assignments == null)
            {
                return result;
            }

            try
            {
                foreach (var assignment in assignments)
                {
                    var dto = new Dto.BasicAssignment();

                    dto.VariableId = assignment.VariableId;
                    dto.Value = assignment.VariableValue;
                    result.Add(dto);
                }    
            }
            catch (Exception ex)
            {
                // A failure while enumerating is rethrown as a new Exception that carries only the
                // caught exception's message, without its type or an inner exception.
                throw new Exception(ex.Message);
            }
            
            return result;
        }

        /// <summary>
        /// Maps each participant's user id and username to a BasicUser in enumeration order; null
        /// yields an empty list.
        /// </summary>
        private static IList<Dto.BasicUser> GetParticipants(ReviewParticipants participants)
        {
            var results = new List<Dto.BasicUser>();

            if (participants == null)
            {
                return results;
            }

            try
            {
                foreach (var participant in participants)
                {
                    var participantDto = new Dto.BasicUser();

                    participantDto.Id = participant.UserId;
                    participantDto.Name = participant.Username;
                    results.Add(participantDto);
                }    
            }
            catch (Exception ex)
            {
                // Rethrown the same way as in GetReviewAssignments.
                throw new Exception(ex.Message);
            }
            
            return results;
        }

        /// <summary>
        /// Fills a core assignment for the given review id from the DTO's variable id and value.
        /// </summary>
        public static void SetCoreReviewAssignment(BelbeDor.Library library, ReviewAssignment reviewAssignment, int reviewId, Dto.BasicAssignment assignment)
        {
            reviewAssignment.ReviewId = reviewId;
            reviewAssignment.VariableId = assignment.VariableId;
            reviewAssignment.VariableValue = assignment.Value;
        }

        /// <summary>
        /// Fills a core participant from separate arguments, so the caller decides which
        /// participant type each user gets.
        /// </summary>
        public static void SetCoreReviewParticipant(ReviewParticipant reviewParticipant, int reviewId, int userId, string username, ReviewParticipantType participantType)
        {
            reviewParticipant.ReviewId = reviewId;
            reviewParticipant.UserId = userId;
            reviewParticipant.Username = username;
            reviewParticipant.ParticipantType = participantType;
        }

        /// <summary>
        /// Copies the item's ids and XHTML onto the core item; Title is mapped only in the
        /// core-to-DTO direction.
        /// </summary>
        public static void SetCoreReviewItemProperties(ReviewItem reviewItemCore, Dto.Reviewer.ReviewItem reviewItemDto)
        {
            reviewItemCore.ReviewItemId = reviewItemDto.ReviewItemId;
            reviewItemCore.ReviewId = reviewItemDto.ReviewId;
            reviewItemCore.ObjectId = reviewItemDto.ObjectId;
            reviewItemCore.ObjectModifiedId = reviewItemDto.ObjectModifiedId;
            reviewItemCore.Xhtml = reviewItemDto.Xhtml;
        }

        /// <summary>
        /// DisplayType is not stored on the core item, so the caller supplies it for the DTO.
        /// </summary>
        public static Dto.Reviewer.ReviewItem GetReviewItemDto(ReviewItem reviewItemCore, Dto.Reviewer.SuggestionDisplayType displayType)
        {
            return new Dto.Reviewer.ReviewItem
            {
                ReviewItemId = reviewItemCore.ReviewItemId,
                ReviewId = reviewItemCore.ReviewId,
                ObjectId = reviewItemCore.ObjectId,
                ObjectModifiedId = reviewItemCore.ObjectModifiedId,
                Xhtml = reviewItemCore.Xhtml,
                Title = reviewItemCore.Title,
                DisplayType = displayType
            };
        }

        /// <summary>
        /// The DTO's CompletedDate maps to the core's CompleteDate.
        /// </summary>
        public static void SetCoreReviewItemStatusProperties(ReviewItemStatus reviewItemStatusCore, Dto.Reviewer.ReviewItemStatus reviewItemStatusDto)
        {
            reviewItemStatusCore.ReviewItemStatusId = reviewItemStatusDto.ReviewItemStatusId;
            reviewItemStatusCore.ReviewItemId = reviewItemStatusDto.ReviewItemId;
            reviewItemStatusCore.CompleteDate = reviewItemStatusDto.CompletedDate;
            reviewItemStatusCore.LastViewed = reviewItemStatusDto.LastViewed;
            reviewItemStatusCore.UserId = reviewItemStatusDto.UserId;
        }

        /// <summary>
        /// Both dates are marked as UTC without conversion, as in GetReviewDto.
        /// </summary>
        public static Dto.Reviewer.ReviewItemStatus GetReviewItemStatusDto(ReviewItemStatus reviewItemStatusCore)
        {
            return new Dto.Reviewer.ReviewItemStatus
            {
                ReviewItemStatusId = reviewItemStatusCore.ReviewItemStatusId,
                ReviewItemId = reviewItemStatusCore.ReviewItemId,
                CompletedDate = DateTime.SpecifyKind(reviewItemStatusCore.CompleteDate, DateTimeKind.Utc),
                LastViewed = DateTime.SpecifyKind(reviewItemStatusCore.LastViewed, DateTimeKind.Utc),
                UserId = reviewItemStatusCore.UserId
            };
        }

        /// <summary>
        /// Suggestion type and editorial status are stored on the core object as ints, so their
        /// numbers must match the DTO enums. Username, SuggestionDate and the rating counts are
        /// copied only into the DTO, never back.
        /// </summary>
        public static void SetCoreReviewSuggestionProperties(ReviewSuggestion reviewSuggestionCore, Dto.Reviewer.ReviewSuggestion reviewSuggestionDto)
        {
            reviewSuggestionCore.ReviewSuggestionId = reviewSuggestionDto.ReviewSuggestionId;
            reviewSuggestionCore.ReviewItemId = reviewSuggestionDto.ReviewItemId;
            reviewSuggestionCore.UserId = reviewSuggestionDto.UserId;
            reviewSuggestionCore.SuggestionType = (int) reviewSuggestionDto.SuggestionType;
            reviewSuggestionCore.SuggestionText = reviewSuggestionDto.SuggestionText;
            reviewSuggestionCore.Comment = reviewSuggestionDto.Comment;
            reviewSuggestionCore.StartOffset = reviewSuggestionDto.StartOffset;
            reviewSuggestionCore.EndOffset = reviewSuggestionDto.EndOffset;
            reviewSuggestionCore.StartDependency = reviewSuggestionDto.StartDependency;
            reviewSuggestionCore.EndDependency = reviewSuggestionDto.EndDependency;
            reviewSuggestionCore.EditorialStatus = (int) reviewSuggestionDto.EditorialStatus;
            reviewSuggestionCore.SyncroClock = reviewSuggestionDto.SyncroClock;
            reviewSuggestionCore.SelectedText = reviewSuggestionDto.SelectedText;
        }

        /// <summary>
        /// Casts the stored ints back to DTO enums; in C# an int with no matching member still
        /// casts without error. Only SuggestionDate is marked as UTC.
        /// </summary>
        public static Dto.Reviewer.ReviewSuggestion GetReviewSuggestionDto(ReviewSuggestion reviewSuggestionCore)
        {
            return new Dto.Reviewer.ReviewSuggestion
            {
                ReviewSuggestionId = reviewSuggestionCore.ReviewSuggestionId,
                ReviewItemId = reviewSuggestionCore.ReviewItemId,
                UserId = reviewSuggestionCore.UserId,
                Username = reviewSuggestionCore.Username,
                SuggestionType = (Dto.Reviewer.ReviewSuggestionType) reviewSuggestionCore.SuggestionType,
                SuggestionText = reviewSuggestionCore.SuggestionText,
                SuggestionDate = DateTime.SpecifyKind(reviewSuggestionCore.SuggestionDate, DateTimeKind.Utc),
                Comment = reviewSuggestionCore.Comment,
                StartOffset = reviewSuggestionCore.StartOffset,
                EndOffset = reviewSuggestionCore.EndOffset,
                StartDependency = reviewSuggestionCore.StartDependency,
                EndDependency = reviewSuggestionCore.EndDependency,
                EditorialStatus = (Dto.Reviewer.ReviewEditorialStatus) reviewSuggestionCore.EditorialStatus,
                SyncroClock = reviewSuggestionCore.SyncroClock,
                AgreeCount = reviewSuggestionCore.AgreeCount,
                DisagreeCount = reviewSuggestionCore.DisagreeCount,
                UserHasRated = reviewSuggestionCore.UserHasRated,
                SelectedText = reviewSuggestionCore.SelectedText
            };
        }

        /// <summary>
        /// Converts one table-of-contents node and, through GetChildItems, all of its descendants.
        /// Review state and status are cast by number, and start and end dates are copied as they
        /// are.
        /// </summary>
        public static Dto.Reviewer.ReviewTocItem ResolveBookTocDto(BelbeDor.Reviewer.ReviewTocItem coreReviewTocItem)
        {
            return new Dto.Reviewer.ReviewTocItem
            {
                AuthorizedEditors = GetBasicUsers(coreReviewTocItem.AuthorizedEditors),
                Children = GetChildItems(coreReviewTocItem.Children),
                CreatedBy = coreReviewTocItem.CreatedBy,
                EndDate = coreReviewTocItem.EndDate,
                EntryType = coreReviewTocItem.EntryType,
                IconCls = coreReviewTocItem.IconCls,
                Id = coreReviewTocItem.Id,
                IsLeaf = coreReviewTocItem.IsLeaf,
                MandatoryReviewers = GetBasicUsers(coreReviewTocItem.MandatoryReviewers),
                ModifiedId = coreReviewTocItem.ModifiedId,
                ObjectReviewState = (Dto.Reviewer.ReviewState) coreReviewTocItem.ObjectReviewState,
                OptionalReviewers = GetBasicUsers(coreReviewTocItem.OptionalReviewers),
                ReleaseStateId = coreReviewTocItem.ReleaseStateId,
                ReviewId = coreReviewTocItem.ReviewId,
                ReviewStateName = coreReviewTocItem.ReviewStateName,
                ReviewStatus = (Dto.Reviewer.ReviewStatus) coreReviewTocItem.ReviewStatus,
                StartDate = coreReviewTocItem.StartDate,
                Title = coreReviewTocItem.Title
            };
        }

        /// <summary>
        /// Calls ResolveBookTocDto for each child, so recursion stops at nodes whose Children is
        /// null or empty; null yields an empty list.
        /// </summary>
        private static List<Dto.Reviewer.ReviewTocItem> GetChildItems(IEnumerable<BelbeDor.Reviewer.ReviewTocItem> children)
        {
            var result = new List<Dto.Reviewer.ReviewTocItem>();
            if (children == null)
            {
                return result;
            }
            result.AddRange(children.Select((child) => ResolveBookTocDto(child)));
            return result;
        }

        /// <summary>
        /// Same mapping as GetParticipants, but it reads Id and Name from core BasicUser items.
        /// </summary>
        private static IList<Dto.BasicUser> GetBasicUsers(List<BelbeDor.Reviewer.BasicUser> users)
        {
            var results = new List<Dto.BasicUser>();

            if(users == null)
            {
                return results;
            }

            try
            {
                foreach (var participant in users)
                {
                    var participantDto = new Dto.BasicUser();

                    participantDto.Id = participant.Id;
                    participantDto.Name = participant.Name;
                    results.Add(participantDto);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return results;
        }
    }
}
