/*
 * Covers GetTasks for an account: which tasks appear, how insurer id IN0032 pools cargo tasks with
 * car tasks, when drafts appear, how paging counts, and how Criteria filters by change time. The
 * internal Tasks helpers make cars, NA, inspection and cargo tasks through the library's own
 * calls. Each add helper asserts status 200 before it returns the new id, and TaskPictureTests
 * also uses them. List wraps GetTasks with the same check, and Ids sorts the returned ids so
 * comparisons ignore list order.
 */
using System;
using System.Linq;
using System.Threading;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using Xunit;

namespace BelteDor.Business.Tests
{
    /// <summary>Insurers, cars and tasks for the task list, grid, push and picture tests.</summary>
    internal static class Tasks
    {
        public static int NewCar(string accId, string insId, string brandId = null)
        {
            // Unique("ก") gives "ก" plus twelve hex digits, and cutting it to eight keeps "ก" and
            // seven hex digits. This gives each car its own front registration, so lookups by
            // registration find this car.
            return TaskData.NewCar(accId, TestData.Unique("ก").Substring(0, 8), "1234", insId, brandId: brandId);
        }

        public static string NewNa(string accId, int carId)
        {
            // An NA task is built from a saved car, and the accident time is fixed.
            return Id(new TaskConsumerLogic(new MyContext()).AddTaskNa(new APIAddTaskNaRequest { AccId = accId, CarId = carId, AccidentDateTime = "2024-05-01 10:00:00" }), r => r.TaskId);
        }

        public static string NewIsp(string accId, string insId, string ref2 = null, string brandId = null)
        {
            // Ref1 is unique for each call. Ref2 and the brand stay null unless given.
            return Id(new TaskConsumerLogic(new MyContext()).AddTaskInspection(new APIAddTaskInspectionRequest { AccId = accId, PolicyInsId = insId, CarRegisFront = "1กข", CarRegisBack = "5555", CarBrandId = brandId, Ref1 = TestData.Unique("R1-"), Ref2 = ref2 }), r => r.TaskId);
        }

        public static string NewCargo(string accId, string insId)
        {
            return Id(new TaskCargoConsumerLogic(new MyContext()).AddTaskCargo(new APIAddTaskCargoInsurerRequest { AccId = accId, InsId = insId, AccidentDateTime = "2024-05-01 10:00:00", CarRegisTruck = "70-1234" }), r => r.TaskId);
        }

        /// <summary>
        /// The SystemErrorMessage becomes the assert message, so a failed add shows its error. The
        /// id is read only after the status check passes.
        /// </summary>
        private static string Id<T>(BaseResult<T> added, Func<T, string> taskId)
        {
            Assert.True(added.StatusCode == "200", added.SystemErrorMessage);
            return taskId(added.Result);
        }

        // No insurer company has a mail address here, so the HttpContext is never read.
        public static void Submit(string accId, string taskId, string taskTypeId)
        {
            var submitted = new TaskConsumerLogic(new MyContext()).UpdateStatusWaitApprove(new APIUpdateStatusWaitApproveRequest { AccId = accId, TaskId = taskId, TaskTypeId = taskTypeId }, null);
            Assert.True(submitted.StatusCode == "200", submitted.SystemErrorMessage);
        }

        public static void SetStatus(string taskId, int taskProcessId)
        {
            var context = new MyContext();
            // Single throws when no task has this id. The status is written directly, skipping the
            // logic and any process log.
            new Repository<Task>(context).Find(t => t.TaskId == taskId).Single().TaskProcessId = taskProcessId;
            context.SaveChanges();
        }

        public static Task Read(string taskId)
        {
            return new TaskConsumerLogic(new MyContext()).GetTaskById(taskId);
        }
    }

    public class TaskListTests
    {
        /// <summary>
        /// Page 0 and size 0 are passed on unchanged. The first test shows the response then
        /// reports page 1 with size 20.
        /// </summary>
        private static APITasksResponse List(string accId, string insId = null, string taskTypeId = null, int page = 0, int size = 0, string criteria = null)
        {
            var listed = new TaskConsumerLogic(new MyContext()).GetTasks(new APITaskSearch { AccId = accId, InsId = insId, TaskTypeId = taskTypeId, PageIndex = page, PageSize = size, Criteria = criteria });
            Assert.True(listed.StatusCode == "200", listed.SystemErrorMessage);
            return listed.Result;
        }

        private static string[] Sorted(params string[] ids)
        {
            return ids.OrderBy(id => id).ToArray();
        }

        private static string[] Ids(APITasksResponse list)
        {
            return Sorted(list.Tasks.Select(t => t.TaskId).ToArray());
        }

        [Fact]
        public void GetTasksListsTheAccountsTasks()
        {
            var accId = TestData.NewAccount();
            var taskId = Tasks.NewNa(accId, Tasks.NewCar(accId, "IN0066"));

            var list = List(accId);

            var task = list.Tasks.Single();
            // An NA task is listed at status 1005 right after it is added, without a submit.
            // Insurer IN0066 is listed under the name "BelteDor".
            Assert.Equal(new[] { taskId, "1005", "Waiting for approval", "BelteDor" }, new[] { task.TaskId, task.TaskProcessId, task.TaskProcessName, task.InsurerName });
            // With one task, PreviousPage and NextPage both stay at page 1, the only page.
            Assert.Equal(new[] { 1, 20, 1, 1, 1 }, new[] { list.ThisPage, list.PageSize, list.PreviousPage, list.NextPage, list.TotalRecord });
        }

        [Fact]
        public void InsurerIN0032PoolsCargoTasksWithCarTasksOtherInsurersReadCarTasksOnly()
        {
            var accId = TestData.NewAccount();
            var naId = Tasks.NewNa(accId, Tasks.NewCar(accId, "IN0066"));
            var cargoIns = TaskData.NewInsurer();
            var cargoId = Tasks.NewCargo(accId, cargoIns);
            // The cargo task must be submitted before it shows in any list, as the next test
            // shows.
            Tasks.Submit(accId, cargoId, "CARGO");

            var pooled = List(accId, "IN0032");

            Assert.Equal(Sorted(naId, cargoId), Ids(pooled));
            var cargo = pooled.Tasks.Single(t => t.TaskId == cargoId);
            // A cargo task shows its truck registration and the insurer's English name, which
            // TaskData.NewInsurer builds as "Insurer " plus the id.
            Assert.Equal(new[] { "70-1234", "Insurer " + cargoIns, "Waiting for approval" }, new[] { cargo.CarRegisTruck, cargo.InsurerName, cargo.TaskProcessName });
            Assert.Equal(new[] { naId }, Ids(List(accId, "IN0066")));
            // Adding task type "CARGO" to IN0032 narrows the pooled list to the cargo task.
            Assert.Equal(new[] { cargoId }, Ids(List(accId, "IN0032", "CARGO")));
        }

        [Fact]
        public void ADraftStaysOutOfTheListsUntilItIsSubmitted()
        {
            var accId = TestData.NewAccount();
            var insId = TaskData.NewInsurer();
            var ispId = Tasks.NewIsp(accId, insId);
            var cargoId = Tasks.NewCargo(accId, insId);

            // Unlike an NA task, an inspection or cargo draft is absent from the pooled list, the
            // account list and the grid.
            Assert.Empty(List(accId, "IN0032").Tasks);
            Assert.Empty(List(accId).Tasks);
            Assert.Empty(TaskConsumerGridTests.Grid("InsId", insId).data);

            Tasks.Submit(accId, cargoId, "CARGO");
            Tasks.Submit(accId, ispId, "ISP");

            Assert.Equal(Sorted(cargoId, ispId), Ids(List(accId, "IN0032")));
            // After both are submitted, the grid for the insurer holds only the inspection task,
            // not the cargo one.
            Assert.Equal(ispId, TaskConsumerGridTests.Grid("InsId", insId).data.Single().TaskId);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("IN0032")]
        public void PagesCountTheWholeListAndStopAtTheLastPage(string insId)
        {
            var accId = TestData.NewAccount();
            var carId = Tasks.NewCar(accId, "IN0066");
            var ids = Enumerable.Range(0, 3).Select(i => Tasks.NewNa(accId, carId)).ToArray();

            var first = List(accId, insId, null, 1, 2);
            var last = List(accId, insId, null, 2, 2);

            // Three tasks with page size 2: page 1 holds 2 tasks, with previous page 1 and next
            // page 2.
            Assert.Equal(new[] { 3, 2, 1, 2 }, new[] { first.TotalRecord, first.Tasks.Count, first.PreviousPage, first.NextPage });
            // Page 2 holds the last task, and NextPage stays at 2 rather than moving past the last
            // page.
            Assert.Equal(new[] { 3, 1, 1, 2 }, new[] { last.TotalRecord, last.Tasks.Count, last.PreviousPage, last.NextPage });
            Assert.Equal(Sorted(ids), Sorted(first.Tasks.Concat(last.Tasks).Select(t => t.TaskId).ToArray()));
            // With page size 3 all three tasks fit on one page, so NextPage is 1.
            Assert.Equal(1, List(accId, insId, null, 1, 3).NextPage);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("IN0032")]
        public void CriteriaKeepsOnlyTasksChangedAfterIt(string insId)
        {
            var accId = TestData.NewAccount();
            var carId = Tasks.NewCar(accId, "IN0066");
            Tasks.NewNa(accId, carId);
            // Criteria is written in whole seconds. Sleeping more than a second on each side puts
            // the first task's change time before it and the second's after it.
            Thread.Sleep(1100);
            var criteria = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            Thread.Sleep(1100);
            var changed = Tasks.NewNa(accId, carId);

            Assert.Equal(new[] { changed }, Ids(List(accId, insId, criteria: criteria)));
        }
    }
}
