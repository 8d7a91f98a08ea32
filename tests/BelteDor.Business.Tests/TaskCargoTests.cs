/*
 * Tests the cargo claim flow of TaskCargoConsumerLogic: a task is added with cause-of-loss ids,
 * read back as detail and updated with a new list. NewCargoCause makes a cause under a unique id,
 * with CauseName prefixed "th" and CauseNameEn prefixed "en". The language passed to the logic can
 * therefore be seen in the name the detail returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class TaskCargoTests
    {
        private static string NewCargoCause()
        {
            var causeId = TestData.Unique("G");
            var repo = new Repository<CargoCauseOfLoss>(new MyContext());
            repo.Add(new CargoCauseOfLoss { CauseId = causeId, CauseName = "th" + causeId, CauseNameEn = "en" + causeId, IsActive = true });
            repo.SaveChanges();
            return causeId;
        }

        internal static string AddCargo(string accId, params string[] causeIds)
        {
            // The accident time goes in as "yyyy-MM-dd HH:mm:ss" text, and the detail is expected
            // to return it in the same form.
            var added = new TaskCargoConsumerLogic().AddTaskCargo(new APIAddTaskCargoInsurerRequest { AccId = accId, InsId = "IN0066", AccidentDateTime = "2024-06-01 09:15:00", CarRegisTruck = "70-1234", ClaimCauseOfLosses = causeIds.Select(c => new APIClaimCauseOfLoss { CauseId = c }).ToList() });
            Assert.True(added.StatusCode == "200", added.SystemErrorMessage);
            return added.Result.TaskId;
        }

        [Fact]
        public void AddCargoThenUpdateAndReadTheDetail()
        {
            var accId = TestData.NewAccount();
            var cause = NewCargoCause();
            var taskId = AddCargo(accId, cause);
            // The causes are taken from the detail so the update sends them back with their stored
            // ids.
            var causes = new TaskCargoConsumerLogic().GetTaskCargoDetail(accId, taskId).Result.ClaimCauseOfLosses;

            var updated = new TaskCargoConsumerLogic().UpdateTaskCargo(new APIUpdateTaskCargoInsurerRequest { AccId = accId, TaskId = taskId, AccidentDateTime = "2024-06-02 10:00:00", CarRegisTruck = "70-9999", ClaimCauseOfLosses = causes });
            // Logic built with "en" is expected to fill CauseName with the English name.
            var detail = new TaskCargoConsumerLogic("en").GetTaskCargoDetail(accId, taskId);

            // The id is expected to be CARGO, today's date as yyMMdd, then exactly four digits.
            Assert.Matches("^CARGO" + DateTime.Now.ToString("yyMMdd") + @"\d{4}$", taskId);
            Assert.True(updated.StatusCode == "200", updated.SystemErrorMessage);
            Assert.True(detail.StatusCode == "200", detail.SystemErrorMessage);
            Assert.Equal(new[] { "70-9999", "2024-06-02 10:00:00", "en" + cause }, new[] { detail.Result.CarRegisTruck, detail.Result.AccidentDateTime, detail.Result.ClaimCauseOfLosses.Single().CauseOfLoss.CauseName });
        }

        [Fact]
        public void UpdateCargoRemovesCausesMissingFromTheRequestAndAddsThoseWithIdZero()
        {
            var accId = TestData.NewAccount();
            string a = NewCargoCause(), b = NewCargoCause(), c = NewCargoCause();
            var taskId = AddCargo(accId, a, b);
            var kept = new TaskCargoConsumerLogic().GetTaskCargoDetail(accId, taskId).Result.ClaimCauseOfLosses.Single(x => x.CauseId == a);
            // The request keeps a with its stored id, leaves b out and adds c with id 0.
            var request = new APIUpdateTaskCargoInsurerRequest { AccId = accId, TaskId = taskId, ClaimCauseOfLosses = new List<APIClaimCauseOfLoss> { kept, new APIClaimCauseOfLoss { CauseId = c } } };

            var updated = new TaskCargoConsumerLogic().UpdateTaskCargo(request);
            var causes = new TaskCargoConsumerLogic().GetTaskCargoDetail(accId, taskId).Result.ClaimCauseOfLosses;

            Assert.True(updated.StatusCode == "200", updated.SystemErrorMessage);
            // Rows are ordered by id and the kept row is labelled with its id, so the expected
            // list is the kept id plus a, then "new" plus c, with b gone.
            Assert.Equal(new[] { kept.Id + a, "new" + c }, causes.OrderBy(x => x.Id).Select(x => (x.Id == kept.Id ? x.Id.ToString() : "new") + x.CauseId));
            // A null list is expected to clear every cause, and a different account updating the
            // same task gets 404.
            request.ClaimCauseOfLosses = null;
            Assert.Equal("200", new TaskCargoConsumerLogic().UpdateTaskCargo(request).StatusCode);
            Assert.Empty(new TaskCargoConsumerLogic().GetTaskCargoDetail(accId, taskId).Result.ClaimCauseOfLosses);
            request.AccId = TestData.NewAccount();
            Assert.Equal("404", new TaskCargoConsumerLogic().UpdateTaskCargo(request).StatusCode);
        }
    }
}
