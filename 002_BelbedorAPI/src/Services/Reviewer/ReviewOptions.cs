/*
 * Service that reads and writes a reviewer's profile and display options. Reads combine fields of
 * the user's account with per-user web options for the reviewer application, and DISPLAY_OPTIONS
 * translates their stored string names to and from ReviewOptionField values. Update changes
 * account fields first, then commits only options that are new and non-empty or whose value
 * differs from the stored one. GetLibraryOptionsFromAlias opens a separate library, found by
 * alias, only to read a user's picture, and closes it afterwards. Public methods call
 * ValidateMethodCall first, which requires a logged-in user and, for Write, refuses read-only
 * mode.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Linq;
using BelbeDor;
using Belbedor.API.Configuration;
using Belbedor.API.Exceptions;
using Belbedor.API.Server;

namespace Belbedor.API.Services.Reviewer
{
    using UserAccount = BelbeDor.UserAccount;
    using Data = BelbeDor.Data;

    /// <summary>
    /// A single instance serves all calls, so per-call data lives in locals, and the library comes
    /// from Authentication on each access.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    [APIService(Address = "ReviewOptions", Contract = typeof(IReviewOptions))]
    public class ReviewOptions : ServiceBase, IReviewOptions
    {
        /// <summary>
        /// Maps each option field to the name it is stored under; the values are distinct, so a
        /// stored name maps back to at most one field.
        /// </summary>
        readonly Dictionary<Dto.Reviewer.ReviewOptionField, string> DISPLAY_OPTIONS = new Dictionary<Dto.Reviewer.ReviewOptionField, string>() 
        {
            { Dto.Reviewer.ReviewOptionField.InsertionClass, "INSERTION_CLASS" },
            { Dto.Reviewer.ReviewOptionField.InsertionColor, "INSERTION_COLOR" },
            { Dto.Reviewer.ReviewOptionField.DeletionClass, "DELETION_CLASS" },
            { Dto.Reviewer.ReviewOptionField.DeletionColor, "DELETION_COLOR" },
            { Dto.Reviewer.ReviewOptionField.CommentClass, "COMMENT_CLASS" },
            { Dto.Reviewer.ReviewOptionField.CommentColor, "COMMENT_COLOR" },
            { Dto.Reviewer.ReviewOptionField.TocWidth, "TOC_WIDTH" },
            { Dto.Reviewer.ReviewOptionField.DiscussionPanePosition, "DISCUSSION_PANE_POSITION" },
            { Dto.Reviewer.ReviewOptionField.DiscussionPaneDimension, "DISCUSSION_PANE_DIMENSION" },
            { Dto.Reviewer.ReviewOptionField.ObjectSelectorPanelSettings, "OBJECT_SELECTOR_PANEL_SETTINGS" },
            { Dto.Reviewer.ReviewOptionField.ReviewSummaryCharts, "REVIEW_SUMMARY_CHARTS" }
        };
        
        public Dto.Reviewer.ReviewOptions Get()
        {
            ValidateMethodCall(AccessType.Read);
            return Get(Library.CurrentUser.UserID);
        }

        public Dto.Reviewer.ReviewOptions GetUser(int userId)
        {
            ValidateMethodCall(AccessType.Read);
            return Get(userId);
        }

        /// <summary>
        /// Shared by Get and GetUser after their access check; only options for the webReviewer
        /// application are read.
        /// </summary>
        private Dto.Reviewer.ReviewOptions Get(int userId)
        {
            WebUserOptions reviewOptions = new WebUserOptions(Library);
            reviewOptions.LoadByUserIdAndApplication(userId, BelbeDor.Enums.WebApplication.webReviewer);

            UserAccount userAccount = new UserAccount(Library);
            userAccount.Load(userId);

            Dto.Reviewer.ReviewOptions retVal = new Dto.Reviewer.ReviewOptions()
            {
                Email = userAccount.Email,
                TimeZone = userAccount.TimeZone,
                Picture = userAccount.Picture,
                DisplayName = userAccount.Name,
                Options = new Dictionary<Dto.Reviewer.ReviewOptionField, string>()
            };

            foreach (WebUserOption reviewOption in reviewOptions)
            {
                // A stored name missing from DISPLAY_OPTIONS yields default(ReviewOptionField)
                // from SingleOrDefault.
                Dto.Reviewer.ReviewOptionField reviewOptionField = DISPLAY_OPTIONS.Where(option => option.Value == reviewOption.OptionName).Select(option => option.Key).SingleOrDefault();
                if (reviewOptionField != Dto.Reviewer.ReviewOptionField.None)
                {
                    // Add throws if two stored options carry the same name, since both map to one
                    // key.
                    retVal.Options.Add(reviewOptionField, reviewOption.OptionValue);
                }
            }
            return retVal;
        }

        public Dto.Reviewer.ReviewOptions GetLibraryOptionsFromAlias(int userId, string libraryAlias)
        {
            ValidateMethodCall(AccessType.Read);

            BelbeDor.Library new_library = new BelbeDor.Library();
            LibraryConfigurationList configurations = Authentication.LibrariesConfiguration;
            // An unknown alias returns null instead of throwing.
            if(!configurations.Contains(libraryAlias))
                return null;
            LibraryConfigurationBase configuration = configurations[libraryAlias];
            // SQL Server configurations copy their server, database and login settings; Jet
            // configurations need only a file path.
            if (configuration is SqlServerLibraryConfiguration)
            {
                SqlServerLibraryConfiguration sqlConfiguration = configuration as SqlServerLibraryConfiguration;
                new_library.DatabaseType = Data.DatabaseType.dbSQLServer;

                new_library.SQLDatabase = sqlConfiguration.Database;
                new_library.SQLServer = sqlConfiguration.Server;
                new_library.SQLTrusted = sqlConfiguration.TrustedConnection;
                new_library.SQLLoginID = sqlConfiguration.LoginID;
                new_library.SQLPassword = sqlConfiguration.Password;
            }
            else if (configuration is JetLibraryConfiguration)
            {
                JetLibraryConfiguration jetConfiguration = configuration as JetLibraryConfiguration;
                new_library.DBName = jetConfiguration.Path;
            }
            else
                throw new Exception("Library Type cannot be identified");
            try
            {
                bool opened = false;
                new_library.OpenLibrary(ref opened);
                UserAccount userAccount = new UserAccount(new_library);
                userAccount.Load(userId);
                return new Dto.Reviewer.ReviewOptions()
                {
                    Picture = userAccount.Picture
                };
            }
            catch (Exception ex)
            {
                // Failures while opening or loading are rethrown as a plain Exception with the
                // original message in its text, not as the inner exception.
                throw new Exception("Failed to get user picture: " + ex.Message);
            }
            finally
            {
                // Closes only a library that actually opened, so a failed open does not lead to a
                // close call.
                if (new_library.IsLibraryOpen)
                {
                    new_library.CloseLibrary(true, true);
                }
            }
        }

        public void Create(Dto.Reviewer.ReviewOptions reviewOptions)
        {
            // Creating and updating are the same operation, since Update inserts options that do
            // not yet exist.
            Update(reviewOptions);
        }

        public void Update(Dto.Reviewer.ReviewOptions reviewOptions)
        {
            ValidateMethodCall(AccessType.Write);

            int userId = Library.CurrentUser.UserID;

            WebUserOptions existingOptions = new WebUserOptions(Library);
            existingOptions.LoadByUserIdAndApplication(userId, BelbeDor.Enums.WebApplication.webReviewer);

            // The account is written before any option, so if it throws, as for an email change in
            // SaaS mode, no option is written.
            UpdateUserAccount(reviewOptions);

            foreach (Dto.Reviewer.ReviewOptionField reviewOptionToSet in reviewOptions.Options.Keys)
            {
                // A key missing from DISPLAY_OPTIONS throws KeyNotFoundException from the indexer.
                string optionName = DISPLAY_OPTIONS[reviewOptionToSet];

                WebUserOption existingOption = existingOptions.Find(option => option.OptionName == optionName);
                string optionValue = reviewOptions.Options[reviewOptionToSet];

                // Example with TOC_WIDTH stored as 200: sending 250 writes it, and sending 200
                // skips it. With nothing stored, sending 300 writes it, but an empty or null value
                // is skipped. An empty value for a stored option counts as a change and is
                // written.
                bool isNewOption = existingOption == null && !String.IsNullOrEmpty(optionValue);
                bool isValueChanged = existingOption != null && existingOption.OptionValue != optionValue;

                if (isNewOption || isValueChanged)
                {
                    UpdateReviewOption(optionName, optionValue);
                }
            }
        }

        #region Private Methods

        private void UpdateReviewOption(string reviewOptionName, string reviewOptionValue)
        {
            ValidateMethodCall(AccessType.Write);

            // A new WebUserOption is built for both new and changed values; existingOption is used
            // only for the comparison.
            WebUserOption newOption = new WebUserOption(Library) { OptionName = reviewOptionName, OptionValue = reviewOptionValue, Application = BelbeDor.Enums.WebApplication.webReviewer };
            newOption.Commit();
        }

        private void UpdateUserAccount(Dto.Reviewer.ReviewOptions reviewOption)
        {
            UserAccount userAccount = new UserAccount(Library);
            userAccount.Load(Library.CurrentUser.UserID);

            // Null fields leave the account value unchanged.
            if (reviewOption.Email != null)
            {
                if (!(Library.LibraryOptions.SaasEnabled))
                    userAccount.Email = reviewOption.Email;
                else
                    throw new ValidationException(@"Email cannot be modified from this method when library running in Saas mode.");
            }
            if (reviewOption.TimeZone != null)
            {
                userAccount.TimeZone = reviewOption.TimeZone;
            }
            // Picture arrays of zero or one byte are ignored, which keeps the stored picture.
            if (reviewOption.Picture != null && reviewOption.Picture.Length > 1)
            {
                userAccount.Picture = reviewOption.Picture;
            }

            // The account is committed even when no field was changed.
            userAccount.Commit();
        }

        #endregion
    }
}
