/*
 * Tests the SyncHeadings plugin against a fresh SampleLibrary copy: registering its context-menu
 * entry, the SyncHeadings class that fills topic headings, and the SyncHeadingsForm dialog, whose
 * private buttons are clicked directly. Click builds the event arguments for selected topics as
 * the administrator. ReadBack logs in again in a new context to see what was saved. Field reads
 * private instance fields by name through reflection, so renaming a control breaks these tests
 * only at run time. Dialog tests show the form, pump messages with Application.DoEvents and use a
 * WinForms timer to close any other window that opens.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Belbedor.API;
using Belbedor.Tests.Api;
using BelbedorExtensibility;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using SyncHeadings;
using Settings = SyncHeadings.Properties.Settings;

namespace Belbedor.Tests.Plugin
{
    [TestClass]
    public class SyncHeadingsTests
    {
        private static BelbedorEventArgs Click(SampleLibrary library, params int[] topicIds)
        {
            return new BelbedorEventArgs
            {
                Username = "admin",
                Password = "admin",
                LibraryName = SampleLibrary.Alias,
                LibraryPath = library.FilePath,
                SelectedObjectIDs = topicIds.ToList()
            };
        }

        /// <summary>
        /// Each call builds a new logged-in context, so it reads what the plugin stored, not
        /// anything cached in an earlier context.
        /// </summary>
        private static Belbedor.API.Dto.Topic ReadBack(SampleLibrary library, int topicId)
        {
            return library.LoggedIn().GetServiceInstance<Belbedor.API.Services.Topic>().Get(topicId);
        }

        private static T Field<T>(object owner, string name)
        {
            // If no field has that name, GetField returns null and the following GetValue call
            // throws.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        [TestMethod]
        public void TheHostRegistersThePluginsContextMenuEntry()
        {
            var proxy = new AitApplicationProxy();

            // PluginManager is found by name in the plugin's assembly and built with the proxy, as
            // the host would build it. The constructor should add exactly one context-menu entry.
            Activator.CreateInstance(typeof(Config).Assembly.GetType("SyncHeadings.PluginManager"), proxy);

            ContextMenuAddArgs entry = proxy.ContextMenuEntries.Single();
            Assert.AreEqual("Synchronize Headings", entry.PluginName);
            CollectionAssert.AreEqual(new[] { ObjectType.SoftContentItem }, entry.SelectedObjectsTypes);
            Assert.IsNotNull(entry.OnClick);
        }

        [TestMethod]
        public void SynchronizeFillsEmptyHeadingsAndKeepsFilledOnes()
        {
            using (var library = new SampleLibrary())
            {
                var sync = new SyncHeadings.SyncHeadings(Click(library, 8, 10), true);

                // Overwrite is false, so empty headings are filled. Print and Web of topic 8 get
                // "Installing the product", and Help, which was not requested, stays empty.
                Assert.IsTrue(sync.Synchronize(8, HeadingType.Print | HeadingType.Web, false));
                Assert.IsTrue(sync.Synchronize(10, HeadingType.Print | HeadingType.Help | HeadingType.Web, false));

                Belbedor.API.Dto.Topic filled = ReadBack(library, 8);
                Assert.AreEqual("Installing the product", filled.PrintHeading);
                Assert.AreEqual("Installing the product", filled.WebHeading);
                Assert.IsTrue(string.IsNullOrEmpty(filled.HelpHeading));
                // Topic 10 already had a Print heading, and with overwrite false it keeps "What is
                // new".
                Assert.AreEqual("What is new", ReadBack(library, 10).PrintHeading);

                // Asking for Help with overwrite true sets only Help to "Release notes" and leaves
                // Print unchanged.
                Assert.IsTrue(sync.Synchronize(10, HeadingType.Help, true));
                Assert.AreEqual("Release notes", ReadBack(library, 10).HelpHeading);
                Assert.AreEqual("What is new", ReadBack(library, 10).PrintHeading);
                // The log sits beside the plugin assembly, named "syncheadings_" plus today's
                // date. Only lines containing "|admin|10|" are kept, so entries about other topics
                // cannot satisfy the checks.
                string log = File.ReadAllLines(Path.Combine(Path.GetDirectoryName(typeof(Config).Assembly.Location), "syncheadings_" + DateTime.Today.ToString("yyyy-MM-dd") + ".log"))
                    .Where(line => line.Contains("|admin|10|")).Aggregate(string.Empty, (all, line) => all + line + "\n");
                StringAssert.Contains(log, "Non empty Print heading = 'What is new'");
                StringAssert.Contains(log, "ObjectUpdate|admin|10|Release notes|Help");
            }
        }

        [TestMethod]
        public void ATemplateIsNotSavedAndAFailedLoginUpdatesNothing()
        {
            using (var library = new SampleLibrary())
            {
                var topics = library.LoggedIn().GetServiceInstance<Belbedor.API.Services.Topic>();
                // Creates a template topic in folder 2. Synchronize still returns true for it, but
                // no heading is stored.
                int templateId = topics.Create(new Belbedor.API.Dto.Topic { Description = "Template", FolderId = 2, IsTemplate = true, ObjectType = Belbedor.API.Dto.ObjectType.Topic }).ObjectId;
                var args = Click(library, 9, templateId);

                Assert.IsTrue(new SyncHeadings.SyncHeadings(args, true).Synchronize(templateId, HeadingType.Print, false));
                Assert.IsTrue(string.IsNullOrEmpty(ReadBack(library, templateId).PrintHeading));
                args.Password = "wrong";
                // With a wrong password, Synchronize returns false and topic 9 keeps its empty
                // heading.
                Assert.IsFalse(new SyncHeadings.SyncHeadings(args, false).Synchronize(9, HeadingType.Print, false));
                Assert.IsTrue(string.IsNullOrEmpty(ReadBack(library, 9).PrintHeading));
            }
        }

        [TestMethod]
        public void CancelInTheDialogLeavesTheTopics()
        {
            using (var library = new SampleLibrary())
            using (var form = new SyncHeadingsForm(Click(library, 8, 9), new Config()))
            {
                form.Show();
                // Pumping messages lets the shown form finish loading before the button is
                // clicked.
                Application.DoEvents();

                // Cancel closes with DialogResult.Cancel, and topic 8 keeps its empty Print
                // heading.
                Field<Button>(form, "btnCancel").PerformClick();
                Application.DoEvents();

                Assert.AreEqual(DialogResult.Cancel, form.DialogResult);
                Assert.IsTrue(string.IsNullOrEmpty(ReadBack(library, 8).PrintHeading));
            }
        }

        [TestMethod]
        public void AFailedSyncIsShownAndTheDialogStaysUsable()
        {
            using (var library = new SampleLibrary())
            {
                var args = Click(library, 8);
                // Without a library name the sync cannot succeed, which brings up the error
                // window.
                args.LibraryName = null;
                using (var form = new SyncHeadingsForm(args, new Config()))
                {
                    form.Show();
                    Application.DoEvents();
                    string shown = null;
                    // A WinForms timer ticks on the UI thread while messages are pumped. It
                    // records the title of any other open form and closes it.
                    var closeMessage = new Timer { Interval = 100 };
                    closeMessage.Tick += (sender, e) =>
                    {
                        foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                        {
                            shown = open.Text;
                            open.Close();
                        }
                    };
                    closeMessage.Start();
                    Field<Button>(form, "btnSync").PerformClick();
                    // Pumps for at most 500 × 10 ms, about five seconds, or until a window has
                    // been seen.
                    for (int i = 0; i < 500 && shown == null; i++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(10);
                    }
                    closeMessage.Stop();

                    // The error window's title must match the form's errorDialogTitle. The Sync
                    // button is enabled again and DialogResult stays None, so the dialog remains
                    // open.
                    Assert.AreEqual(Field<string>(form, "errorDialogTitle"), shown);
                    Assert.IsTrue(Field<Button>(form, "btnSync").Enabled);
                    Assert.AreEqual(DialogResult.None, form.DialogResult);
                }
            }
        }

        [TestMethod]
        public void SaveSettingsKeepsTheCheckBoxesForTheNextDialog()
        {
            using (var library = new SampleLibrary())
            {
                try
                {
                    using (var form = new SyncHeadingsForm(Click(library, 8), new Config()))
                    {
                        form.Show();
                        Application.DoEvents();
                        Field<CheckBox>(form, "chkHelp").Checked = false;
                        Field<CheckBox>(form, "chkOverwrite").Checked = true;
                        // If saving opens a message box, the timer closes it from within that
                        // box's message loop, so PerformClick can return.
                        var closeMessage = new Timer { Interval = 100 };
                        closeMessage.Tick += (sender, e) =>
                        {
                            foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                            {
                                open.Close();
                            }
                        };
                        closeMessage.Start();
                        Field<Button>(form, "btnSaveSettings").PerformClick();
                        closeMessage.Stop();
                    }
                    // Reload rereads the stored settings, so the next form sees what was saved,
                    // not only the values in memory.
                    Settings.Default.Reload();

                    using (var next = new SyncHeadingsForm(Click(library, 8), new Config()))
                    {
                        next.Show();
                        Application.DoEvents();
                        Assert.IsFalse(Field<CheckBox>(next, "chkHelp").Checked);
                        Assert.IsTrue(Field<CheckBox>(next, "chkOverwrite").Checked);
                        // Print was not touched and keeps its checked state.
                        Assert.IsTrue(Field<CheckBox>(next, "chkPrint").Checked);
                    }
                }
                finally
                {
                    // Reset returns the settings to their defaults, so later tests and runs start
                    // from the same checkboxes.
                    Settings.Default.Reset();
                }
            }
        }
    }
}
