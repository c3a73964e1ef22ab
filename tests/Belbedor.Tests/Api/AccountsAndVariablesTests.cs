/*
 * Exercises the user account, variable, localization and publishing services against a
 * SampleLibrary that each test disposes at its end, mostly through the ApplicationContext that
 * LoggedIn returns. Tests seed extra rows with AddRow before that context is created, then change
 * data through one service call and read it back through another, so most assertions check what
 * was stored and not only the object a call returned. Ids such as 8, 9, 10 and folder 2 are
 * objects the tests expect the sample library to hold already.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belbedor.API;
using Belbedor.API.Dto;
using Belbedor.API.Exceptions;
using Belbedor.API.Services;
using Belbedor.Framework.TestHelpers;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UserAccountService = Belbedor.API.Services.UserAccount;
using VariableService = Belbedor.API.Services.Variable;
using LocalizationService = Belbedor.API.Services.Localization;

namespace Belbedor.Tests.Api
{
    [TestClass]
    public class AccountsAndVariablesTests
    {
        /// <summary>
        /// Seeds two variables: 70 with the single value Widget, and 71, which is flagged as
        /// variant criteria and publish prompt and whose allowed values Windows and Linux sit in
        /// separate VariableValue rows that point back to it through VariableID 71.
        /// </summary>
        private static void AddVariables(SampleLibrary library)
        {
            library.AddRow("Variable", 70, "Name", "Product", "VariableType", "0", "VariableValue", "Widget");
            library.AddRow("Variable", 71, "Name", "Platform", "VariableType", "1", "IsVariantCriteria", "True", "PublishPrompt", "True");
            library.AddRow("VariableValue", 72, "VariableID", "71", "Value", "Windows");
            library.AddRow("VariableValue", 73, "VariableID", "71", "Value", "Linux");
        }

        [TestMethod]
        public void UsersAndGroupsAreManagedWithTheirRoles()
        {
            using (var library = new SampleLibrary())
            {
                var accounts = library.LoggedIn().GetServiceInstance<UserAccountService>();

                // The group carries the author flag and bob has none of his own, only
                // IsAuthorInherited, so the later IsAuthor check expects the flag to come through
                // membership in Writers.
                Group writers = accounts.CreateGroup(new Group { Name = "Writers", IsAuthor = true });
                Belbedor.API.Dto.UserAccount bob = accounts.CreateUser(new Belbedor.API.Dto.UserAccount { Name = "bob", Email = "bob@example.org", IsReviewer = true, IsAuthorInherited = true });
                accounts.ChangePassword(bob.UserId, "secret");
                accounts.SetUsersGroups(bob.UserId, new List<int> { writers.GroupId });
                accounts.CreateUser(new Belbedor.API.Dto.UserAccount { Name = "carl" });

                Belbedor.API.Dto.UserAccount read = accounts.GetUserByName("bob");
                Assert.IsTrue(read.IsAuthorInherited);
                Assert.IsTrue(read.IsAuthor);
                Assert.IsTrue(read.IsReviewer);
                // Users are expected in the order admin, bob, carl; carl was created without an
                // email, and concatenating a null string in C# adds nothing, so his entry is "carl
                // " with a trailing space.
                CollectionAssert.AreEqual(new[] { "admin admin@example.org", "bob bob@example.org", "carl " }, accounts.GetUsers().Select(u => u.Name + " " + u.Email).ToList());
                Assert.AreEqual("Writers", accounts.GetUsersGroups(bob.UserId).Single().Name);
                Assert.AreEqual("bob", accounts.GetGroupMembers(writers.GroupId).Single().Name);
                // A second user with an existing name must be refused.
                MsTestHelper.AssertExceptionThrown<OperationException>(() => accounts.CreateUser(new Belbedor.API.Dto.UserAccount { Name = "bob" }));
                // A fresh ApplicationContext that is not yet logged in is used, so this success
                // shows that the password set by ChangePassword was stored.
                Assert.AreEqual(LoginResult.Success, new ApplicationContext(library.Libraries).GetServiceInstance<Authentication>().Login(SampleLibrary.Alias, "bob", "secret").Result);

                read.IsReviewer = false;
                Assert.IsFalse(accounts.UpdateUser(read).IsReviewer);
                writers.Name = "Authors";
                Assert.AreEqual("Authors", accounts.UpdateGroup(writers).Name);
                // Deleting the group also removes bob's membership, which the next assertion
                // checks by expecting an empty group list.
                accounts.DeleteGroup(writers.GroupId);
                Assert.AreEqual(0, accounts.GetUsersGroups(bob.UserId).Count);
                accounts.DeleteUser(bob.UserId);
                MsTestHelper.AssertExceptionThrown<IdentifierException>(() => accounts.GetUser(bob.UserId));
            }
        }

        [TestMethod]
        public void FailedLoginsAreRecordedAndALockOutCanBeCleared()
        {
            using (var library = new SampleLibrary())
            {
                library.AddAuthor();
                // With a limit of 1, the first wrong password already reaches the limit, so the
                // first login returns FailureTooManyTries and not
                // FailureIncorrectUsernameOrPassword.
                var limiter = new Belbedor.API.Configuration.UserAccessLimiterConfiguration(1);
                var authentication = new ApplicationContext(new Belbedor.API.Security.SessionAuthentication(library.Libraries, new Belbedor.API.Security.SingleUserCredentialsProvider("key"), new Belbedor.API.Security.AuthenticatedLibraryCache(TimeSpan.FromMinutes(5)), null, "key", false, limiter)).GetServiceInstance<Authentication>();
                Assert.AreEqual(LoginResult.FailureTooManyTries, authentication.Login(SampleLibrary.Alias, "anna", "wrong").Result);
                // The reset runs through the separately logged-in admin context, while anna's
                // logins go through the limiter-bearing authentication built above.
                var accounts = library.LoggedIn().GetServiceInstance<UserAccountService>();
                accounts.ResetLogonFailures(50);

                Assert.AreEqual(LoginResult.Success, authentication.Login(SampleLibrary.Alias, "anna", "anna").Result);
                // Records are expected newest first: the events happened as failed login, reset,
                // successful login, and GetAccess(50, 3) returns Succeeded, LockoutCleared,
                // Failed.
                CollectionAssert.AreEqual(new[] { UserAccessResult.Succeeded, UserAccessResult.LockoutCleared, UserAccessResult.Failed }, accounts.GetAccess(50, 3).Select(a => a.Result).ToList());
            }
        }

        [TestMethod]
        public void VariablesAreAssignedAndResolvedInTopicText()
        {
            using (var library = new SampleLibrary())
            {
                AddVariables(library);
                var context = library.LoggedIn();
                var variables = context.GetServiceInstance<VariableService>();

                // With no assignment yet, the variable yields the value from its own row.
                Assert.AreEqual("Widget", variables.Get(70).Value);

                variables.Assign(new Belbedor.API.Dto.VariableAssignment { ObjectId = 8, VariableId = 70, Value = "Smith & Sons" });
                variables.AssignMultiple(new List<Belbedor.API.Dto.VariableAssignment> { new Belbedor.API.Dto.VariableAssignment { ObjectId = 9, VariableId = 70, Value = "Tool" } });
                // GetAssignment takes the object id first and the variable id second.
                Assert.AreEqual("Smith & Sons", variables.GetAssignment(8, 70).Value);
                Assert.IsTrue(variables.CheckAssignmentExists(new Belbedor.API.Dto.VariableAssignment { ObjectId = 8, VariableId = 70, Value = "Smith & Sons" }));
                // Object and variable match an existing assignment but the value differs, so the
                // check must fail; the value is part of the comparison.
                Assert.IsFalse(variables.CheckAssignmentExists(new Belbedor.API.Dto.VariableAssignment { ObjectId = 8, VariableId = 70, Value = "Other" }));
                // SetAssignments replaces what object 9 held: afterwards the earlier value Tool is
                // gone and only Kit remains.
                variables.SetAssignments(new List<Belbedor.API.Dto.VariableAssignment> { new Belbedor.API.Dto.VariableAssignment { ObjectId = 9, VariableId = 70, Value = "Kit" } });
                Assert.AreEqual("Kit", variables.GetAssignments(9).Single().Value);
                // RemoveAssignment takes the variable id first and the object id second, the
                // reverse of GetAssignment.
                variables.RemoveAssignment(70, 9);
                Assert.AreEqual(0, variables.GetAssignments(9).Count);

                var topics = context.GetServiceInstance<Belbedor.API.Services.Topic>();
                // The escaped text is the literal &lt;Product&gt; in the stored XML, which
                // resolution is expected to replace with the value assigned to variable 70 on
                // topic 8.
                topics.SaveTopicTextFromXml(8, "<topic><p id=\"1\">Install &lt;Product&gt; now.</p></topic>");
                int book = context.GetServiceInstance<Belbedor.API.Services.Book>().Create(new Belbedor.API.Dto.Book { Description = "Guide", FolderId = 2, TableOfContents = new List<BookTocEntry> { new BookTocEntry { ObjectId = 8 } } }).ObjectId;
                // Resolution is asked for in the context of a book whose table of contents holds
                // topic 8; the assigned value Smith & Sons comes back escaped as &amp; in the
                // resolved XML.
                StringAssert.Contains(topics.GetResolvedTopicTextXml(8, book), "Install Smith &amp; Sons now.");
            }
        }

        [TestMethod]
        public void VariantsAreCreatedFoundAndDetached()
        {
            using (var library = new SampleLibrary())
            {
                AddVariables(library);
                // Publish profile 90 is needed later to ask which variant criteria a book must be
                // given for publishing.
                library.AddRow("Object", 90, "ObjectType", "PUBLISHPROFILE", "ObjtGUID", "5f1d6a3c8e2b4d5f9a0b1c2d3e4f5a90", "Description", "PDF", "FolderID", "2", "PublishFormat", "PDF");
                var context = library.LoggedIn();
                var variables = context.GetServiceInstance<VariableService>();
                // Only variable 71, which is flagged as variant criteria, is used to distinguish
                // variants.
                var linux = new List<Belbedor.API.Dto.VariableAssignment> { new Belbedor.API.Dto.VariableAssignment { VariableId = 71, Value = "Linux" } };

                ObjectBrief variant = variables.CreateVariant(8, linux);
                Assert.AreEqual(8, variant.VariantParentId);
                Assert.IsTrue(variables.CheckVariantExists(8, linux));
                Assert.IsTrue(context.GetServiceInstance<ObjectCommon>().IsVariantParent(8));
                // The variant is expected to appear among the objects of folder 2 and to report
                // topic 8 as its parent there as well.
                Assert.AreEqual(8, context.GetServiceInstance<ObjectCommon>().GetObjectsInFolder(2, ObjectListSort.ObjectId, SortDirection.Ascending).Single(b => b.ObjectId == variant.ObjectId).VariantParentId);
                Assert.AreEqual("Linux", variables.GetVariantCriteria(variant.ObjectId).Single().Value);
                // Debian is not one of the VariableValue rows for variable 71, yet creating a
                // variant of a variant with it is expected to succeed.
                ObjectBrief variantOfVariant = variables.CreateVariant(variant.ObjectId, new List<Belbedor.API.Dto.VariableAssignment> { new Belbedor.API.Dto.VariableAssignment { VariableId = 71, Value = "Debian" } });
                // Sorting the folder listing by Description instead of ObjectId must not change
                // the parent that is reported.
                Assert.AreEqual(variant.ObjectId, context.GetServiceInstance<ObjectCommon>().GetObjectsInFolder(2, ObjectListSort.Description, SortDirection.Ascending).Single(b => b.ObjectId == variantOfVariant.ObjectId).VariantParentId);
                // A second variant of topic 8 with the same criteria is refused.
                MsTestHelper.AssertExceptionThrown<OperationException>(() => variables.CreateVariant(8, linux));
                int book = context.GetServiceInstance<Belbedor.API.Services.Book>().Create(new Belbedor.API.Dto.Book { Description = "Guide", FolderId = 2, TableOfContents = new List<BookTocEntry> { new BookTocEntry { ObjectId = 8 } } }).ObjectId;
                // Only variable 71 is expected, not 70, which carries neither the variant criteria
                // nor the publish prompt flag.
                Assert.AreEqual(71, variables.GetVariantCriteriaToAssignForPublishing(book, 90).Single().VariableId);

                // Detaching resets the parent id to 0 and clears the variant's criteria.
                Assert.AreEqual(0, variables.RemoveVariantAssociation(variant.ObjectId).VariantParentId);
                Assert.AreEqual(0, variables.GetVariantCriteria(variant.ObjectId).Count);
            }
        }

        [TestMethod]
        public void LocalizationsAndTranslationJobsAreListedExportedAndCancelled()
        {
            using (var library = new SampleLibrary())
            {
                library.AddRow("Localization", 74, "LocGUID", "5f1d6a3c8e2b4d5f9a0b1c2d3e4f5a74", "Abbreviation", "de", "Description", "German", "TargetLibraryID", "75", "TargetLibraryName", "German library");
                // The target library is a Jet configuration whose file path is built from the
                // sample folder; the test never creates that file, and its only check on it is the
                // path.
                library.AddRow("TargetLibrary", 75, "DatabaseType", "Jet", "DatabasePath", Path.Combine(library.Folder, "German.xml"));
                // The row's Status 3 is expected to read back as ReadyForTranslation, and the job
                // lists objects 8 and 9.
                library.AddRow("TranslationJob", 76, "GUID", "5f1d6a3c8e2b4d5f9a0b1c2d3e4f5a76", "Name", "Job1", "Description", "Manual", "LocalizationID", "74", "Status", "3", "ObjectIds", "8,9");
                var localization = library.LoggedIn().GetServiceInstance<LocalizationService>();

                Assert.AreEqual("German", localization.Get(74).Description);
                Assert.AreEqual("de", localization.GetAll().Single().Abbreviation);
                Assert.AreEqual(TranslationJobStatus.ReadyForTranslation, localization.GetTranslationJob(76).Status);
                Assert.AreEqual(76, localization.GetAllTranslationJobs().Single().TranslationJobId);
                // Exporting returns the job's content as a string and also moves the job to
                // ExportedForTranslation, as the next assertion checks.
                string exported = localization.ExportTranslationJob(76);
                StringAssert.Contains(exported, "Installing the product");
                Assert.AreEqual(TranslationJobStatus.ExportedForTranslation, localization.GetTranslationJob(76).Status);
                // The target library configurations are keyed by target library id, and the path
                // of entry 75 must equal the one stored in its row.
                Assert.AreEqual(Path.Combine(library.Folder, "German.xml"), ((Belbedor.API.Configuration.JetLibraryConfiguration)new LibraryUtility().GetTargetLibraryConfiguration(library.Libraries[SampleLibrary.Alias])[75]).Path);
                localization.CancelTranslationJob(76);
                // After cancelling, the job can no longer be found by its id.
                MsTestHelper.AssertExceptionThrown<IdentifierException>(() => localization.GetTranslationJob(76));
                MsTestHelper.AssertExceptionThrown<IdentifierException>(() => localization.Get(99));
            }
        }

        [TestMethod]
        public void PublishingJobsAreQueuedFoundAndCancelled()
        {
            using (var library = new SampleLibrary())
            {
                // Rewrites the library file before logging in, inserting three option fields ahead
                // of the Title field: the publishing server URL, the server path and
                // FileTileFolders 2, which the last assertion expects to come back as the
                // thumbnail folder ids.
                System.IO.File.WriteAllText(library.FilePath, System.IO.File.ReadAllText(library.FilePath).Replace("<Field Name=\"Title\">",
                    "<Field Name=\"PublishingServerUrl\">http://127.0.0.1:9000/publish</Field><Field Name=\"PublishingServerPath\">" + library.Folder + "</Field><Field Name=\"FileTileFolders\">2</Field><Field Name=\"Title\">"));
                library.AddRow("Object", 90, "ObjectType", "PUBLISHPROFILE", "ObjtGUID", "5f1d6a3c8e2b4d5f9a0b1c2d3e4f5a90", "Description", "PDF", "FolderID", "2", "PublishFormat", "PDF");
                var context = library.LoggedIn();
                var publishing = context.GetServiceInstance<Publishing>();
                int book = context.GetServiceInstance<Belbedor.API.Services.Book>().Create(new Belbedor.API.Dto.Book { Description = "Guide", FolderId = 2 }).ObjectId;

                Assert.AreEqual(90, publishing.GetProfilesForBook(book).Single().ObjectId);
                Assert.IsTrue(publishing.CheckPublishingServerConfigured());
                Assert.AreEqual("http://127.0.0.1:9000/publish", publishing.GetPublishingServerUrl());
                // No variable rows are added in this test, and no variable assignment is expected
                // to be needed for profile 90.
                Assert.IsFalse(publishing.IsVariableAssignmentRequired(book, new List<int> { 90 }));
                PublishingJob job = publishing.CreatePublishingServerJob(book, 90, PublishPriority.High, new List<Belbedor.API.Dto.VariableAssignment>());
                Assert.AreEqual(PublishStatus.Queued, publishing.GetJob(job.JobId).Status);
                // The search window runs from one hour before to one hour after the current UTC
                // time, so the job just queued falls inside it.
                Assert.AreEqual(job.JobId, publishing.SearchJobs(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(1), PublishJobUserSearchOption.MyJobs, book, 0).Single().JobId);
                publishing.CancelJob(job.JobId);
                Assert.AreEqual(PublishStatus.Cancelled, publishing.GetJob(job.JobId).Status);
                // Cancelling an id that has no job throws IdentifierException rather than being
                // ignored.
                MsTestHelper.AssertExceptionThrown<IdentifierException>(() => publishing.CancelJob(999));
                CollectionAssert.AreEqual(new[] { 2 }, context.GetServiceInstance<Belbedor.API.Services.Library>().GetOptions().FileObjectThumbnailFolderIds.ToList());
            }
        }
    }
}
