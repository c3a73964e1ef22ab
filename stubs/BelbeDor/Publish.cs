// Stand-in for the closed core library (BelbeDor): publishing profiles and the publishing job
// queue. The publishing engine itself is not rebuilt: jobs are recorded with their state, and no
// documents are made.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace BelbeDor.Publish
{
    /// <summary>
    /// Output formats (the API's numbers) and the core's own preview formats.
    /// </summary>
    public enum PublishType
    {
        Word = 1,
        WinHelp = 2,
        HTML = 3,
        HTMLHelp = 5,
        XHTML = 6,
        JavaHelp = 7,
        OracleHelp = 8,
        PDF = 9,
        DITA = 10,
        XML = 11,
        Website = 12,
        Aspect = 13,
        FASTHTMLv2 = 20,
        FASTHTMLv2MOON = 21,
        Preview = 22
    }

    public enum Status
    {
        New = 0,
        InProgress = 1,
        Completed = 2,
        Cancelled = 3,
        Pending = 4
    }

    public enum Priority
    {
        High = 1,
        Medium = 2,
        Low = 3
    }

    public class PublishJob : StoredItem
    {
        internal const string JobTable = "PublishJob";

        internal PublishJob(Library library)
            : base(library)
        {
        }

        /// <summary>
        /// Queues a job for the book and profile.
        /// </summary>
        public PublishJob(Library library, ref int bookId, int profileId, ref PublishType publishType, ref string queueName, ref Priority priority, ref bool publishNow, int processPriority, Status status)
            : base(library)
        {
            var book = new Book(library, bookId);
            var profile = new PublishProfile(library, profileId);
            BookID = bookId;
            ProfileID = profileId;
            PublishFormat = publishType;
            QueueName = queueName;
            Priority = priority;
            Status = status;
            UserID = library.CurrentUser.UserID;
            SubmittedDate = DateTime.UtcNow;
            ComputerName = Environment.MachineName;
            BookDescription = book.Description;
            ProfileDescription = profile.Description;
            PublishingServerUrl = library.LibraryOptions.PublishingServerUrl;
            Path = library.LibraryOptions.PublishingServerPath;
            Message = string.Empty;
            SaveRow();
        }

        internal override string TableName { get { return JobTable; } }

        internal override int Id { get { return JobID; } set { JobID = value; } }

        public int JobID { get; set; }
        public int BookID { get; set; }
        public int UserID { get; set; }
        public int ProfileID { get; set; }
        public PublishType PublishFormat { get; set; }
        public DateTime SubmittedDate { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string ComputerName { get; set; }
        public string Path { get; set; }
        public string Message { get; set; }
        public string ProfileDescription { get; set; }
        public string BookDescription { get; set; }
        public string PublishingServerUrl { get; set; }
        public string QueueName { get; set; }
        public Priority Priority { get; set; }
        public Status Status { get; set; }

        public void Commit()
        {
            if (Status == Status.Cancelled && EndDate == DateTime.MinValue)
            {
                EndDate = DateTime.UtcNow;
            }
            SaveRow();
        }
    }

    public class PublishJobs : IEnumerable<PublishJob>
    {
        private readonly Library _library;
        private List<PublishJob> _jobs = new List<PublishJob>();

        public PublishJobs(Library library)
        {
            _library = library;
        }

        public int Count { get { return _jobs.Count; } }

        public PublishJob this[int index] { get { return _jobs[index]; } }

        public void LoadByJobID(int jobId)
        {
            _jobs = StoredItem.LoadAll(_library, () => new PublishJob(_library), r => r.Id == jobId);
        }

        /// <summary>
        /// The jobs submitted between the dates: with a status unless it is -1, of a user unless
        /// "0", of a book unless 0 or less, on a queue unless it is empty.
        /// </summary>
        public void LoadBySubmittedDate(Status status, DateTime fromDate, DateTime toDate, string userId, int bookId, string queueName)
        {
            _jobs = StoredItem.LoadAll(_library, () => new PublishJob(_library))
                .Where(j => j.SubmittedDate >= fromDate && j.SubmittedDate <= toDate
                    && ((int)status == -1 || j.Status == status)
                    && (userId == "0" || j.UserID.ToString(CultureInfo.InvariantCulture) == userId)
                    && (bookId <= 0 || j.BookID == bookId)
                    && (string.IsNullOrEmpty(queueName) || j.QueueName == queueName))
                .OrderBy(j => j.SubmittedDate).ToList();
        }

        public static PublishJob GetPublishJob(Library library, int jobId)
        {
            var jobs = new PublishJobs(library);
            jobs.LoadByJobID(jobId);
            return jobs.Count == 0 ? null : jobs[0];
        }

        public IEnumerator<PublishJob> GetEnumerator()
        {
            return _jobs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class PublishProfiles : IEnumerable<PublishProfile>
    {
        private readonly Library _library;
        private List<PublishProfile> _profiles = new List<PublishProfile>();

        public PublishProfiles(Library library)
        {
            _library = library;
        }

        /// <summary>
        /// The profiles for any of the books: those naming one of them, and those naming none.
        /// </summary>
        public void LoadPublishingProfilesForBooks(ref Relations books)
        {
            var bookIds = books.Select(b => b.ObjectID).ToList();
            _profiles = _library.Store.Rows(BaseObject.ObjectTable).Where(r => r["ObjectType"] == "PUBLISHPROFILE")
                .Select(r => new PublishProfile(_library, r.Id))
                .Where(p => p.BookIds == null || p.BookIds.Count == 0 || p.BookIds.Any(bookIds.Contains)).ToList();
        }

        public IEnumerator<PublishProfile> GetEnumerator()
        {
            return _profiles.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class PublishHTML
    {
        /// <summary>
        /// The CSS rule of a style: a class named after the style, with its font settings. Empty
        /// for a style left out of HTML.
        /// </summary>
        public static string CSSPublish(Style style, int indent, PublishType publishType)
        {
            if (style.IncludeInHTML == 0)
            {
                return string.Empty;
            }
            var css = new StringBuilder();
            string selector = (style.StyleType == StyleTypes.Paragraph ? "p." : "span.") + new string((style.Description ?? string.Empty).Where(char.IsLetterOrDigit).ToArray());
            css.Append(new string(' ', indent)).Append(selector).Append(" {");
            if (!string.IsNullOrEmpty(style.FontName))
            {
                css.AppendFormat(" font-family: \"{0}\";", style.FontName);
            }
            if (style.FontSize > 0)
            {
                css.AppendFormat(CultureInfo.InvariantCulture, " font-size: {0}pt;", style.FontSize);
            }
            if (style.Bold)
            {
                css.Append(" font-weight: bold;");
            }
            if (style.Italic)
            {
                css.Append(" font-style: italic;");
            }
            css.Append(" }");
            return css.ToString();
        }
    }
}
