/*
 * Checks how rights and rules limit users: permissions drawn from folders and release states,
 * services refusing what a user may not do, a read-only service factory, release states visible
 * per user, style defaults and style sheets, structure rules for books and topics, and paragraph
 * suggestions. Most tests compare the admin login with anna, the user AddAuthor adds to the
 * SampleLibrary. Anna holds List, Read and Write on folder 2 but nothing there in release state 7.
 * Each test builds its own library and disposes it at the end.
 */
using System.Collections.Generic;
using System.Linq;
using Belbedor.API;
using Belbedor.API.Dto;
using Belbedor.API.Exceptions;
using Belbedor.API.Security;
using Belbedor.API.Services;
using Belbedor.Framework.TestHelpers;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Belbedor.Tests.Api
{
    [TestClass]
    public class RulesTests
    {
        [TestMethod]
        public void RightsComeFromTheFolderAndTheReleaseState()
        {
            using (var library = new SampleLibrary())
            {
                library.AddAuthor();
                var permissions = library.LoggedInAs("anna").GetServiceInstance<Permissions>();

                // For anna, folder 2 grants List, Read and Write, but folder 2 together with state
                // 7 grants nothing; object 8 carries the same three rights as the folder.
                Assert.AreEqual(Permission.List | Permission.Read | Permission.Write, permissions.GetPermissionsForFolder(2));
                Assert.AreEqual(Permission.None, permissions.GetPermissionsForFolderAndReleaseState(2, 7));
                Assert.AreEqual(Permission.List | Permission.Read | Permission.Write, permissions.GetPermissionsForObject(8));
                Assert.IsTrue(permissions.CheckPermissionsForFolder(2, Permission.Write));
                // Even in state 4, where anna can create topics, ChangeReleaseState is not
                // granted.
                Assert.IsFalse(permissions.CheckPermissionsForFolderAndReleaseState(2, 4, Permission.ChangeReleaseState));
                Assert.IsTrue(permissions.CheckObjectCreatePermissions(2, ObjectCreatePermission.TopicCreate));
                // These are flag checks. The held set Read|Write contains Read, but TopicCreate
                // does not contain TopicCreateTemplate.
                Assert.IsTrue(permissions.TestPermissions(Permission.Read | Permission.Write, Permission.Read));
                Assert.IsFalse(permissions.TestObjectCreatePermissions(ObjectCreatePermission.TopicCreate, ObjectCreatePermission.TopicCreateTemplate));
                // Admin holds Permission.All on the same folder.
                Assert.AreEqual(Permission.All, library.LoggedIn().GetServiceInstance<Permissions>().GetPermissionsForFolder(2));
            }
        }

        [TestMethod]
        public void ServicesRefuseWhatTheUserMayNotDo()
        {
            using (var library = new SampleLibrary())
            {
                library.AddAuthor();
                var context = library.LoggedInAs("anna");
                var topics = context.GetServiceInstance<Belbedor.API.Services.Topic>();

                var admin = library.LoggedIn();
                // Creating the file leaves it locked to admin; unlocking it means anna's later
                // update fails with PermissionsException and not on a lock.
                var released = admin.GetServiceInstance<Belbedor.API.Services.File>().Create(new Belbedor.API.Dto.File { Description = "Logo", FolderId = 2, ReleaseStateId = 7 });
                admin.GetServiceInstance<ObjectCommon>().Unlock(released.ObjectId);
                // Topic 9 is updated to give it a history entry before it moves to state 7; from
                // then on anna can read neither the topic nor that history XML.
                var topic = admin.GetServiceInstance<Belbedor.API.Services.Topic>().Get(9);
                topic.PrintHeading = "Configure";
                admin.GetServiceInstance<Belbedor.API.Services.Topic>().Update(topic);
                admin.GetServiceInstance<ObjectCommon>().ChangeReleaseState(9, 7);
                MsTestHelper.AssertExceptionThrown<PermissionsException>(() => topics.Get(9));
                int modified = admin.GetServiceInstance<ObjectCommon>().GetHistory(9, false)[0].ModifiedId;
                MsTestHelper.AssertExceptionThrown<PermissionsException>(() => context.GetServiceInstance<ObjectCommon>().GetXmlFromHistory(9, modified));
                // Even with the data set to state 4, anna's update of the stored state-7 file is
                // refused.
                released.ReleaseStateId = 4;
                MsTestHelper.AssertExceptionThrown<PermissionsException>(() => context.GetServiceInstance<Belbedor.API.Services.File>().Update(released));
                // Anna may create topics in folder 2 but not books; the book attempt fails with
                // ObjectCreatePermissionsException.
                MsTestHelper.AssertExceptionThrown<ObjectCreatePermissionsException>(() => context.GetServiceInstance<Belbedor.API.Services.Book>().Create(new Belbedor.API.Dto.Book { Description = "Guide", FolderId = 2 }));
                Assert.AreEqual("Notes", topics.Create(new Belbedor.API.Dto.Topic { Description = "Notes", FolderId = 2, ReleaseStateId = 4 }).Description);
                // Creating a user account as anna raises AuthenticationException.
                MsTestHelper.AssertExceptionThrown<AuthenticationException>(() => context.GetServiceInstance<Belbedor.API.Services.UserAccount>().CreateUser(new Belbedor.API.Dto.UserAccount { Name = "bob" }));
            }
        }

        [TestMethod]
        public void AReadOnlyContextRefusesWrites()
        {
            using (var library = new SampleLibrary())
            {
                // The session authentication is built directly from the library list, a
                // single-user credentials provider and a five-minute library cache.
                var authentication = new SessionAuthentication(library.Libraries, new SingleUserCredentialsProvider("key"), new AuthenticatedLibraryCache(System.TimeSpan.FromMinutes(5)), null, "key", false, null);
                // The login has to succeed before the factory is built on top of it.
                Assert.AreEqual(LoginResult.Success, authentication.Login(new UserCredentials(SampleLibrary.Alias, "admin", "admin"), false, true));
                var factory = new ServiceFactory(authentication, new Belbedor.API.Caching.Cache(authentication, new Belbedor.API.Caching.MemoryCacheStorage()), true);

                // Services from this factory refuse the translation export with ReadOnlyException.
                MsTestHelper.AssertExceptionThrown<ReadOnlyException>(() => factory.GetServiceInstance<Belbedor.API.Services.Localization>().ExportTranslationJob(1));
            }
        }

        [TestMethod]
        public void ReleaseStatesAreListedAndFound()
        {
            using (var library = new SampleLibrary())
            {
                var states = library.LoggedIn().GetServiceInstance<Belbedor.API.Services.ReleaseState>();

                // GetAll lists the four states in this order, and id 8 is not one of them.
                CollectionAssert.AreEqual(new[] { "Draft", "Review", "Editorial", "Released" }, states.GetAll().Select(s => s.Name).ToList());
                MsTestHelper.AssertExceptionThrown<IdentifierException>(() => states.Get(8));
                Assert.AreEqual(System.Guid.Empty, states.GetGuidForId(Belbedor.API.Dto.Constants.NoReleaseStateId));
            }
        }

        [TestMethod]
        public void EachUserSeesTheReleaseStatesTheyHoldRightsOn()
        {
            using (var library = new SampleLibrary())
            {
                library.AddAuthor();
                // One context serves both logins in turn, and the release state service taken
                // before login answers for whoever is logged in when GetAll runs.
                var context = new ApplicationContext(library.Libraries);
                var authentication = context.GetServiceInstance<Authentication>();
                var states = context.GetServiceInstance<Belbedor.API.Services.ReleaseState>();

                authentication.Login(SampleLibrary.Alias, "admin", "admin");
                Assert.AreEqual(4, states.GetAll().Count);
                authentication.Logout();
                authentication.Login(SampleLibrary.Alias, "anna", "anna");
                // Anna sees only Draft, where admin sees all four states.
                Assert.AreEqual("Draft", states.GetAll().Single().Name);
            }
        }

        [TestMethod]
        public void StylesGiveTheDefaultsAndAStyleSheet()
        {
            using (var library = new SampleLibrary())
            {
                // The seeded styles are 60, a paragraph style marked default; 61, a character
                // style; and 62, a character style in folder 1.
                library.AddRow("Object", 60, "ObjectType", "STYLE", "ObjtGUID", "5f1d6a3c8e2b4d5f9a0b1c2d3e4f5a60", "Description", "Body Text", "FolderID", "2", "StyleType", "Paragraph", "IsDefault", "True", "FontName", "Arial", "FontSize", "10");
                library.AddRow("Object", 61, "ObjectType", "STYLE", "ObjtGUID", "5f1d6a3c8e2b4d5f9a0b1c2d3e4f5a61", "Description", "Emphasis", "FolderID", "2", "StyleType", "Character", "Italic", "True");
                library.AddRow("Object", 62, "ObjectType", "STYLE", "ObjtGUID", "5f54789d9baeff0b32000e10db197f4f", "Description", "Secret", "FolderID", "1", "StyleType", "Character");
                library.AddAuthor();
                var styles = library.LoggedIn().GetServiceInstance<Style>();

                // Style 61 comes back as the default character style, although its row has no
                // IsDefault flag.
                Assert.AreEqual(60, styles.GetDefaultParagraphStyle().ObjectId);
                Assert.AreEqual(61, styles.GetDefaultCharacterStyle().ObjectId);
                string css = styles.GetStyleSheet();
                // Every style gets its rule, also one that is normally left out of HTML.
                Assert.AreEqual(3, css.Trim().Split('\n').Length);
                // Anna's style sheet has two lines, one fewer than admin's three.
                Assert.AreEqual(2, library.LoggedInAs("anna").GetServiceInstance<Style>().GetStyleSheet().Trim().Split('\n').Length);
            }
        }

        [TestMethod]
        public void StructuresValidateTopicsAndBooks()
        {
            using (var library = new SampleLibrary())
            {
                // Book template 60 is the object that structure row 61 points to through
                // TemplateID, and structures are looked up by that template id.
                library.AddRow("Object", 60, "ObjectType", "BOOK", "ObjtGUID", "5f54789d9baeff0b32000e10db197f4f", "Description", "Guide template", "FolderID", "2", "IsTemplate", "1");
                // Its single rule, read back as StructureRuleType.Topic, asks for two to three
                // topics, and the structure lists release states 5 and 7 as enforced.
                library.AddRow("Structure", 61, "TemplateID", "60", "Name", "Guide", "Description", "Two topics", "ReleaseStates", "5,7",
                    "Rules", "<Rules><Rule Id=\"1\" RuleType=\"11\" Name=\"Topics\" ValidateMin=\"2\" ValidateMax=\"3\" /></Rules>");
                var structures = library.LoggedIn().GetServiceInstance<StructuredAuthoring>();

                Structure structure = structures.GetStructure(60);
                Assert.AreEqual("Guide", structure.Name);
                Assert.AreEqual(StructureRuleType.Topic, structure.Rules.Single().RuleType);
                CollectionAssert.AreEqual(new[] { 5, 7 }, structures.GetEnforcedReleaseStatesForStructure(60).ToList());
                // Two topic entries meet the minimum of 2 and pass; a single entry falls short and
                // is invalid.
                Assert.AreEqual(StructureValidity.Valid, structures.ValidateBookContents(60, new List<BookTocEntry> { new BookTocEntry { ObjectId = 8 }, new BookTocEntry { ObjectId = 9 } }));
                Assert.AreEqual(StructureValidity.Invalid, structures.ValidateBookContents(60, new List<BookTocEntry> { new BookTocEntry { ObjectId = 8 } }));
                // Topic text with a lone paragraph is invalid against this structure, and so is
                // validating template 60 itself.
                Assert.AreEqual(StructureValidity.Invalid, structures.ValidateTopicText(60, "<topic><p id=\"1\">alone</p></topic>"));
                Assert.AreEqual(StructureValidity.Invalid, structures.TestValidateObject(60, 60));
                // Topic 8 has no structure, so the lookup raises IdentifierException.
                MsTestHelper.AssertExceptionThrown<IdentifierException>(() => structures.GetStructure(8));
            }
        }

        [TestMethod]
        public void XtendSuggestsReusableParagraphs()
        {
            using (var library = new SampleLibrary())
            {
                var context = library.LoggedIn();
                var topics = context.GetServiceInstance<Belbedor.API.Services.Topic>();
                // Both topics get the same first paragraph, so the suggestion built from it names
                // both topics as using it.
                topics.SaveTopicTextFromXml(8, "<topic><p id=\"1\">Close all programs before you install the product.</p></topic>");
                topics.SaveTopicTextFromXml(9, "<topic><p id=\"1\">Close all programs before you install the product.</p><p id=\"2\">Open the settings. <tref id=\"10\" /></p></topic>");
                var xtend = context.GetServiceInstance<Xtend>();

                // The query words appear in the paragraph but not as one phrase, and the first
                // suggestion is still that sentence.
                XtendSuggestion suggestion = xtend.GetSuggestions("close programs before install").First();
                Assert.AreEqual("Close all programs before you install the product.", suggestion.Text);
                CollectionAssert.AreEqual(new[] { 8, 9 }, suggestion.UsedInTopicIds.ToList());
                // For topic 9 the same query returns no suggestions.
                Assert.AreEqual(0, xtend.GetSuggestionsInTopic("close programs before install", 9).Count);
                StringAssert.Contains(xtend.GetSuggestionHtml(suggestion.FragmentId, 8, false), "Close all programs");
                // A paragraph found in the library gets a highlight colour, while an unknown one
                // gets an empty string.
                Assert.AreNotEqual(string.Empty, xtend.GetParagraphHighlightColor("Close all programs before you install the product."));
                Assert.AreEqual(string.Empty, xtend.GetParagraphHighlightColor("Nothing like it."));
                // Topic details for topic 9 render its second paragraph's text into the HTML.
                StringAssert.Contains(xtend.GetTopicDetails(9, true).Html, "Open the settings.");
                // No ".saving" file remains next to the library file after these saves.
                Assert.IsFalse(System.IO.File.Exists(library.FilePath + ".saving"));
            }
        }
    }
}
