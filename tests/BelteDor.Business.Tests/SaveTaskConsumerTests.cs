/*
 * Drives SaveTaskConsumer, the back-office save of a task's status, and checks three effects: the
 * stored task, process log rows and push notifications. Save always acts as the user "Back
 * Office", and Logged reads only rows created under that name. The log check therefore sees the
 * save's rows apart from any others the task has.
 */
using System;
using System.Linq;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using MideFen.Library;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class SaveTaskConsumerTests
    {
        private static TaskActionModel Save(Task model)
        {
            var saved = new TaskConsumerLogic(new MyContext()).SaveTaskConsumer(model, new Authentication { first_name = "Back", last_name = "Office" });
            Assert.True(saved.StatusCode == "200", saved.SystemErrorMessage);
            return saved.Result;
        }

        private static int[] Logged(string taskId)
        {
            // Returns the process ids of this task's log rows written by the back-office user.
            return new Repository<TaskProcessLog>(new MyContext()).Find(l => l.TaskId == taskId && l.CreateBy == "Back Office").Select(l => l.TaskProcessId).ToArray();
        }

        [Fact]
        public void ApprovingAnNaTaskLogsTheStatusAndPushesToTheOwnersDevices()
        {
            var accId = TestData.NewAccount();
            var android = Devices.Subscribe(accId, "ad");
            var ios = Devices.Subscribe(accId, "ios");
            var taskId = Tasks.NewNa(accId, Tasks.NewCar(accId, "IN0066", Devices.NewBrand()));

            // NoticeCode and Ref2 are saved with the status, and Ref2 "BKK-1" is expected to give
            // PrefixRef2 "BKK".
            Assert.True(Save(new Task { TaskId = taskId, TaskTypeId = "NA", TaskProcessId = 1009, NoticeCode = "N-1", Ref2 = "BKK-1" }).Success);

            var task = Tasks.Read(taskId);
            Assert.Equal(new object[] { 1009, "N-1", "Back Office", "BKK" }, new object[] { task.TaskProcessId, task.NoticeCode, task.UpdateBy, task.PrefixRef2 });
            Assert.Equal(new[] { 1009 }, Logged(taskId));
            // The message is built from the front plate, back plate 1234 and brand name. Android
            // gets it under data with action id 1003, and iOS under notification.
            var body = string.Format("(Claim) Your task has been approved on {0} 1234 {1}", task.CarInfo.CarRegisFront, task.CarInfo.CarBrand.BrandName);
            Assert.Equal(new object[] { body, 1003 }, new object[] { (string)Devices.Pushes(android).Single()["data"]["body"], (int)Devices.Pushes(android).Single()["data"]["action_id"] });
            Assert.Equal(body, (string)Devices.Pushes(ios).Single()["notification"]["body"]);
        }

        [Theory]
        [InlineData("NA", 1014, 0)]
        [InlineData("NA", 1006, 1002)]
        [InlineData("NA", 1011, 1005)]
        [InlineData("NA", 1010, 1004)]
        [InlineData("NA", 1020, 1007)]
        [InlineData("NA", 1015, 0)]
        [InlineData("NA", 1005, 0)]
        [InlineData("NA", 0, 0)]
        [InlineData("ISP", 1014, 0)]
        [InlineData("ISP", 1015, 1001)]
        [InlineData("ISP", 1020, 0)]
        public void EachNewStatusIsLoggedAndPushesItsOwnType(string taskTypeId, int status, int pushType)
        {
            var accId = TestData.NewAccount();
            var taskId = taskTypeId == "NA" ? Tasks.NewNa(accId, Tasks.NewCar(accId, "IN0066")) : Tasks.NewIsp(accId, "IN0066");
            // Every case starts at 1005, so saving 1005 or 0 counts as no change: nothing is
            // logged and 1005 stays. Any other status is logged once and stored.
            Tasks.SetStatus(taskId, 1005);

            var saved = Save(new Task { TaskId = taskId, TaskTypeId = taskTypeId, TaskProcessId = status });

            var changed = status != 0 && status != 1005;
            // A save that sends no push is read as type 0, so 0 in the data means no push at all.
            Assert.Equal(pushType, saved.IsSendPush ? (int)saved.PushType : 0);
            Assert.Equal(changed ? new[] { status } : new int[0], Logged(taskId));
            Assert.Equal(changed ? status : 1005, Tasks.Read(taskId).TaskProcessId);
        }

        [Theory]
        [InlineData(null, true, true)]
        [InlineData(true, false, true)]
        [InlineData(false, null, false)]
        public void TheK4KSendFlagIsSetOnlyWhileUnsetOrFalse(bool? stored, bool? given, bool? expected)
        {
            // The K4K task is added through AddTask, and its TaskId is read back from the same
            // object afterwards.
            var task = new Task { AccId = new Guid(TestData.NewAccount()), TaskTypeId = "K4K", TaskProcessId = 1005, IsSendInsurance = stored };
            new TaskConsumerLogic(new MyContext()).AddTask(task);
            var taskId = task.TaskId;

            Assert.False(Save(new Task { TaskId = taskId, TaskTypeId = "K4K", TaskProcessId = 1009, IsSendInsurance = given }).IsSendPush);

            // Traced cases: stored null takes the given true, stored true keeps true against
            // false, and stored false stays false against null. The status stays 1005 even though
            // 1009 was sent.
            Assert.Equal(new object[] { expected, 1005 }, new object[] { Tasks.Read(taskId).IsSendInsurance, Tasks.Read(taskId).TaskProcessId });
        }
    }
}
