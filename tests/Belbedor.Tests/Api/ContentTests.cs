/*
 * Exercises the folder, topic, book, file and hyperlink services of a logged-in sample library:
 * creating, updating and reading back each kind of object, and the results that depend on other
 * objects, such as topic text that embeds another topic or links to a hyperlink. Several tests
 * build a book whose table of contents holds topic 8 only so that they can ask for text resolved
 * in that book's context. File content is checked byte for byte against a PNG built in memory and
 * against one served by a local HttpListener.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Belbedor.API;
using Belbedor.API.Dto;
using Belbedor.API.Exceptions;
using Belbedor.API.Services;
using Belbedor.Framework.TestHelpers;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Folder = Belbedor.API.Services.Folder;
using Topic = Belbedor.API.Services.Topic;
using Book = Belbedor.API.Services.Book;
using Hyperlink = Belbedor.API.Services.Hyperlink;

namespace Belbedor.Tests.Api
{
    [TestClass]
    public class ContentTests
    {
        /// <summary>
        /// Creates a topic in folder 2 unless another folder is given, always with ReleaseStateId
        /// 4.
        /// </summary>
        private static Belbedor.API.Dto.Topic NewTopic(ApplicationContext context, string description, int folderId = 2)
        {
            return context.GetServiceInstance<Topic>().Create(new Belbedor.API.Dto.Topic { Description = description, FolderId = folderId, ReleaseStateId = 4 });
        }

        [TestMethod]
        public void FoldersAreCreatedFoundMovedRenamedAndDeleted()
        {
            using (var library = new SampleLibrary())
            {
                var folders = library.LoggedIn().GetServiceInstance<Folder>();

                Belbedor.API.Dto.Folder guides = folders.Create(API.Constants.RootFolderId, "Guides");
                Belbedor.API.Dto.Folder draft = folders.EnsureExists(guides.FolderId, "Drafts");
                // Calling EnsureExists again with the same name returns the folder created by the
                // first call, so the parent still holds a single Drafts child.
                Assert.AreEqual(draft.FolderId, folders.EnsureExists(guides.FolderId, "Drafts").FolderId);
                CollectionAssert.AreEqual(new[] { "Drafts" }, folders.GetChildren(guides.FolderId).Select(f => f.Name).ToList());
                // Moving a folder into its own child is refused.
                MsTestHelper.AssertExceptionThrown<UnexpectedException>(() => folders.Move(guides.FolderId, draft.FolderId));
                // The path runs from folder 1 down to the folder itself, including both ends.
                CollectionAssert.AreEqual(new[] { 1, guides.FolderId, draft.FolderId }, folders.GetPathToFolder(draft.FolderId).ToList());

                Assert.AreEqual(2, folders.Move(draft.FolderId, 2).ParentFolderId);
                Assert.AreEqual("Old", folders.Rename(draft.FolderId, "Old").Name);
                folders.Delete(draft.FolderId);
                MsTestHelper.AssertExceptionThrown<IdentifierException>(() => folders.Get(draft.FolderId));
            }
        }

        [TestMethod]
        public void TopicsAreCreatedUpdatedAndTheirTextSavedResolvedAndConverted()
        {
            using (var library = new SampleLibrary())
            {
                var context = library.LoggedIn();
                var topics = context.GetServiceInstance<Topic>();
                var created = NewTopic(context, "Embedded part");
                topics.SaveTopicTextFromXml(created.ObjectId, "<topic><p id=\"1\">Part text</p></topic>");

                Belbedor.API.Dto.Topic topic = topics.Get(8);
                topic.PrintHeading = "Install";
                topics.Update(topic);
                topics.SaveTopicTextFromXml(8, "<topic><p id=\"1\">See <tref id=\"" + created.ObjectId + "\" /></p></topic>");

                Assert.AreEqual("Install", topics.Get(8).PrintHeading);
                // The stored text keeps the tref element as written.
                StringAssert.Contains(topics.GetTopicTextXml(8), "<tref id=\"" + created.ObjectId + "\"");
                StringAssert.Contains(topics.GetTopicXhtml(8), "Part text");
                int book = context.GetServiceInstance<Book>().Create(new Belbedor.API.Dto.Book { Description = "Guide", FolderId = 2, TableOfContents = new List<BookTocEntry> { new BookTocEntry { ObjectId = 8 } } }).ObjectId;
                string resolved = topics.GetResolvedTopicTextXml(8, book);
                // Resolution replaces the tref with the embedded topic's text, so "See " followed
                // by "Part text" becomes "See Part text" and no tref is left.
                StringAssert.Contains(resolved, "See Part text");
                Assert.IsFalse(resolved.Contains("tref"));
                // Text that is not well-formed XML is rejected with ValidationException.
                MsTestHelper.AssertExceptionThrown<ValidationException>(() => topics.SaveTopicTextFromXml(8, "<topic><p>"));
                MsTestHelper.AssertExceptionThrown<IdentifierException>(() => topics.Get(999));
            }
        }

        [TestMethod]
        public void BooksKeepTheirTableOfContents()
        {
            using (var library = new SampleLibrary())
            {
                var books = library.LoggedIn().GetServiceInstance<Book>();
                var toc = new List<BookTocEntry> { new BookTocEntry { ObjectId = 8 }, new BookTocEntry { ObjectId = 9, Children = new List<BookTocEntry> { new BookTocEntry { ObjectId = 10 } } } };

                var book = books.Create(new Belbedor.API.Dto.Book { Description = "Guide", FolderId = 2, PrintTitle = "Guide", TableOfContents = toc });
                book.PrintTitle = "User guide";
                books.Update(book);
                var read = books.Get(book.ObjectId);

                Assert.AreEqual("User guide", read.PrintTitle);
                // Only the two top-level entries are listed here; topic 10 is nested under topic
                // 9.
                CollectionAssert.AreEqual(new[] { 8, 9 }, read.TableOfContents.Select(e => e.ObjectId).ToList());
                Assert.AreEqual(10, read.TableOfContents[1].Children.Single().ObjectId);
            }
        }

        [TestMethod]
        public void FilesKeepTheirContentForEachOutput()
        {
            using (var library = new SampleLibrary())
            {
                var files = library.LoggedIn().GetServiceInstance<Belbedor.API.Services.File>();
                byte[] picture;
                // A 40 by 20 pixel PNG is built in memory; its 2 to 1 shape is what the resize
                // check further down relies on.
                using (var bitmap = new Bitmap(40, 20))
                using (var stream = new MemoryStream())
                {
                    bitmap.Save(stream, ImageFormat.Png);
                    picture = stream.ToArray();
                }
                // The same bytes are written to help.png so that the linked help source can be
                // compared with the embedded print source.
                System.IO.File.WriteAllBytes(Path.Combine(library.Folder, "help.png"), picture);

                var file = files.Create(new Belbedor.API.Dto.File { Description = "Logo", FolderId = 2, PrintSourceType = FilePrintSourceType.Embedded, HelpSourceType = FileHelpSourceType.LinkedPicture, HelpDirectory = library.Folder, HelpFileName = "help.png", WebSourceType = FileWebSourceType.Embedded });
                files.SetSourceContent(file.ObjectId, picture, "png");
                file.Description = "Company logo";
                files.Update(file);

                Assert.AreEqual("Company logo", files.Get(file.ObjectId).Description);
                // Writes the DTO to Stream.Null, so this only checks that the file DTO can be
                // serialized without an exception.
                new System.Runtime.Serialization.DataContractSerializer(typeof(Belbedor.API.Dto.File)).WriteObject(Stream.Null, files.Get(file.ObjectId));
                CollectionAssert.AreEqual(picture, files.GetSourceContent(file.ObjectId, OutputType.Print));
                CollectionAssert.AreEqual(picture, files.GetSourceContent(file.ObjectId, OutputType.Help));
                // The linked file is closed again after its content is read.
                System.IO.File.Open(Path.Combine(library.Folder, "help.png"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
                using (var converted = Image.FromStream(new MemoryStream(files.GetConvertedContent(file.ObjectId, OutputType.Print))))
                {
                    Assert.AreEqual(ImageFormat.Png, converted.RawFormat);
                }
                // Fitting the 40 by 20 picture into 20 by 20 keeps its proportions: both sides are
                // halved, giving 20 by 10.
                using (var resized = Image.FromStream(new MemoryStream(files.GetSourceContentResized(file.ObjectId, OutputType.Web, 20, 20))))
                {
                    Assert.AreEqual(new Size(20, 10), resized.Size);
                }

                // Web content linked by a URL is downloaded from it.
                var web = new System.Net.HttpListener();
                // The port is chosen by ServerTests.FreePort so that the listener can bind to it.
                web.Prefixes.Add("http://127.0.0.1:" + ServerTests.FreePort() + "/");
                web.Start();
                // The listener answers exactly one request, whatever its path, with the PNG bytes;
                // a second download would get no answer.
                web.BeginGetContext(request => { var context = web.EndGetContext(request); context.Response.OutputStream.Write(picture, 0, picture.Length); context.Response.Close(); }, null);
                file.WebSourceType = FileWebSourceType.LinkedUrl;
                // The web directory is set to the listener's prefix, so web.png is fetched from
                // the local listener.
                file.WebDirectory = web.Prefixes.Single();
                file.WebFileName = "web.png";
                files.Update(file);
                CollectionAssert.AreEqual(picture, files.GetSourceContent(file.ObjectId, OutputType.Web));
                web.Close();
            }
        }

        [TestMethod]
        public void HyperlinksKeepTheirTargets()
        {
            using (var library = new SampleLibrary())
            {
                var context = library.LoggedIn();
                var hyperlinks = context.GetServiceInstance<Hyperlink>();

                var link = hyperlinks.Create(new Belbedor.API.Dto.Hyperlink { Description = "More", FolderId = 2, TopicTargets = new List<int> { 9 }, WebTargets = new List<HyperlinkWebTarget> { new HyperlinkWebTarget { Url = "http://127.0.0.1/more", Description = "More" } } });
                link.TopicTargets = new List<int> { 10 };
                // Updating replaces the topic targets: afterwards only topic 10 is listed, not 9
                // as well.
                hyperlinks.Update(link);
                var read = hyperlinks.Get(link.ObjectId);

                CollectionAssert.AreEqual(new[] { 10 }, read.TopicTargets.ToList());
                Assert.AreEqual("http://127.0.0.1/more", read.WebTargets.Single().Url);
                link.TopicTargets = new List<int> { 9, 10 };
                hyperlinks.Update(link);
                context.GetServiceInstance<Topic>().SaveTopicTextFromXml(8, "<topic><p id=\"1\"><href id=\"" + link.ObjectId + "\">More</href></p></topic>");
                int book = context.GetServiceInstance<Book>().Create(new Belbedor.API.Dto.Book { Description = "Guide", FolderId = 2, TableOfContents = new List<BookTocEntry> { new BookTocEntry { ObjectId = 8 } } }).ObjectId;
                // Resolved text is expected to carry both target topics of the link as one
                // space-separated attribute value, topic="9 10".
                StringAssert.Contains(context.GetServiceInstance<Topic>().GetResolvedTopicTextXml(8, book), "topic=\"9 10\"");
                // Topic 999 does not exist, so creation fails with UnexpectedException.
                MsTestHelper.AssertExceptionThrown<UnexpectedException>(() => hyperlinks.Create(new Belbedor.API.Dto.Hyperlink { Description = "Broken", FolderId = 2, TopicTargets = new List<int> { 999 } }));
                // The failed creation leaves no object named Broken in folder 2.
                Assert.IsFalse(context.GetServiceInstance<ObjectCommon>().GetObjectsInFolder(2, ObjectListSort.ObjectId, SortDirection.Ascending).Any(o => o.Description == "Broken"));
            }
        }
    }
}
