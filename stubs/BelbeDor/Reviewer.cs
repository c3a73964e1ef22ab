// Stand-in for the closed core library (BelbeDor): reviews of books, their participants, items,
// item status, suggestions and table of contents, and reviewer licences. No licence server
// answers here: there are no reviewer licences, so any reviewer who needs one is refused.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelbeDor.Enums;
using BelbeDor.Security;

namespace BelbeDor.Security
{
    /// <summary>
    /// The account to run licence calls as. Nothing here impersonates: it only carries the names.
    /// </summary>
    public class ImpersonateUser
    {
        public ImpersonateUser(string domainName, string userName, string password)
        {
            DomainName = domainName;
            UserName = userName;
        }

        public string DomainName { get; private set; }
        public string UserName { get; private set; }
    }
}

namespace BelbeDor.Reviewer
{
    public enum ReleaseStateFilter
    {
        All = 0,
        Released = 1
    }

    public enum ReviewerReviewTocStatus
    {
        Book = 1,
        Topic = 2
    }

    /// <summary>
    /// The licence server's stand-in: it always refuses and holds nothing.
    /// </summary>
    public class ReviewerLicensing
    {
        private readonly Library _library;

        public ReviewerLicensing(Library library)
        {
            _library = library;
        }

        public ReviewerLicensing(Library library, ImpersonateUser user)
            : this(library)
        {
        }

        /// <summary>
        /// No licences are held here.
        /// </summary>
        public int GetTotalReviewerLicenses()
        {
            return 0;
        }

        public List<UserAccount> GetReviewLicenseHolders()
        {
            return new List<UserAccount>();
        }

        /// <summary>
        /// The users, of those given, who lack the role.
        /// </summary>
        public List<UserAccount> CheckRoles(List<int> userIds, SecurityRoleFlag role)
        {
            var lacking = new List<UserAccount>();
            foreach (int userId in userIds)
            {
                var user = new UserAccount(_library);
                user.Load(userId);
                Func<UserAccount, GlobalConstants.InheritBoolean> flag;
                switch (role)
                {
                    case SecurityRoleFlag.Supervisor: flag = a => a.Supervisor; break;
                    case SecurityRoleFlag.Author: flag = a => a.Author; break;
                    case SecurityRoleFlag.Localizer: flag = a => a.Localizer; break;
                    default: flag = a => a.Reviewer; break;
                }
                if (user.UserID == 0 || !user.HasRole(flag))
                {
                    lacking.Add(user.UserID == 0 ? new UserAccount(_library) { UserID = userId } : user);
                }
            }
            return lacking;
        }

        /// <summary>
        /// Takes a licence for each user: none is free, so only an empty list passes.
        /// </summary>
        public bool IncrementLicenses(List<int> userIds)
        {
            return userIds.Count == 0;
        }

        /// <summary>
        /// No licence is ever taken, so there is none to give back.
        /// </summary>
        public void DecrementLicenses(List<int> userIds, int reviewId)
        {
        }
    }

    public class Review : StoredItem
    {
        internal const string ReviewTable = "Review";

        public Review(Library library)
            : base(library)
        {
        }

        /// <summary>
        /// Loads the review; an unknown id leaves ReviewId 0.
        /// </summary>
        public Review(Library library, int reviewId)
            : base(library)
        {
            if (!LoadRow(reviewId))
            {
                ReviewId = 0;
            }
        }

        internal override string TableName { get { return ReviewTable; } }

        internal override int Id { get { return ReviewId; } set { ReviewId = value; } }

        public int ReviewId { get; set; }
        public int BookId { get; set; }
        public string BookName { get; set; }
        public int ReviewStateId { get; set; }
        public string ReviewStateText { get; set; }
        public int EditorialStateId { get; set; }
        public string EditorialStateText { get; set; }
        public int NextStateId { get; set; }
        public string NextStateText { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public double ReminderPeriodHours { get; set; }
        public int MinMandatoryUsers { get; set; }
        public bool FinishOnMandatory { get; set; }
        public ReviewStatus Status { get; set; }
        public int CreatedBy { get; set; }

        internal bool IsActive
        {
            get { return Status == ReviewStatus.Pending || Status == ReviewStatus.InProgress; }
        }

        public void Commit()
        {
            if (ReviewId == 0)
            {
                CreatedBy = Library.CurrentUser.UserID;
            }
            SaveRow();
        }

        public void Delete()
        {
            DeleteRow();
        }

        /// <summary>
        /// Starts a pending review whose start date has come.
        /// </summary>
        public void CheckInProgress()
        {
            if (Status == ReviewStatus.Pending && StartDate <= DateTime.UtcNow)
            {
                Status = ReviewStatus.InProgress;
                SaveRow();
            }
        }

        public void CancelReview()
        {
            Status = ReviewStatus.Cancelled;
            SaveRow();
        }

        public void ManuallyCompleteReview()
        {
            Status = ReviewStatus.CompletedManually;
            SaveRow();
        }

        /// <summary>
        /// No licence is ever taken, so there is none to give back.
        /// </summary>
        public void RemoveLicenses()
        {
        }

        /// <summary>
        /// Whether another active review has the book, review state and assignments.
        /// </summary>
        public bool ReviewExists(int bookId, int reviewStateId, Dictionary<int, string> variableAssignments)
        {
            foreach (Review other in LoadAll(Library, () => new Review(Library), r => r.Id != ReviewId && r.Get<int>("BookId") == bookId && r.Get<int>("ReviewStateId") == reviewStateId))
            {
                if (!other.IsActive)
                {
                    continue;
                }
                var assignments = new ReviewAssignments(Library);
                assignments.LoadForReview(other.ReviewId);
                var existing = assignments.ToDictionary(a => a.VariableId, a => a.VariableValue);
                if (existing.Count == variableAssignments.Count && existing.All(a => variableAssignments.ContainsKey(a.Key) && variableAssignments[a.Key] == a.Value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The objects of the review's items that have suggestions.
        /// </summary>
        public List<int> GetReviewTopicsWithSuggestions()
        {
            var items = LoadAll(Library, () => new ReviewItem(Library), r => r.Get<int>("ReviewId") == ReviewId);
            var suggestions = Store.Rows(ReviewSuggestion.SuggestionTable).Select(r => r.Get<int>("ReviewItemId")).ToList();
            return items.Where(i => suggestions.Contains(i.ReviewItemId)).Select(i => i.ObjectId).Distinct().ToList();
        }
    }

    /// <summary>
    /// The reviews of the library; with includeFinished also cancelled and completed ones.
    /// </summary>
    public class Reviews : IEnumerable<Review>
    {
        private readonly Library _library;
        private List<Review> _reviews = new List<Review>();

        public Reviews(Library library)
        {
            _library = library;
        }

        public void Load(bool includeFinished)
        {
            _reviews = StoredItem.LoadAll(_library, () => new Review(_library)).Where(r => includeFinished || r.IsActive).ToList();
        }

        public IEnumerator<Review> GetEnumerator()
        {
            return _reviews.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ReviewAssignment : StoredItem
    {
        internal const string AssignmentTable = "ReviewAssignment";

        public ReviewAssignment(Library library)
            : base(library)
        {
        }

        internal override string TableName { get { return AssignmentTable; } }

        internal override int Id { get; set; }

        public int ReviewId { get; set; }
        public int VariableId { get; set; }
        public string VariableValue { get; set; }

        public void Commit()
        {
            SaveRow();
        }

        public void DeleteAssignmentsFromReview(int reviewId)
        {
            foreach (Row row in Store.Rows(AssignmentTable).Where(r => r.Get<int>("ReviewId") == reviewId))
            {
                Store.Delete(AssignmentTable, row.Id);
            }
        }
    }

    public class ReviewAssignments : List<ReviewAssignment>
    {
        private readonly Library _library;

        public ReviewAssignments(Library library)
        {
            _library = library;
        }

        public void LoadForReview(int reviewId)
        {
            Clear();
            AddRange(StoredItem.LoadAll(_library, () => new ReviewAssignment(_library), r => r.Get<int>("ReviewId") == reviewId));
        }
    }

    public class ReviewParticipant : StoredItem
    {
        internal const string ParticipantTable = "ReviewParticipant";

        public ReviewParticipant(Library library)
            : base(library)
        {
        }

        internal override string TableName { get { return ParticipantTable; } }

        internal override int Id { get; set; }

        public int ReviewId { get; set; }
        public int UserId { get; set; }
        public string Username { get; set; }
        public ReviewParticipantType ParticipantType { get; set; }

        public void Commit()
        {
            SaveRow();
        }

        public void Remove()
        {
            DeleteRow();
        }

        public void DeleteParticipantsFromReview(int reviewId)
        {
            foreach (Row row in Store.Rows(ParticipantTable).Where(r => r.Get<int>("ReviewId") == reviewId))
            {
                Store.Delete(ParticipantTable, row.Id);
            }
        }
    }

    public class ReviewParticipants : List<ReviewParticipant>
    {
        private readonly Library _library;

        public ReviewParticipants(Library library)
        {
            _library = library;
        }

        public void Load()
        {
            Clear();
            AddRange(StoredItem.LoadAll(_library, () => new ReviewParticipant(_library)));
        }

        public void LoadForReview(int reviewId)
        {
            Clear();
            AddRange(StoredItem.LoadAll(_library, () => new ReviewParticipant(_library), r => r.Get<int>("ReviewId") == reviewId));
        }

        /// <summary>
        /// For each participant of those loaded, the active reviews they take part in.
        /// </summary>
        public Dictionary<int, List<int>> ActiveReviewsByUserId()
        {
            var active = new Dictionary<int, List<int>>();
            foreach (ReviewParticipant participant in this)
            {
                if (new Review(_library, participant.ReviewId).IsActive)
                {
                    List<int> reviews;
                    if (!active.TryGetValue(participant.UserId, out reviews))
                    {
                        reviews = new List<int>();
                        active[participant.UserId] = reviews;
                    }
                    if (!reviews.Contains(participant.ReviewId))
                    {
                        reviews.Add(participant.ReviewId);
                    }
                }
            }
            return active;
        }

        /// <summary>
        /// Whether the current user is an editor of the review.
        /// </summary>
        public bool UserHasEditorialPermissions(int reviewId)
        {
            return StoredItem.LoadAll(_library, () => new ReviewParticipant(_library), r => r.Get<int>("ReviewId") == reviewId)
                .Any(p => p.UserId == _library.CurrentUser.UserID && p.ParticipantType == ReviewParticipantType.editor);
        }
    }

    public class ReviewItem : StoredItem
    {
        internal const string ItemTable = "ReviewItem";

        public ReviewItem(Library library)
            : base(library)
        {
        }

        internal override string TableName { get { return ItemTable; } }

        internal override int Id { get { return ReviewItemId; } set { ReviewItemId = value; } }

        public int ReviewItemId { get; set; }
        public int ReviewId { get; set; }
        public int ObjectId { get; set; }
        public int ObjectModifiedId { get; set; }
        public string Xhtml { get; set; }

        public string Title
        {
            get
            {
                Relation relation = Library.FindRelation(ObjectId);
                return relation == null ? string.Empty : relation.Description;
            }
        }

        public void Commit()
        {
            SaveRow();
        }

        /// <summary>
        /// Loads the item of the review for that version of the object; false when there is none.
        /// </summary>
        public bool GetByUniqueConstraint(int reviewId, int objectId, int modifiedId)
        {
            int id = GetReviewItemId(reviewId, objectId, modifiedId);
            return id != 0 && LoadRow(id);
        }

        public int GetReviewItemId(int reviewId, int objectId, int modifiedId)
        {
            Row row = Store.Rows(ItemTable).FirstOrDefault(r => r.Get<int>("ReviewId") == reviewId && r.Get<int>("ObjectId") == objectId && r.Get<int>("ObjectModifiedId") == modifiedId);
            return row == null ? 0 : row.Id;
        }

        /// <summary>
        /// The newest item of the review for the object, whatever its version; 0 when none.
        /// </summary>
        public int GetReviewItemIdPartialMatch(int reviewId, int objectId)
        {
            Row row = Store.Rows(ItemTable).Where(r => r.Get<int>("ReviewId") == reviewId && r.Get<int>("ObjectId") == objectId).LastOrDefault();
            return row == null ? 0 : row.Id;
        }

        /// <summary>
        /// Moves the item's object to the editorial release state.
        /// </summary>
        public void MoveToEditorial(int editorialStateId)
        {
            var baseObject = new BaseObject(Library, ObjectId) { StateID = editorialStateId };
            baseObject.Commit();
        }
    }

    public class ReviewItems : List<ReviewItem>
    {
        private readonly Library _library;

        public ReviewItems(Library library)
        {
            _library = library;
        }

        public void LoadByObjectAndModified(int objectId, int modifiedId)
        {
            Clear();
            AddRange(StoredItem.LoadAll(_library, () => new ReviewItem(_library), r => r.Get<int>("ObjectId") == objectId && r.Get<int>("ObjectModifiedId") == modifiedId));
        }
    }

    public class ReviewItemStatus : StoredItem
    {
        internal const string StatusTable = "ReviewItemStatus";

        public ReviewItemStatus(Library library)
            : base(library)
        {
        }

        public ReviewItemStatus(Library library, int reviewItemStatusId)
            : base(library)
        {
            if (!LoadRow(reviewItemStatusId))
            {
                ReviewItemStatusId = 0;
            }
        }

        internal override string TableName { get { return StatusTable; } }

        internal override int Id { get { return ReviewItemStatusId; } set { ReviewItemStatusId = value; } }

        public int ReviewItemStatusId { get; set; }
        public int ReviewItemId { get; set; }
        public int UserId { get; set; }
        public DateTime CompleteDate { get; set; }
        public DateTime LastViewed { get; set; }

        public void Commit()
        {
            SaveRow();
        }

        /// <summary>
        /// How many of the review's mandatory reviewers have completed the item.
        /// </summary>
        public int GetReviewItemCompleteCount(int reviewItemId, int reviewId)
        {
            var mandatory = StoredItem.LoadAll(Library, () => new ReviewParticipant(Library), r => r.Get<int>("ReviewId") == reviewId)
                .Where(p => p.ParticipantType == ReviewParticipantType.mandatory).Select(p => p.UserId).ToList();
            return LoadAll(Library, () => new ReviewItemStatus(Library), r => r.Get<int>("ReviewItemId") == reviewItemId)
                .Where(s => s.CompleteDate > DateTime.MinValue && mandatory.Contains(s.UserId)).Select(s => s.UserId).Distinct().Count();
        }
    }

    /// <summary>
    /// A suggestion on a review item. SuggestionType (the API's numbers): insert 1, delete 2,
    /// comment 3, replace 4, reply 5, agree 6, disagree 7, accept 8, reject 9; a reply, agree or
    /// disagree names the suggestion it answers in StartDependency. EditorialStatus: notEdited 0,
    /// accepted 1, rejected 2.
    /// </summary>
    public class ReviewSuggestion : StoredItem
    {
        internal const string SuggestionTable = "ReviewSuggestion";
        private const int Agree = 6;
        private const int Disagree = 7;

        public ReviewSuggestion(Library library)
            : base(library)
        {
        }

        internal override string TableName { get { return SuggestionTable; } }

        internal override int Id { get { return ReviewSuggestionId; } set { ReviewSuggestionId = value; } }

        public int ReviewSuggestionId { get; set; }
        public int ReviewItemId { get; set; }
        public int UserId { get; set; }
        public int SuggestionType { get; set; }
        public string SuggestionText { get; set; }
        public string Comment { get; set; }
        public string SelectedText { get; set; }
        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
        public int StartDependency { get; set; }
        public int EndDependency { get; set; }
        public int EditorialStatus { get; set; }
        public int SyncroClock { get; set; }
        public DateTime SuggestionDate { get; set; }
        public string Username { get; set; }

        public int AgreeCount { get { return Ratings(Agree).Count(); } }

        public int DisagreeCount { get { return Ratings(Disagree).Count(); } }

        /// <summary>
        /// Whether the current user has agreed or disagreed with the suggestion.
        /// </summary>
        public bool UserHasRated
        {
            get { return Ratings(Agree).Concat(Ratings(Disagree)).Any(r => r.Get<int>("UserId") == Library.CurrentUser.UserID); }
        }

        private IEnumerable<Row> Ratings(int type)
        {
            return Store.Rows(SuggestionTable).Where(r => r.Get<int>("SuggestionType") == type && r.Get<int>("StartDependency") == ReviewSuggestionId && ReviewSuggestionId != 0);
        }

        /// <summary>
        /// Loads the suggestion; false when there is none with that id.
        /// </summary>
        public bool Load(int reviewSuggestionId)
        {
            return LoadRow(reviewSuggestionId);
        }

        /// <summary>
        /// Saves the suggestion; a new one is dated now and named after its user.
        /// </summary>
        public void Commit()
        {
            if (ReviewSuggestionId == 0 || Store.Get(SuggestionTable, ReviewSuggestionId) == null)
            {
                ReviewSuggestionId = 0;
                SuggestionDate = DateTime.UtcNow;
            }
            var user = new UserAccount(Library);
            user.Load(UserId);
            Username = user.Name;
            SaveRow();
        }

        public List<ReviewSuggestion> GetByReviewItem(int reviewItemId)
        {
            return LoadAll(Library, () => new ReviewSuggestion(Library), r => r.Get<int>("ReviewItemId") == reviewItemId);
        }

        /// <summary>
        /// How many suggestions of the type the item has that answer the suggestion (any, with 0).
        /// </summary>
        public int GetSuggestionCount(int reviewItemId, int suggestionType, int reviewSuggestionId)
        {
            return GetByReviewItem(reviewItemId).Count(s => s.SuggestionType == suggestionType && (reviewSuggestionId == 0 || s.StartDependency == reviewSuggestionId));
        }

        public int GetSuggestionCountForReviewItem(int reviewItemId)
        {
            return GetByReviewItem(reviewItemId).Count;
        }

        public bool UserRatingExists(int reviewItemId, int reviewSuggestionId)
        {
            return GetByReviewItem(reviewItemId).Any(s => (s.SuggestionType == Agree || s.SuggestionType == Disagree)
                && s.StartDependency == reviewSuggestionId && s.UserId == Library.CurrentUser.UserID);
        }

        public int GetSuggestionCountForReview(int reviewId)
        {
            var items = Store.Rows(ReviewItem.ItemTable).Where(r => r.Get<int>("ReviewId") == reviewId).Select(r => r.Id).ToList();
            return Store.Rows(SuggestionTable).Count(r => items.Contains(r.Get<int>("ReviewItemId")));
        }
    }

    public class BasicUser
    {
        public int Id { get; internal set; }
        public string Name { get; internal set; }
    }

    /// <summary>
    /// ObjectReviewState (the API's numbers): Unavailable 0, ToBeReviewed 1, ReviewedByUser 2,
    /// Editorial 4; ReviewStatus as the review's.
    /// </summary>
    public class ReviewTocItem
    {
        public int Id { get; internal set; }
        public int ReviewId { get; internal set; }
        public int CreatedBy { get; internal set; }
        public int EntryType { get; internal set; }
        public int ModifiedId { get; internal set; }
        public int ReleaseStateId { get; internal set; }
        public string Title { get; internal set; }
        public string IconCls { get; internal set; }
        public string ReviewStateName { get; internal set; }
        public bool IsLeaf { get; internal set; }
        public DateTime StartDate { get; internal set; }
        public DateTime EndDate { get; internal set; }
        public int ObjectReviewState { get; internal set; }
        public int ReviewStatus { get; internal set; }
        public IEnumerable<ReviewTocItem> Children { get; internal set; }
        public List<BasicUser> AuthorizedEditors { get; internal set; }
        public List<BasicUser> MandatoryReviewers { get; internal set; }
        public List<BasicUser> OptionalReviewers { get; internal set; }
    }

    public class ReviewTocItems
    {
        private readonly Library _library;

        public ReviewTocItems(Library library)
        {
            _library = library;
        }

        /// <summary>
        /// The contents of the review's book as a tree, each object with its current version and
        /// release state.
        /// </summary>
        public IEnumerable<ReviewTocItem> ResolveBookToc(int reviewId)
        {
            var review = new Review(_library, reviewId);
            if (review.ReviewId == 0)
            {
                return new List<ReviewTocItem>();
            }
            var participants = new ReviewParticipants(_library);
            participants.LoadForReview(reviewId);
            Func<ReviewParticipantType, List<BasicUser>> users = type => participants.Where(p => p.ParticipantType == type).Select(p => new BasicUser { Id = p.UserId, Name = p.Username }).ToList();
            var book = new Book(_library, review.BookId);
            return Items(book.ContentsNodes, review, users, new HashSet<int>());
        }

        private List<ReviewTocItem> Items(TreeNodes nodes, Review review, Func<ReviewParticipantType, List<BasicUser>> users, HashSet<int> completed)
        {
            var items = new List<ReviewTocItem>();
            foreach (TreeNode node in nodes)
            {
                Relation relation = _library.FindRelation(node.ObjectID);
                if (relation == null)
                {
                    continue;
                }
                var state = new ReleaseState(_library);
                state.Load(relation.StateID);
                var item = new ReviewTocItem
                {
                    Id = relation.ObjectID,
                    ReviewId = review.ReviewId,
                    CreatedBy = review.CreatedBy,
                    EntryType = relation.ObjectType == "BOOK" ? (int)ReviewerReviewTocStatus.Book : (int)ReviewerReviewTocStatus.Topic,
                    ModifiedId = relation.ModifiedID,
                    ReleaseStateId = relation.StateID,
                    Title = relation.Description,
                    IconCls = relation.ObjectType == "BOOK" ? "icon-book" : "icon-topic",
                    ReviewStateName = state.State,
                    StartDate = review.StartDate,
                    EndDate = review.EndDate,
                    ObjectReviewState = relation.StateID == review.EditorialStateId ? 4 : relation.StateID == review.ReviewStateId ? (Reviewed(review, relation) ? 2 : 1) : 0,
                    ReviewStatus = (int)review.Status,
                    AuthorizedEditors = users(ReviewParticipantType.editor),
                    MandatoryReviewers = users(ReviewParticipantType.mandatory),
                    OptionalReviewers = users(ReviewParticipantType.optional)
                };
                List<ReviewTocItem> children = Items(node.ChildNodes, review, users, completed);
                item.Children = children.Count == 0 ? null : children;
                item.IsLeaf = children.Count == 0;
                items.Add(item);
            }
            return items;
        }

        private bool Reviewed(Review review, Relation relation)
        {
            int itemId = new ReviewItem(_library).GetReviewItemId(review.ReviewId, relation.ObjectID, relation.ModifiedID);
            return itemId != 0 && _library.Store.Rows(ReviewItemStatus.StatusTable)
                .Any(r => r.Get<int>("ReviewItemId") == itemId && r.Get<int>("UserId") == _library.CurrentUser.UserID && r.Get<DateTime>("CompleteDate") > DateTime.MinValue);
        }
    }
}
