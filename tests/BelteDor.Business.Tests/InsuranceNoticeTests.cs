/*
 * Tests the two notice-issuing methods reached through K4K.Logic. For a K4K task, a manual request
 * stores a new "K4K-" notice on the task together with the requester and marks it as sent to the
 * insurer. For a non-accident task made by AddTaskNa, the K4K method answers "502" and leaves the
 * task untouched, and the non-accident method then stores an "NA-" notice.
 */
using System.Linq;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using Xunit;

namespace BelteDor.Business.Tests
{
    // Task ids come from one counter that two callers at once can read alike (GenerateID), so the
    // tests run one at a time (TestData.cs).
    public class InsuranceNoticeTests
    {
        /// <summary>
        /// Each call reloads the task through a new context, so the asserts see what was saved
        /// rather than an entity cached earlier.
        /// </summary>
        private static Task Task(string taskId)
        {
            return new MyContext().Set<Task>().Single(t => t.TaskId == taskId);
        }

        [Fact]
        public void ANoticeAskedByHandIsStoredOnTheK4KTask()
        {
            var taskId = K4K.TaskOf(K4K.Pair(K4K.Insurer(TestData.Unique("k4k-") + "@ins.test"), true)[0]);
            // The earlier notice code is kept to prove that the request replaced it with a new
            // number.
            var before = Task(taskId).NoticeCode;

            var notice = K4K.Logic().SendInsuranceNoticeAndSaveNoticeCodeNoticeDate(taskId, "officer");

            Assert.True(notice.StatusCode == "200", notice.SystemErrorMessage);
            Assert.StartsWith("K4K-", notice.Result.NoticeNumber);
            Assert.NotEqual(before, notice.Result.NoticeNumber);
            var task = Task(taskId);
            Assert.Equal(notice.Result.NoticeNumber, task.NoticeCode);
            Assert.Equal("officer", task.NoticeCodeBy);
            Assert.True(task.IsSendInsurance);
        }

        [Fact]
        public void ANonAccidentTaskGetsItsNoticeFromTheNaServiceAndNoneFromTheK4KOne()
        {
            var party = K4K.Party(K4K.Spot());
            var taskId = new TaskConsumerLogic(new MyContext()).AddTaskNa(new APIAddTaskNaRequest { AccId = party[0], CarId = int.Parse(party[1]), AccidentDateTime = "2024-01-31 10:00:00" }).Result.TaskId;

            // The K4K notice path refuses this task with "502", and the following checks show that
            // the refusal changes neither the sent flag nor the notice code.
            var k4k = K4K.Logic().SendInsuranceNoticeAndSaveNoticeCodeNoticeDate(taskId);
            Assert.Equal("502", k4k.StatusCode);
            Assert.False(Task(taskId).IsSendInsurance);
            Assert.Null(Task(taskId).NoticeCode);

            var na = K4K.Logic().SendInsuranceNoticeAndSaveNoticeCodeNoticeDateForNonAccident(taskId);
            Assert.True(na.StatusCode == "200", na.SystemErrorMessage);
            Assert.StartsWith("NA-", Task(taskId).NoticeCode);
            Assert.True(Task(taskId).IsSendInsurance);
        }
    }
}
