/*
 * Exercises the inspection-task paths of TaskConsumerLogic against the shared database, each test
 * starting from a fresh account made by TestData. The first test chains add, update and detail on
 * one TaskId and makes every call before any assert, so the first failing assert names the
 * earliest step that failed. A failed add leaves TaskId null through the null-conditional, and the
 * later calls still run. The other tests cover the Quavemex and SharePoint variants sharing one
 * AppId, and how a status written straight into the database is named per language.
 */
using System;
using System.Linq;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class TaskInspectionTests
    {
        [Fact]
        public void AddThenUpdateInspectionAndReadTheDetail()
        {
            var accId = TestData.NewAccount();

            var added = new TaskConsumerLogic().AddTaskInspection(new APIAddTaskInspectionRequest { AccId = accId, PolicyInsId = "IN0066", CarRegisBack = "11", Ref2 = "AB" });
            // The update changes CarRegisBack from 11 to 12, adds CarMile and replaces Ref2 "AB"
            // with "XYZ42", so the detail read can only pass if these values were stored.
            var updated = new TaskConsumerLogic().UpdateTaskInspection(new APIUpdateTaskInspectionRequest { AccId = accId, TaskId = added.Result?.TaskId, PolicyInsId = "IN0066", CarRegisBack = "12", CarMile = "200", Ref2 = "XYZ42" });
            var detail = new TaskConsumerLogic().GetTaskInspectionDetail(accId, added.Result?.TaskId);

            Assert.True(added.StatusCode == "200", added.SystemErrorMessage);
            // The id must be "ISP", today's date as yyMMdd, and exactly four more digits.
            Assert.Matches("^ISP" + DateTime.Now.ToString("yyMMdd") + @"\d{4}$", added.Result.TaskId);
            Assert.True(updated.StatusCode == "200", updated.SystemErrorMessage);
            Assert.True(detail.StatusCode == "200", detail.SystemErrorMessage);
            Assert.Equal(new[] { "12", "200", "XYZ42", "IN0066" }, new[] { detail.Result.CarRegisBack, detail.Result.CarMile, detail.Result.Ref2, detail.Result.PolicyInsurer.InsurerId });
            // PrefixRef2 comes from the updated Ref2: "XYZ42" gives "XYZ", not the prefix of the
            // added "AB".
            Assert.Equal("XYZ", new TaskConsumerLogic().GetTaskById(added.Result.TaskId).PrefixRef2);
        }

        [Fact]
        public void QuavemexAndSharePointVariantsAddAndUpdateWithTheAppId()
        {
            var accId = TestData.NewAccount();
            var appId = Guid.NewGuid();

            var quavemex = new TaskConsumerLogic().AddTaskInspectionQuavemex(new APIAddTaskInspectionQuavemexRequest { AccId = accId, Ref2 = "QVX1", AppId = appId.ToString() });
            var sharePoint = new TaskConsumerLogic().AddTaskInspectionSharePoint(new APIAddTaskInspectionSharePointRequest { AccId = accId, Ref2 = "SHP1" });
            // Each update is applied to the task the other variant added, so each update method is
            // shown to work on a task it did not create.
            var results = new[] { quavemex.StatusCode, sharePoint.StatusCode,
                new TaskConsumerLogic().UpdateTaskInspectionSharePoint(new APIUpdateTaskInspectionSharePointRequest { AccId = accId, TaskId = quavemex.Result?.TaskId, Ref2 = "SHP2", AppId = appId.ToString() }).StatusCode,
                new TaskConsumerLogic().UpdateTaskInspectionQuavemex(new APIUpdateTaskInspectionQuavemexRequest { AccId = accId, TaskId = sharePoint.Result?.TaskId, Ref2 = "QVX2", AppId = appId.ToString() }).StatusCode };

            Assert.Equal(new[] { "200", "200", "200", "200" }, results);
            // The SharePoint task was added without an AppId, so it is found here only if the
            // update stored the AppId on it.
            var tasks = new MyContext().Set<Task>().Where(t => t.AppId == appId).OrderBy(t => t.Ref2).ToList();
            // Ordering by Ref2 puts "QVX2" on the SharePoint-added task before "SHP2" on the
            // Quavemex-added one, and each prefix follows its latest Ref2.
            Assert.Equal(new[] { sharePoint.Result.TaskId + " QVX", quavemex.Result.TaskId + " SHP" }, tasks.Select(t => t.TaskId + " " + t.PrefixRef2));
        }

        [Fact]
        public void InspectionShowsPreApproveUnderTheWaitingName()
        {
            var accId = TestData.NewAccount();
            var taskId = new TaskConsumerLogic().AddTaskInspection(new APIAddTaskInspectionRequest { AccId = accId, PolicyInsId = "IN0066" }).Result.TaskId;
            var context = new MyContext();
            // The status is set directly through MyContext, skipping the logic, so only the name
            // lookup is under test.
            context.Set<Task>().Single(t => t.TaskId == taskId).TaskProcessId = TaskConsumerLogic.StatusPreApprove;
            context.SaveChanges();

            // The constructor argument picks the language of TaskProcessName: "th" gives the Thai
            // name and "en" the English one.
            var th = new TaskConsumerLogic("th").GetTaskInspectionDetail(accId, taskId).Result.TaskProcess;
            var en = new TaskConsumerLogic("en").GetTaskInspectionDetail(accId, taskId).Result.TaskProcess;
            var listed = new TaskConsumerLogic("th").GetTasks(new APITaskSearch { AccId = accId }).Result.Tasks.Single();

            // StatusPreApprove is 1014, and both the detail and the list show it under the same
            // waiting-for-approval name.
            Assert.Equal(new[] { "1014", "รออนุมัติ", "Waiting for approval", "1014", "รออนุมัติ" }, new[] { th.TaskProcessId, th.TaskProcessName, en.TaskProcessName, listed.TaskProcessId, listed.TaskProcessName });
        }
    }
}
