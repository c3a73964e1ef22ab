/*
 * Tests the reviewer services on a SampleLibrary seeded by WithReview with book 81, which contains
 * topics 8 and 9, and review 80 on that book, with admin (user 3) as both mandatory reviewer and
 * editor. NewReview builds the data for a fresh review of the same book, with admin as its only
 * authorised editor. The tests cover licence and role checks when reviewers are added, creating,
 * updating and deleting a review, and reading the book's table of contents. They also cover adding
 * and rating suggestions, recording item status, completing and cancelling a review together with
 * the release-state changes that follow, and review options kept per user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belbedor.API;
using Belbedor.API.Dto;
using Belbedor.API.Dto.Reviewer;
using Belbedor.API.Exceptions;
using Belbedor.API.Services;
using Belbedor.Framework.TestHelpers;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using ReviewService = Belbedor.API.Services.Reviewer.Review;
using ReviewItemService = Belbedor.API.Services.Reviewer.ReviewItem;
using ReviewItemStatusService = Belbedor.API.Services.Reviewer.ReviewItemStatus;
using ReviewSuggestionService = Belbedor.API.Services.Reviewer.ReviewSuggestion;
using ReviewOptionsService = Belbedor.API.Services.Reviewer.ReviewOptions;
using ReviewTocService = Belbedor.API.Services.Reviewer.ReviewToc;

namespace Belbedor.Tests.Api
{
    [TestClass]
    public class ReviewTests
    {
        /// <summary>
        /// Review 80 of book 81 (topics 8 and 9), in progress, with the administrator as its
        /// mandatory reviewer and editor: review data as a library holds it.
        /// </summary>
        private static ApplicationContext WithReview(SampleLibrary library)
        {
            // The book row holds a Contents XML listing topics 8 and 9 and a Children list of the
            // same two ids.
            library.AddRow("Object", 81, "ObjectType", "BOOK", "ObjtGUID", "5f1d6a3c8e2b4d5f9a0b1c2d3e4f5a81", "Description", "Review guide", "FolderID", "2", "StateID", "4",
                "Contents", "<Contents><Node ObjectID=\"8\" /><Node ObjectID=\"9\" /></Contents>", "Children", "8,9");
            // State 5 is the review state, 6 the editorial state and 7 the next state; the tests
            // check that topics move through these ids. The row stores the status InProgress, with
            // a start date in the past and an end date far ahead.
            library.AddRow("Review", 80, "BookId", "81", "BookName", "Review guide", "ReviewStateId", "5", "ReviewStateText", "Review", "EditorialStateId", "6",
                "EditorialStateText", "Editorial", "NextStateId", "7", "NextStateText", "Released", "StartDate", "2026-01-01T00:00:00.0000000Z",
                "EndDate", "2099-01-01T00:00:00.0000000Z", "Status", "InProgress", "CreatedBy", "3", "MinMandatoryUsers", "1", "FinishOnMandatory", "True");
            // User 3 appears twice, once for each participant type, under rows 84 and 85.
            library.AddRow("ReviewParticipant", 84, "ReviewId", "80", "UserId", "3", "Username", "admin", "ParticipantType", "mandatory");
            library.AddRow("ReviewParticipant", 85, "ReviewId", "80", "UserId", "3", "Username", "admin", "ParticipantType", "editor");
            var context = library.LoggedIn();
            // Topics 8 and 9 are put into release state 5, the review's ReviewStateId, before any
            // test reads them; ResolveBookToc later reports topic 8 as ToBeReviewed.
            context.GetServiceInstance<ObjectCommon>().ChangeReleaseStateMultiple(new List<int> { 8, 9 }, 5);
            return context;
        }

        private static Belbedor.API.Dto.Reviewer.Review NewReview(params BasicUser[] mandatory)
        {
            // Defaults the review state to 4, which differs from the state 5 that review 80 uses.
            return NewReview(4, mandatory);
        }

        /// <summary>
        /// The start date is one day ahead and the end date ten days ahead, and a review built this
        /// way is later read back as Pending.
        /// </summary>
        private static Belbedor.API.Dto.Reviewer.Review NewReview(int reviewStateId, params BasicUser[] mandatory)
        {
            return new Belbedor.API.Dto.Reviewer.Review
            {
                BookId = 81, BookName = "Review guide", ReviewStateId = reviewStateId, EditorialStateId = 6, NextStateId = 7,
                StartDate = DateTime.UtcNow.AddDays(1), EndDate = DateTime.UtcNow.AddDays(10), MinMandatoryUsers = 1,
                Assignments = new List<BasicAssignment>(), MandatoryReviewers = mandatory.ToList(), OptionalReviewers = new List<BasicUser>(),
                AuthorizedEditors = new List<BasicUser> { new BasicUser { Id = 3, Name = "admin" } }
            };
        }

        [TestMethod]
        public void ReviewersNeedLicencesAndTheRightRole()
        {
            using (var library = new SampleLibrary())
            {
                library.AddAuthor();
                var reviews = WithReview(library).GetServiceInstance<ReviewService>();

                // After an author is added, admin as mandatory reviewer hits
                // LicensesExhaustedException, while user 50, anna, is refused for the role. That
                // exception lists rejected ids by participant type, here just 50 under mandatory.
                MsTestHelper.AssertExceptionThrown<LicensesExhaustedException>(() => reviews.Create(NewReview(new BasicUser { Id = 3, Name = "admin" })));
                var mismatch = MsTestHelper.AssertExceptionThrown<LicenseRoleMismatchException>(() => reviews.Create(NewReview(new BasicUser { Id = 50, Name = "anna" })));
                CollectionAssert.AreEqual(new[] { 50 }, mismatch.UserIdsByType[Belbedor.API.Dto.Reviewer.ReviewParticipantType.mandatory].ToList());
            }
        }

        [TestMethod]
        public void AReviewWithEditorsOnlyIsCreatedUpdatedAndDeleted()
        {
            using (var library = new SampleLibrary())
            {
                library.AddAuthor();
                var reviews = WithReview(library).GetServiceInstance<ReviewService>();

                // A new review using state 5, the state review 80 already uses, fails validation
                // with no field name attached; the default state 4 succeeds.
                Assert.IsNull(MsTestHelper.AssertExceptionThrown<ValidationException>(() => reviews.Create(NewReview(5))).FieldName);
                var created = reviews.Create(NewReview());
                Assert.AreEqual(Belbedor.API.Dto.Reviewer.ReviewStatus.Pending, reviews.Get(created.ReviewId).Status);
                var changed = reviews.Get(created.ReviewId);
                changed.MinMandatoryUsers = 0;
                // Update accepts Assignments set to null, and MinMandatoryUsers drops to 0.
                changed.Assignments = null;
                Assert.AreEqual(0, reviews.Update(changed).MinMandatoryUsers);
                // Adding anna keeps admin, so the editors returned are 3 and 50, compared in any
                // order.
                changed.AuthorizedEditors.Add(new BasicUser { Id = 50, Name = "anna" });
                CollectionAssert.AreEquivalent(new[] { 3, 50 }, reviews.Update(changed).AuthorizedEditors.Select(u => u.Id).ToList());
                // After Delete returns true, Get still returns a review, but its ReviewId is 0.
                Assert.IsTrue(reviews.Delete(created.ReviewId));
                Assert.AreEqual(0, reviews.Get(created.ReviewId).ReviewId);
            }
        }

        [TestMethod]
        public void AReviewShowsItsBookAndCollectsSuggestionsUntilComplete()
        {
            using (var library = new SampleLibrary())
            {
                var context = WithReview(library);
                var reviews = context.GetServiceInstance<ReviewService>();
                var toc = context.GetServiceInstance<ReviewTocService>();
                var items = context.GetServiceInstance<ReviewItemService>();
                var suggestions = context.GetServiceInstance<ReviewSuggestionService>();
                var statuses = context.GetServiceInstance<ReviewItemStatusService>();

                Assert.AreEqual(Belbedor.API.Dto.Reviewer.ReviewStatus.InProgress, reviews.Get(80).Status);
                // The top-level table of contents holds only book 81.
                Assert.AreEqual(81, toc.GetTopLevelToc().Single().Id);
                // Resolving review 80's book lists topics 8 and 9 in contents order.
                List<ReviewTocItem> topics = toc.ResolveBookToc(80, 1);
                CollectionAssert.AreEqual(new[] { 8, 9 }, topics.Select(t => t.Id).ToList());
                Assert.AreEqual(ReviewState.ToBeReviewed, topics[0].ObjectReviewState);

                // The item is fetched with the ModifiedId taken from the table of contents. It
                // gets a positive id, and its XHTML contains topic 8's text.
                Belbedor.API.Dto.Reviewer.ReviewItem item = items.Get(80, 8, topics[0].ModifiedId);
                Assert.IsTrue(item.ReviewItemId > 0);
                StringAssert.Contains(item.Xhtml, "Installing the product");
                // A comment on offsets 0 to 10 is created first. A second suggestion, an agree
                // whose StartDependency points to the comment, feeds AgreeCount, the agree count
                // and UserRatingExists below.
                var suggestion = suggestions.Create(new Belbedor.API.Dto.Reviewer.ReviewSuggestion { ReviewItemId = item.ReviewItemId, SuggestionType = ReviewSuggestionType.comment, SuggestionText = "Say which product", StartOffset = 0, EndOffset = 10 }).ReviewSuggestion;
                suggestions.Create(new Belbedor.API.Dto.Reviewer.ReviewSuggestion { ReviewItemId = item.ReviewItemId, SuggestionType = ReviewSuggestionType.agree, StartDependency = suggestion.ReviewSuggestionId });
                suggestion.Comment = "Name it";
                Assert.AreEqual("Name it", suggestions.Update(suggestion).Comment);
                Assert.AreEqual("admin", suggestions.Get(suggestion.ReviewSuggestionId).Username);
                Assert.AreEqual(1, suggestions.Get(suggestion.ReviewSuggestionId).AgreeCount);
                // Both suggestions belong to the same item, so the per-item list and the per-item
                // count are both 2.
                Assert.AreEqual(2, suggestions.GetByReviewItem(item.ReviewItemId).Count);
                Assert.AreEqual(2, suggestions.GetSuggestionCountForReviewItem(item.ReviewItemId));
                Assert.AreEqual(1, suggestions.GetSuggestionCount(item.ReviewItemId, ReviewSuggestionType.agree, suggestion.ReviewSuggestionId));
                Assert.IsTrue(suggestions.UserRatingExists(item.ReviewItemId, suggestion.ReviewSuggestionId));

                // A status row for user 3 on the item is created; Update then returns the new
                // LastViewed value.
                var status = statuses.Create(new Belbedor.API.Dto.Reviewer.ReviewItemStatus { ReviewItemId = item.ReviewItemId, UserId = 3, LastViewed = DateTime.UtcNow });
                Assert.AreEqual(item.ReviewItemId, statuses.Get(status.ReviewItemStatusId).ReviewItemId);
                status.LastViewed = new DateTime(2026, 2, 1, 0, 0, 0, DateTimeKind.Utc);
                Assert.AreEqual(status.LastViewed, statuses.Update(status).LastViewed);
                // Of the review's two topics, 8 now has suggestions and 9 has none, which gives 1
                // and 1.
                ReviewCancelItem forCancel = reviews.GetReviewForCancel(80);
                Assert.AreEqual(1, forCancel.ReviewTopicsWithSuggestions);
                Assert.AreEqual(1, forCancel.ReviewTopicsWithNoSuggestions);

                // Marking the item complete moves topic 8 to Editorial and its release state to 6,
                // the review's EditorialStateId.
                ReviewItemDetails details = statuses.MarkComplete(item);
                Assert.AreEqual(ReviewState.Editorial, details.ObjectReviewState);
                Assert.AreEqual(6, context.GetServiceInstance<ObjectCommon>().GetObjectBrief(8).ReleaseStateId);
                // Completing the review manually sets the status to CompletedManually and moves
                // topic 9, which was never marked, to state 6 as well.
                reviews.Complete(80);
                Assert.AreEqual(Belbedor.API.Dto.Reviewer.ReviewStatus.CompletedManually, reviews.Get(80).Status);
                Assert.AreEqual(6, context.GetServiceInstance<ObjectCommon>().GetObjectBrief(9).ReleaseStateId);
            }
        }

        [TestMethod]
        public void CancellingAReviewMovesItsTopicsOn()
        {
            using (var library = new SampleLibrary())
            {
                var context = WithReview(library);
                var reviews = context.GetServiceInstance<ReviewService>();
                // Entry [1] of the resolved table of contents is topic 9, the second topic, and
                // its ModifiedId selects the item.
                var item = context.GetServiceInstance<ReviewItemService>().Get(80, 9, context.GetServiceInstance<ReviewTocService>().ResolveBookToc(80, 1)[1].ModifiedId);

                // Topic 9 is moved to Editorial before cancelling, so the two topics are in
                // different states when Cancel runs.
                Assert.AreEqual(ReviewState.Editorial, context.GetServiceInstance<ReviewItemService>().MoveToEditorial(item).ObjectReviewState);
                // After the cancel, topic 8, still in the review state, ends in state 4, while
                // topic 9, already in Editorial, ends in state 7.
                reviews.Cancel(80, 4, 4, 7);

                Assert.AreEqual(Belbedor.API.Dto.Reviewer.ReviewStatus.Cancelled, reviews.Get(80).Status);
                Assert.AreEqual(4, context.GetServiceInstance<ObjectCommon>().GetObjectBrief(8).ReleaseStateId);
                Assert.AreEqual(7, context.GetServiceInstance<ObjectCommon>().GetObjectBrief(9).ReleaseStateId);
            }
        }

        [TestMethod]
        public void ReviewOptionsAreKeptPerUser()
        {
            using (var library = new SampleLibrary())
            {
                var options = library.LoggedIn().GetServiceInstance<ReviewOptionsService>();

                // Create sets the time zone and a TocWidth of 200. The Update then sets TocWidth
                // to 250 and adds InsertionColor and a picture, and TimeZone stays "UTC" although
                // the update leaves it unset.
                options.Create(new Belbedor.API.Dto.Reviewer.ReviewOptions { TimeZone = "UTC", Options = new Dictionary<ReviewOptionField, string> { { ReviewOptionField.TocWidth, "200" } } });
                options.Update(new Belbedor.API.Dto.Reviewer.ReviewOptions { Picture = new byte[] { 1, 2, 3 }, Options = new Dictionary<ReviewOptionField, string> { { ReviewOptionField.TocWidth, "250" }, { ReviewOptionField.InsertionColor, "green" } } });

                var mine = options.Get();
                Assert.AreEqual("UTC", mine.TimeZone);
                Assert.AreEqual("250", mine.Options[ReviewOptionField.TocWidth]);
                // GetUser(3) returns the same options as Get does for the logged-in admin.
                Assert.AreEqual("green", options.GetUser(3).Options[ReviewOptionField.InsertionColor]);
                // Options looked up by user and library alias carry the picture; an unknown alias
                // gives null.
                CollectionAssert.AreEqual(new byte[] { 1, 2, 3 }, options.GetLibraryOptionsFromAlias(3, SampleLibrary.Alias).Picture);
                Assert.IsNull(options.GetLibraryOptionsFromAlias(3, "Unknown"));
            }
        }
    }
}
