/*
 * Tests the back-office task grid GetTaskConsumerByCondition using DataTables parameters built by
 * Grid. Each name and search pair becomes a column filter, TaskId is added last as the ascending
 * sort column, and the user carries a role id. Each test filters on an insurer made for that test,
 * so only its own tasks show in the shared database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object;
using MideFen.Library;
using MideFen.Library.Datatables;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class TaskConsumerGridTests
    {
        /// <summary>The grid as the back office asks for it, sorted by TaskId: column name and search text pairs.</summary>
        internal static DTResult<TaskConsumerDataTables> Grid(int length, string notInBranch, int roleId, string subscribed, params string[] searches)
        {
            // Items are read in pairs: ("InsId", x, "TaskTypeId", "ISP") gives two columns with
            // those names and searches. The integer division drops an odd trailing item.
            var columns = Enumerable.Range(0, searches.Length / 2).Select(i => new DTColumn { Name = searches[2 * i], Search = new DTSearch { Value = searches[2 * i + 1] } }).ToList();
            columns.Add(new DTColumn { Data = "TaskId" });
            // The sort refers to the added TaskId column by its index, columns.Count - 1.
            var param = new DTParameters { Draw = 1, Length = length, Columns = columns.ToArray(), Order = new[] { new DTOrder { Column = columns.Count - 1, Dir = "asc" } } };
            var auth = new Authentication { first_name = "Back", last_name = "Office", Role = new AuthenticationRole { roleId = roleId } };
            // Subscribed insurers are split on commas with empties removed, so "" gives an empty
            // list.
            return new TaskConsumerLogic(new MyContext()).GetTaskConsumerByCondition(param, auth, subscribed.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList(), notInBranch);
        }

        internal static DTResult<TaskConsumerDataTables> Grid(params string[] searches)
        {
            // Defaults: ten rows, no excluded branch, role 1 and no subscribed insurers.
            return Grid(10, "", 1, "", searches);
        }

        private static string[] Ids(DTResult<TaskConsumerDataTables> grid)
        {
            return grid.data.Select(d => d.TaskId).ToArray();
        }

        [Fact]
        public void GridListsTheInsurersTasksWithTheirNames()
        {
            var accId = TestData.NewAccount();
            var insId = TaskData.NewInsurer();
            var taskId = Tasks.NewNa(accId, Tasks.NewCar(accId, insId));

            var grid = Grid("InsId", insId);

            var row = grid.data.Single();
            // The row is expected to show the insurer name with its fixed prefix, type NA, and the
            // process and send-insurance display texts.
            Assert.Equal(new[] { taskId, "ประกัน " + insId, "NA", "รออนุมัติ", "ยังไม่ขอ" }, new[] { row.TaskId, row.InsName, row.TaskTypeId, row.TaskProcessName, row.IsSendInsurance });
            Assert.StartsWith(Tasks.Read(taskId).CarRegisFront + " 1234", row.CarRegisFront);
        }

        [Fact]
        public void ColumnSearchesNarrowTheGrid()
        {
            var accId = TestData.NewAccount();
            var insId = TaskData.NewInsurer();
            var na = Tasks.Read(Tasks.NewNa(accId, Tasks.NewCar(accId, insId)));
            var isp = Tasks.NewIsp(accId, insId, "AbC-12345");
            Tasks.SetStatus(isp, 1006);
            var today = DateTime.Now.ToString("dd/MM/yyyy");
            var yesterday = DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy");
            var context = new MyContext();
            // Today minus 30 seconds is 23:59:30 on the day before, so the NA task falls on
            // yesterday for the date filters while the ISP task stays on today.
            new Repository<Task>(context).Find(t => t.TaskId == na.TaskId).Single().CreateDate = DateTime.Today.AddSeconds(-30);
            context.SaveChanges();

            Assert.Equal(new[] { isp }, Ids(Grid("InsId", insId, "TaskTypeId", "ISP")));
            Assert.Equal(new[] { isp }, Ids(Grid("InsId", insId, "TaskProcessId", "1006")));
            // The searches here are expected to ignore case and match part of a value, such as the
            // lowercase task id, the plate with "123" and ref1 without its first three characters.
            Assert.Equal(new[] { na.TaskId }, Ids(Grid("InsId", insId, "taskId", na.TaskId.ToLower())));
            Assert.Equal(new[] { na.TaskId }, Ids(Grid("InsId", insId, "CarRegisFront", na.CarRegisFront + " 123")));
            Assert.Equal(new[] { na.TaskId }, Ids(Grid("InsId", insId, "policyCode", na.PolicyCode.ToLower())));
            Assert.Equal(new[] { isp }, Ids(Grid("InsId", insId, "ref1", Tasks.Read(isp).Ref1.Substring(3))));
            Assert.Equal(new[] { isp }, Ids(Grid("InsId", insId, "ref2", "abc-1")));
            // prefixRef2 takes a comma list, and "ABC" is expected to match the "AbC" prefix.
            Assert.Equal(new[] { isp }, Ids(Grid("InsId", insId, "prefixRef2", "xyz,ABC")));
            // With notInBranch "ABC", only the NA task is expected, even with a prefixRef2 search
            // of "999".
            Assert.Equal(new[] { na.TaskId }, Ids(Grid(10, "ABC", 1, "", "InsId", insId, "prefixRef2", "999")));
            Assert.Equal(new[] { isp }, Ids(Grid("InsId", insId, "StartDate", today, "EndDate", today)));
            Assert.Equal(new[] { na.TaskId }, Ids(Grid("InsId", insId, "StartDate", yesterday, "EndDate", yesterday)));
            // Role 2 with IN0066 subscribed is expected to see none of this insurer's tasks, while
            // role 1 with the same list sees both.
            Assert.Empty(Grid(10, "", 2, "IN0066", "InsId", insId).data);
            Assert.Equal(2, Grid(10, "", 1, "IN0066", "InsId", insId).data.Count);
        }

        [Fact]
        public void StatusCountsCoverTheWholeFilteredSetNotThePage()
        {
            var accId = TestData.NewAccount();
            var insId = TaskData.NewInsurer();
            var carId = Tasks.NewCar(accId, insId);
            // Seven tasks over six statuses, so counts over the whole set differ from a two-row
            // page.
            foreach (var status in new[] { 1005, 1006, 1006, 1014, 1015, 1009, 1011 })
            {
                Tasks.SetStatus(Tasks.NewNa(accId, carId), status);
            }

            var grid = Grid(2, "", 1, "", "InsId", insId);

            // The page holds 2 rows while both totals are 7. The five counters are expected to sum
            // to 6, so one of the seven statuses falls in none of them.
            Assert.Equal(new[] { 2, 7, 7 }, new[] { grid.data.Count, grid.recordsTotal, grid.recordsFiltered });
            Assert.Equal(new[] { 1, 2, 1, 1, 1 }, new[] { grid.await, grid.editTask, grid.preApprove, grid.imgApprove, grid.approved });
        }
    }
}
