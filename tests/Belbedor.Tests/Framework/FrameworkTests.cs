/*
 * Tests framework helpers: logging, a cache keyed by key and type, XML editing, directory copying,
 * zipping, HTML-to-XHTML conversion, image resizing, small text helpers, a queued worker thread,
 * and turning exceptions into faults. Each test gets its own temporary folder, created in
 * TestInitialize and deleted with its contents in TestCleanup. Only the file-system tests use that
 * folder. The logging test instead writes under the Logs and Config folders beside the test
 * binaries, and it puts the default logging configuration back once it has read the log.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using Belbedor.Framework.Authentication;
using Belbedor.Framework.Caching;
using Belbedor.Framework.Logging;
using Belbedor.Framework.TestHelpers;
using Belbedor.Framework.Util;
using Belbedor.Framework.Wcf;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Belbedor.Tests.Framework
{
    [TestClass]
    public class FrameworkTests
    {
        /// <summary>
        /// Set for each test to a new folder named with a fresh GUID, so runs and leftovers never
        /// share a folder.
        /// </summary>
        private string _folder;

        [TestInitialize]
        public void CreateFolder()
        {
            _folder = Path.Combine(Path.GetTempPath(), "belbedor-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
        }

        [TestCleanup]
        public void DeleteFolder()
        {
            // Deleting recursively removes whatever files and subfolders the test left behind.
            Directory.Delete(_folder, true);
        }

        [TestMethod]
        public void LoggingWritesEntriesAtTheConfiguredLevelToTheDataFileAndViewer()
        {
            // The file is expected to hold entries at Info and above: the info and error entries
            // appear and the debug entry does not.
            LoggerManager.ApplyConfiguration(new LoggingConfig(LogLevel.None, LogLevel.Info));
            Logger logger = LoggerManager.GetLogger(typeof(FrameworkTests));
            logger.Info("an info entry");
            logger.Debug("a debug entry");
            logger.Error("an error entry", new InvalidOperationException("the cause"));

            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            // The name is "log_", today's date as yyyy-MM-dd, then ".alg", in the Logs folder
            // beside the test binaries.
            string dataFile = Path.Combine(folder, "log_" + DateTime.Today.ToString("yyyy-MM-dd") + ".alg");
            string log = FileUtil.ReadAllTextIgnoreLocks(dataFile);
            // Restores the default configuration, so later tests do not log with this test's
            // levels.
            LoggerManager.ApplyConfiguration(LoggingConfig.GetDefault());

            StringAssert.Contains(log, "<Message>an info entry</Message>");
            StringAssert.Contains(log, "the cause");
            Assert.IsFalse(log.Contains("a debug entry"));
            // The viewer name comes from the data file's name with dots replaced by hyphens: a
            // data file "log_D.alg" gives "BelbedorLogViewer-log_D-alg.html".
            string viewer = File.ReadAllText(Path.Combine(folder, "BelbedorLogViewer-" + Path.GetFileName(dataFile).Replace('.', '-') + ".html"));
            StringAssert.Contains(viewer, Path.GetFileName(dataFile));

            // A program with a Config folder reads its Logging.config there first.
            string configuredFile = Path.Combine(folder, "configured_" + DateTime.Today.ToString("yyyy-MM-dd") + ".alg");
            // Deleting the file first means the final Exists check can pass only if this run
            // created it.
            File.Delete(configuredFile);
            string configFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
            Directory.CreateDirectory(configFolder);
            File.WriteAllText(Path.Combine(configFolder, "Logging.config"), "<LoggingConfig Version=\"1.0\"><TraceLog Level=\"None\" /><FileLog Level=\"Info\" Name=\"configured\" Folder=\"Logs\" RollMode=\"Daily\" /></LoggingConfig>");
            // A new AppDomain with the same setup starts with fresh static logger state, so its
            // first logging call finds Config/Logging.config the way a new program would. The
            // current domain's logger is already configured. The domain is unloaded before the
            // Config folder is deleted.
            AppDomain program = AppDomain.CreateDomain("program", null, AppDomain.CurrentDomain.SetupInformation);
            program.DoCallBack(LogFromANewProgram);
            AppDomain.Unload(program);
            Directory.Delete(configFolder, true);
            Assert.IsTrue(File.Exists(configuredFile));
        }

        /// <summary>
        /// DoCallBack runs this static method, which captures no state, inside the second
        /// AppDomain; its one Info entry should create the "configured" file.
        /// </summary>
        private static void LogFromANewProgram()
        {
            LoggerManager.GetLogger(typeof(FrameworkTests)).Info("an entry of a new program");
        }

        /// <summary>
        /// A dictionary in memory stands behind the cache. A missing key yields default(T), which
        /// is null for string.
        /// </summary>
        private class DictionaryStorage : ICacheStorage
        {
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
            public T GetValue<T>(string key) { object value; return _values.TryGetValue(key, out value) ? (T)value : default(T); }
            public void SetValue(string key, object value) { _values[key] = value; }
        }

        [TestMethod]
        public void CacheKeepsOneValuePerKeyAndType()
        {
            // Both SetValue calls use "key" but different types, and each value stays readable, so
            // the type is part of the entry's identity.
            ICache cache = new Cache(new DictionaryStorage());
            cache.SetValue("key", typeof(string), "text");
            cache.SetValue("key", typeof(int), 5);

            Assert.AreEqual("text", cache.GetValue<string>("key", typeof(string)));
            Assert.AreEqual(5, cache.GetValue<int>("key", typeof(int)));
            Assert.IsNull(cache.GetValue<string>("other", typeof(string)));
        }

        [TestMethod]
        public void XmlHelpersEditAndNormaliseDocuments()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<Root><First/></Root>");
            // Both fragment elements land after First. The returned node is Second, as the
            // expected OuterXml shows Count on Second.
            XmlNode inserted = XmlUtil.InsertXmlAfter(doc.DocumentElement["First"], "<Second/><Third/>");
            XmlUtil.SetAttributeValue("Count", 3, inserted);

            Assert.AreEqual("<Root><First /><Second Count=\"3\" /><Third /></Root>", doc.OuterXml);
            Assert.AreEqual(3, XmlUtil.GetAttributeValue<int>("Count", inserted));
            // Without options, element names are lowercased and attributes are sorted by name,
            // while attribute names and values keep their case. With NormaliseOptions.All,
            // attribute names and values are lowercased too.
            Assert.AreEqual("<root><a B=\"X\" C=\"Y\" /></root>", XmlUtil.NormaliseXmlText("<Root><A C=\"Y\" B=\"X\"/></Root>"));
            Assert.AreEqual("<root><a b=\"x\" c=\"y\" /></root>", XmlUtil.NormaliseXmlText("<Root><A C=\"Y\" B=\"X\"/></Root>", XmlUtil.NormaliseOptions.All));
        }

        [TestMethod]
        public void CopyDirectoryCopiesSubfoldersAndSkipsFilteredNames()
        {
            string source = Path.Combine(_folder, "source");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "sub", "keep.txt"), "kept");
            File.WriteAllText(Path.Combine(source, "skip.log"), "skipped");

            string destination = Path.Combine(_folder, "destination");
            // Each filter is a regular expression; "\.log$" leaves out skip.log, while the
            // subfolder and its file are copied.
            FileUtil.CopyDirectory(source, destination, new[] { @"\.log$" });

            Assert.AreEqual("kept", File.ReadAllText(Path.Combine(destination, "sub", "keep.txt")));
            Assert.IsFalse(File.Exists(Path.Combine(destination, "skip.log")));
        }

        [TestMethod]
        public void ZipFolderAndUnzipKeepTheFolderOfEachEntry()
        {
            string source = Path.Combine(_folder, "source");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "top");
            File.WriteAllText(Path.Combine(source, "sub", "a.txt"), "inside");

            string zip = Path.Combine(_folder, "archive.zip");
            // Both files are named a.txt in different folders. Reading both back separately after
            // unzipping shows that each entry keeps its folder path.
            CompressionUtil.ZipFolder(source, zip);
            string target = Path.Combine(_folder, "target");
            CompressionUtil.UnzipFile(zip, target);

            Assert.AreEqual("top", File.ReadAllText(Path.Combine(target, "a.txt")));
            Assert.AreEqual("inside", File.ReadAllText(Path.Combine(target, "sub", "a.txt")));
        }

        [TestMethod]
        public void HtmlIsTurnedIntoWellFormedXhtml()
        {
            // The conversion quotes the unquoted attribute, lowercases the tags, self-closes BR
            // and keeps the existing &amp; entity.
            string xhtml = HtmlUtil.GetXHtmlFromHtml("<P class=note>one<BR>two &amp; three</P>");

            Assert.AreEqual("<p class=\"note\">one<br />two &amp; three</p>", xhtml);
        }

        [TestMethod]
        public void ImagesShrinkToFitKeepingTheirAspectRatio()
        {
            byte[] original;
            // A blank 100×50 bitmap saved as PNG is the input.
            using (var bitmap = new Bitmap(100, 50))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                original = stream.ToArray();
            }

            // To fit 20×20 the image scales by min(20/100, 20/50) = 0.2, which gives 20×10.
            byte[] resized = ImageUtil.ResizeImageFromBytes(original, new Size(20, 20), ImageFormat.Png);

            using (var image = Image.FromStream(new MemoryStream(resized)))
            {
                Assert.AreEqual(new Size(20, 10), image.Size);
            }
        }

        [TestMethod]
        public void SmallHelpersFormatAndCheckText()
        {
            // Combine joins the parts with a single slash even though both sides carry one.
            Assert.AreEqual("http://host/api/Topic", UriUtil.Combine("http://host/api/", "/Topic"));
            // 1536 bytes is 1536/1024 = 1.5 kB. The expected text is built with string.Format so
            // that it uses the current culture's decimal separator.
            Assert.AreEqual(string.Format("{0:N2} kB", 1.5m), 1536L.ToFileSize());
            Assert.IsTrue(Sanitization.Validate("name; drop", Sanitization.Pattern.SqlMetaCharacters));
            // The "--" comment marker is replaced by one space.
            Assert.AreEqual("a b", Sanitization.Sanitize("a--b", Sanitization.Pattern.SqlComment, Sanitization.Replacement.Space));
        }

        [TestMethod]
        [Timeout(20000)]
        public void TestingThreadRunsQueuedActionsOnItsThread()
        {
            var thread = new TestingThread();
            // The action returns the id of whichever thread runs it, boxed as object, so it can
            // later be compared with the test thread's id.
            var action = new TestThreadAction(() => (object)System.Threading.Thread.CurrentThread.ManagedThreadId);
            thread.AddAction(action);
            thread.Start();
            thread.WaitForActions();
            // The cast chooses which constructor receives the lambda, whose body only throws.
            var failing = new TestThreadAction((TestThreadActionDelegate)(() => { throw new InvalidOperationException("failed"); }));
            thread.AddAction(failing);
            // The queue is awaited a second time. The test then expects the failure to be stored
            // on the action rather than thrown here.
            thread.WaitForActions();
            thread.Abort();

            Assert.IsInstanceOfType(failing.Exception, typeof(InvalidOperationException));

            Assert.IsTrue(action.IsComplete);
            Assert.AreNotEqual(System.Threading.Thread.CurrentThread.ManagedThreadId, action.Result);
            // Checks that AssertExceptionThrown passes when the lambda throws the expected type.
            MsTestHelper.AssertExceptionThrown<ArgumentException>(() => { throw new ArgumentException(); });
        }

        /// <summary>
        /// The attribute names the property holding the fault detail. CreateFaultException turns it
        /// into a FaultException&lt;List&lt;int&gt;&gt;.
        /// </summary>
        [FaultProvidingException("FaultDetail")]
        private class DetailedException : Exception
        {
            public DetailedException() : base("detailed") { }
            public List<int> FaultDetail { get; set; }
        }

        [TestMethod]
        public void MarkedExceptionsBecomeTypedFaults()
        {
            var typed = CustomFaultErrorBehavior.CreateFaultException(new DetailedException { FaultDetail = new List<int> { 7 } });
            // FaultDetail is left null here, and the test expects the fault to carry an empty list
            // rather than null.
            var empty = CustomFaultErrorBehavior.CreateFaultException(new DetailedException());
            // An exception type without the attribute becomes a plain FaultException that keeps
            // the message.
            var untyped = CustomFaultErrorBehavior.CreateFaultException(new InvalidOperationException("plain"));

            Assert.AreEqual(7, ((FaultException<List<int>>)typed).Detail.Single());
            Assert.AreEqual(0, ((FaultException<List<int>>)empty).Detail.Count);
            Assert.AreEqual("plain", untyped.Message);
            Assert.AreEqual(typeof(FaultException), untyped.GetType());
        }
    }
}
