/*
 * Runs the ObjectCommon service against a SampleLibrary that is opened for each test and disposed
 * at its end. Each test logs in to get an application context, asks that context for service
 * instances and asserts on what they return. The tests cover five areas: creating objects from a
 * template, then versioning, duplicating and deleting them; moving the seeded objects 8, 9 and 10,
 * changing their release states and looking them up; combining search criteria; tying locks to
 * sessions; and following relations, history, replacement and XML round trips. Services taken from
 * one context share its login, and each LoggedIn call opens a session of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belbedor.API;
using Belbedor.API.Dto;
using Belbedor.API.Exceptions;
using Belbedor.API.Services;
using Belbedor.Framework.TestHelpers;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Belbedor.Tests.Api
{
    [TestClass]
    public class ObjectCommonTests
    {
        [TestMethod]
        public void ObjectsAreCreatedFromTemplatesVersionedDuplicatedAndDeleted()
        {
            using (var library = new SampleLibrary())
            {
                // Seeds variable 70 so the template can carry an assignment of it; the chapter
                // made from the template must then show the same value, "Gadget".
                library.AddRow("Variable", 70, "Name", "Product", "VariableType", "0");
                var context = library.LoggedIn();
                var objects = context.GetServiceInstance<ObjectCommon>();
                var variables = context.GetServiceInstance<Belbedor.API.Services.Variable>();
                // The template is a topic in folder 2 with IsTemplate set. Its PrintHeading
                // "Chapter" and its variable assignment are what an object created from it has to
                // take over.
                var template = context.GetServiceInstance<Belbedor.API.Services.Topic>().Create(new Belbedor.API.Dto.Topic { Description = "Chapter template", FolderId = 2, IsTemplate = true, PrintHeading = "Chapter" });
                variables.Assign(new VariableAssignment { ObjectId = template.ObjectId, VariableId = 70, Value = "Gadget" });

                // Creating from the template records the template as BasedOnId and copies both the
                // print heading and the variable value, as the next three asserts check.
                ObjectBrief chapter = objects.Create(ObjectType.Topic, "Chapter", template.ObjectId, 2);
                Assert.AreEqual(template.ObjectId, chapter.BasedOnId);
                Assert.AreEqual("Chapter", context.GetServiceInstance<Belbedor.API.Services.Topic>().Get(chapter.ObjectId).PrintHeading);
                Assert.AreEqual("Gadget", variables.GetAssignments(chapter.ObjectId).Single().Value);
                // The topic template list holds exactly this one template, and
                // GetTemplatesForObject finds the same template starting from the derived chapter.
                Assert.AreEqual(template.ObjectId, objects.GetTemplates(ObjectType.Topic, true).Single().ObjectId);
                Assert.AreEqual(template.ObjectId, objects.GetTemplatesForObject(chapter.ObjectId).Single().ObjectId);
                // Applying template id 0 detaches the chapter, so its BasedOnId reads 0
                // afterwards.
                objects.ApplyTemplate(chapter.ObjectId, 0);
                Assert.AreEqual(0, objects.GetObjectBrief(chapter.ObjectId).BasedOnId);
                // Only the local brief's description is changed; UpdateObjectBrief has to store it
                // and return the stored value.
                chapter.Description = "First chapter";
                Assert.AreEqual("First chapter", objects.UpdateObjectBrief(chapter).Description);

                // The first CreateVersion on the chapter yields version 2, and SetActiveVersion
                // returns the brief of the version it activated.
                ObjectBrief version = objects.CreateVersion(chapter.ObjectId);
                Assert.AreEqual(2, version.Version);
                Assert.AreEqual(version.ObjectId, objects.SetActiveVersion(version.ObjectId).ObjectId);
                // Duplicate gives the copy a new object id and prefixes the description with "Copy
                // of ", so "First chapter" becomes "Copy of First chapter".
                ObjectBrief copy = objects.Duplicate(chapter.ObjectId);
                Assert.AreNotEqual(chapter.ObjectId, copy.ObjectId);
                Assert.AreEqual("Copy of First chapter", copy.Description);

                // Delete and DeleteMultiple both remove objects, so CheckExists turns false for
                // each one. Deleting the version leaves the chapter in place as a topic.
                objects.Delete(copy.ObjectId);
                objects.DeleteMultiple(new List<int> { version.ObjectId });
                Assert.IsFalse(objects.CheckExists(copy.ObjectId));
                Assert.IsFalse(objects.CheckExists(version.ObjectId));
                Assert.IsTrue(objects.CheckExistsWithObjectType(chapter.ObjectId, ObjectType.Topic));
            }
        }

        [TestMethod]
        public void ObjectsAreMovedChangedInStateAndFoundByIdAndGuid()
        {
            using (var library = new SampleLibrary())
            {
                var context = library.LoggedIn();
                var objects = context.GetServiceInstance<ObjectCommon>();
                // A new folder named Archive under the root starts empty, so the folder listings
                // below contain only the three objects moved into it.
                int folder = context.GetServiceInstance<Belbedor.API.Services.Folder>().Create(API.Constants.RootFolderId, "Archive").FolderId;

                // Move returns the moved object's brief, and MoveMultiple returns one brief per
                // id, here 2.
                Assert.AreEqual(folder, objects.Move(8, folder).FolderId);
                Assert.AreEqual(2, objects.MoveMultiple(new List<int> { 9, 10 }, folder).Count);
                // Object 8 gets release state 5 on its own, while objects 9 and 10 get state 7 in
                // a single call.
                objects.ChangeReleaseState(8, 5);
                objects.ChangeReleaseStateMultiple(new List<int> { 9, 10 }, 7);
                ObjectBrief brief = objects.GetObjectBrief(8);

                Assert.AreEqual(5, brief.ReleaseStateId);
                Assert.AreEqual(7, objects.GetObjectBrief(10).ReleaseStateId);
                Assert.AreEqual(8, objects.GetObjectBriefByGuid(brief.Guid).ObjectId);
                // GetObjectBriefs returns the briefs for 8 and 9 in that order.
                CollectionAssert.AreEqual(new[] { 8, 9 }, objects.GetObjectBriefs(new List<int> { 8, 9 }).Select(b => b.ObjectId).ToList());
                // Sorting by description descending gives 10, 8, 9 and ascending gives 9, 8, 10,
                // which is the exact reverse.
                CollectionAssert.AreEqual(new[] { 10, 8, 9 }, objects.GetObjectsInFolder(folder, ObjectListSort.Description, SortDirection.Descending).Select(b => b.ObjectId).ToList());
                CollectionAssert.AreEqual(new[] { 9, 8, 10 }, objects.GetObjectsInFolder(folder, ObjectListSort.Description, SortDirection.Ascending).Select(b => b.ObjectId).ToList());
                // An unknown guid and an unknown id both raise IdentifierException rather than
                // returning nothing.
                MsTestHelper.AssertExceptionThrown<IdentifierException>(() => objects.GetIdForGuid(Guid.NewGuid()));
                MsTestHelper.AssertExceptionThrown<IdentifierException>(() => objects.GetObjectBrief(999));
            }
        }

        [TestMethod]
        public void SearchCombinesItsCriteria()
        {
            using (var library = new SampleLibrary())
            {
                var objects = library.LoggedIn().GetServiceInstance<ObjectCommon>();
                // Shorthand that builds one criterion from a field and a value; every value,
                // numbers included, is passed as a string.
                Func<ObjectSearchField, string, ObjectSearchCriteria> c = (field, value) => new ObjectSearchCriteria { Field = field, Value = value };

                // The three criteria are applied together: description "product", type Topic and
                // folder 2 select objects 8 and 9, sorted by id ascending.
                var found = objects.Search(new List<ObjectSearchCriteria> { c(ObjectSearchField.Description, "product"), c(ObjectSearchField.ObjectType, "Topic"), c(ObjectSearchField.FolderId, "2") }, ObjectListSort.ObjectId, SortDirection.Ascending);
                // A ContainingText criterion on its own selects only object 10 for "release
                // notes".
                var text = objects.Search(new List<ObjectSearchCriteria> { c(ObjectSearchField.ContainingText, "release notes") }, ObjectListSort.ObjectId, SortDirection.Ascending);

                CollectionAssert.AreEqual(new[] { 8, 9 }, found.Select(b => b.ObjectId).ToList());
                CollectionAssert.AreEqual(new[] { 10 }, text.Select(b => b.ObjectId).ToList());
                // A folder id that is not a number is refused with ValidationException.
                MsTestHelper.AssertExceptionThrown<ValidationException>(() => objects.Search(new List<ObjectSearchCriteria> { c(ObjectSearchField.FolderId, "two") }, ObjectListSort.ObjectId, SortDirection.Ascending));
            }
        }

        [TestMethod]
        public void LocksBelongToTheSessionThatTookThem()
        {
            using (var library = new SampleLibrary())
            {
                // Both contexts log in as admin, so the lock checks can tell owners apart only by
                // session, not by user.
                var mine = library.LoggedIn().GetServiceInstance<ObjectCommon>();
                var other = library.LoggedIn().GetServiceInstance<ObjectCommon>();

                mine.Lock(8);
                Assert.IsTrue(mine.GetLockInformation(8).IsCurrentSession);
                // The other session sees the holder's user name but IsCurrentSession false, and it
                // cannot take the lock itself.
                Assert.AreEqual("admin", other.GetLockInformation(8).UserName);
                Assert.IsFalse(other.GetLockInformation(8).IsCurrentSession);
                MsTestHelper.AssertExceptionThrown<LockException>(() => other.Lock(8));
                // Locking an id that does not exist raises UnexpectedException.
                MsTestHelper.AssertExceptionThrown<UnexpectedException>(() => mine.Lock(999));
                // Unlock from the other session releases the lock, after which GetLockInformation
                // returns null.
                other.Unlock(8);
                Assert.IsNull(other.GetLockInformation(8));
                // Now the other session holds 8, so a move of 9 and then 8 by the first session
                // can lock 9 but then fails on 8.
                other.Lock(8);
                // Locks taken for a call on several objects are given back when a later one is held.
                MsTestHelper.AssertExceptionThrown<LockException>(() => mine.MoveMultiple(new List<int> { 9, 8 }, 1));
                Assert.IsNull(other.GetLockInformation(9));
            }
        }

        [TestMethod]
        public void RelationsHistoryReplaceAndXmlFollowTheObjects()
        {
            using (var library = new SampleLibrary())
            {
                var context = library.LoggedIn();
                var objects = context.GetServiceInstance<ObjectCommon>();
                var topics = context.GetServiceInstance<Belbedor.API.Services.Topic>();
                // Saving topic 9's text with a tref to id 8 creates the Uses/UsedBy relation
                // between the two topics that is checked below.
                topics.SaveTopicTextFromXml(9, "<topic><p id=\"1\"><tref id=\"8\" /></p></topic>");
                // Updating topic 8's PrintHeading writes its one history entry, whose XML then
                // contains "Changed".
                var topic = topics.Get(8);
                topic.PrintHeading = "Changed";
                topics.Update(topic);

                Assert.AreEqual(8, objects.GetRelated(9, ObjectRelationship.Uses).Single().ObjectId);
                Assert.AreEqual(9, objects.GetRelated(8, ObjectRelationship.UsedBy).Single().ObjectId);
                var history = objects.GetHistory(8, false);
                Assert.AreEqual(1, history.Count);
                StringAssert.Contains(objects.GetXmlFromHistory(8, history[0].ModifiedId), "Changed");
                // The XML of object 10 is kept so it can be edited and saved back at the end of
                // the test.
                string xml = objects.GetXml(10);
                StringAssert.Contains(xml, "Release notes");

                // Replace(8, 10) repoints topic 9's reference from 8 to 10 and removes object 8.
                // Object 10, now used by 9, can no longer be deleted, and Delete throws
                // OperationException.
                objects.Replace(8, 10);
                Assert.AreEqual(10, objects.GetRelated(9, ObjectRelationship.Uses).Single().ObjectId);
                Assert.IsFalse(objects.CheckExists(8));
                MsTestHelper.AssertExceptionThrown<OperationException>(() => objects.Delete(10));

                // Saving the edited XML changes object 10's stored description, so "Release notes"
                // becomes "Notes".
                objects.SaveXml(xml.Replace("Release notes", "Notes"), false, false);
                Assert.AreEqual("Notes", objects.GetObjectBrief(10).Description);
            }
        }
    }
}
