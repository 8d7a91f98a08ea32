/*
 * Tests UpdateStatusWaitApprove, which moves a task to status 1005 and writes a process log row;
 * for NA and inspection tasks it also mails addresses tied to the insurer. Submit runs the call
 * inside AspNetHost with an HttpContext and returns the response text, which the tests search for
 * JSON fragments. Mailbox shows what was mailed to each address. Logged reads a task's
 * TaskProcessLog statuses in insert order. The last test calls the task and cargo log writers
 * directly to show which statuses they refuse.
 */
using System;
using System.Linq;
using AspNetStandIn;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using MideFen.DataAccess;
using MideFen.DataAccess.Entity;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class TaskProcessLogicTests
    {
        private static string Submit(string accId, string taskId, string taskTypeId)
        {
            // The lambda takes the ids from args, in the order accId, taskId, taskTypeId given
            // after it, and the "th" language sets the Thai response message.
            return AspNetHost.Run((context, args) => new TaskConsumerLogic("th").UpdateStatusWaitApprove(new APIUpdateStatusWaitApproveRequest { AccId = args[0], TaskId = args[1], TaskTypeId = args[2], Latitude = "13.75" }, context), accId, taskId, taskTypeId);
        }

        private static int[] Logged(string taskId)
        {
            return new MyContext().Set<TaskProcessLog>().Where(t => t.TaskId == taskId).OrderBy(t => t.Id).Select(t => t.TaskProcessId).ToArray();
        }

        [Fact]
        public void SubmittedNaIsLoggedAndMailedToEachAddressOfTheInsurersEmailConfig()
        {
            var accId = TestData.NewAccount();
            var insId = TaskData.NewInsurer();
            string to1 = TestData.Unique("na1-") + "@insurer.test", to2 = TestData.Unique("na2-") + "@insurer.test";
            // One config row, keyed by insurer and task type NA, holds both addresses separated by
            // ";". Each address must get its own mail.
            var saved = new EmailConfigLogic().SaveEmailConfig(new[] { new EmailConfig { InsId = insId, TaskTypeId = "NA", Emailconfig = to1 + ";" + to2, IsActive = true } }.ToList(), "test");
            Assert.True(saved.Result, saved.Message);
            var taskId = new TaskConsumerLogic().AddTaskNa(new APIAddTaskNaRequest { AccId = accId, CarId = TaskData.NewCar(accId, "4กข", "4444", insId) }).Result.TaskId;

            var result = Submit(accId, taskId, "NA");

            Assert.Contains("\"StatusCode\":\"200\",\"Message\":\"ได้รับข้อมูลแล้ว\"", result);
            Assert.Equal(new[] { 1005 }, Logged(taskId));
            // The mail to the first address links to the task through a path containing "/task/"
            // and the task id.
            Assert.Contains("/task/" + taskId, Mailbox.MessagesTo(to1).Single());
            Assert.Single(Mailbox.MessagesTo(to2));
        }

        [Theory]
        [InlineData("ABC1234", "dept")]
        [InlineData("QQ", "fallback")]
        public void SubmittedInspectionJoinsTheListAndMailsTheDepartmentOfItsRef2PrefixElse999(string ref2, string mailed)
        {
            var accId = TestData.NewAccount();
            var insId = TaskData.NewInsurer();
            var to = new[] { "dept", "fallback" }.ToDictionary(d => d, d => TestData.Unique(d + "-") + "@surveyor.test");
            var surveyor = new SurveyorContext();
            // The company gets its comId on this save, and the departments need that id.
            var company = surveyor.Companies.Add(new Company { insId = insId });
            surveyor.SaveChanges();
            surveyor.Departments.Add(new Department { comId = company.comId, prefixCode = "ABC", Email = to["dept"] });
            // Department "999" is the catch-all for an inspection whose Ref2 prefix matches no
            // department.
            surveyor.Departments.Add(new Department { comId = company.comId, prefixCode = "999", Email = to["fallback"] });
            surveyor.SaveChanges();
            // Ref2 "ABC1234" matches the ABC department, while "QQ" matches none and falls through
            // to 999.
            var taskId = new TaskConsumerLogic().AddTaskInspection(new APIAddTaskInspectionRequest { AccId = accId, PolicyInsId = insId, CarRegisFront = "5กข", CarRegisBack = "5", Ref2 = ref2 }).Result.TaskId;

            var result = Submit(accId, taskId, "ISP");

            Assert.Contains("\"StatusCode\":\"200\"", result);
            Assert.Equal(new[] { taskId + " 1005" }, new TaskConsumerLogic().GetTasks(new APITaskSearch { AccId = accId }).Result.Tasks.Select(t => t.TaskId + " " + t.TaskProcessId));
            Assert.Equal(new[] { 1005 }, Logged(taskId));
            // The mail names the car by its front and back registration, joined by a space.
            Assert.Contains("5กข 5", Mailbox.MessagesTo(to[mailed]).Single());
            Assert.Empty(Mailbox.MessagesTo(to.Single(a => a.Key != mailed).Value));
        }

        [Fact]
        public void SubmittedCargoIsLoggedInTheCargoLogAndAnUnknownTypeIsNotFound()
        {
            var accId = TestData.NewAccount();
            var taskId = TaskCargoTests.AddCargo(accId);

            // The context is null here, and "en" gives the English message.
            var result = new TaskConsumerLogic("en").UpdateStatusWaitApprove(new APIUpdateStatusWaitApproveRequest { AccId = accId, TaskId = taskId, TaskTypeId = "CARGO" }, null);

            Assert.Equal(new[] { "200", "Your claim has been received" }, new[] { result.StatusCode, result.Message });
            // A cargo task keeps its status in TaskCargo and logs to TaskCargoProcessLog rather
            // than TaskProcessLog.
            Assert.Equal(1005, new MyContext().Set<TaskCargo>().Single(t => t.TaskId == taskId).TaskProcessId);
            Assert.Equal(new[] { 1005 }, new MyContext().Set<TaskCargoProcessLog>().Where(t => t.TaskId == taskId).Select(t => t.TaskProcessId).ToArray());
            // A task type outside NA, ISP and CARGO returns 404.
            Assert.Equal("404", new TaskConsumerLogic().UpdateStatusWaitApprove(new APIUpdateStatusWaitApproveRequest { AccId = accId, TaskId = taskId, TaskTypeId = "BOAT" }, null).StatusCode);
        }

        [Fact]
        public void ProcessLogRefusesTheSameStatusTwiceInARowNotCountingCalls()
        {
            var taskId = TestData.Unique("T");
            var logic = new TaskProcessLogic();
            Func<int, BaseResult<bool>> log = s => logic.CreateTaskProcessLog(new TaskProcessLog { TaskId = taskId, TaskProcessId = s, CreateDate = DateTime.Now });
            Func<int, BaseResult<bool>> cargoLog = s => new TaskCargoProcessLogic().CreateTaskCargoProcessLog(new TaskCargoProcessLog { TaskId = taskId, TaskProcessId = s, CreateDate = DateTime.Now });

            // The third call, 1005 after 1020, is refused. The cargo log is kept apart, so its
            // first 1005 succeeds although the task log already holds 1005, and its second is
            // refused.
            var results = new[] { log(1005), log(1020), log(1005), log(1014), cargoLog(1005), cargoLog(1005) };

            Assert.Equal(new[] { "True200", "True200", "False400", "True200", "True200", "False400" }, results.Select(r => r.Result + r.StatusCode));
            // Refused calls write no row, so only the three accepted statuses are logged.
            Assert.Equal(new[] { 1005, 1020, 1014 }, Logged(taskId));
        }
    }
}
