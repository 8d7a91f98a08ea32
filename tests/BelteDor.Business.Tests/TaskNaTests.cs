/*
 * Tests adding, reading and updating NA tasks. Each NA task takes its registration, policy,
 * insurer and brand from a saved car of the same account. NaRequest builds the request with a
 * fixed accident time, the description "Flood" and one APIClaimCauseOfLoss per given cause id,
 * each with Id left at zero. TaskData, below, makes the insurer, car-with-policy and cause rows
 * used here and in the list and process tests. Each row gets a unique id so the tests do not
 * collide in the shared database.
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
    public class TaskNaTests
    {
        private static APIAddTaskNaRequest NaRequest(string accId, int carId, params string[] causeIds)
        {
            return new APIAddTaskNaRequest { AccId = accId, CarId = carId, AccidentDateTime = "2024-05-01 10:30:00", AccidentDesc = "Flood", ClaimCauseOfLosses = causeIds.Select(c => new APIClaimCauseOfLoss { CauseId = c }).ToList() };
        }

        [Fact]
        public void AddNaCopiesTheCarAndItsPolicyAndDetailReadsItBack()
        {
            var accId = TestData.NewAccount();
            var insId = TaskData.NewInsurer();
            var cause = TaskData.NewCause();

            // NewCar gives the policy code "POL-" plus the insurer id and the owner "Owner", and
            // the detail must echo both.
            var added = new TaskConsumerLogic().AddTaskNa(NaRequest(accId, TaskData.NewCar(accId, "1ขข", "5555", insId), cause));
            var detail = new TaskConsumerLogic().GetTaskNaDetail(accId, added.Result?.TaskId);

            Assert.True(added.StatusCode == "200", added.SystemErrorMessage);
            // NA ids are "NA", today's date as yyMMdd, then four digits.
            Assert.Matches("^NA" + DateTime.Now.ToString("yyMMdd") + @"\d{4}$", added.Result.TaskId);
            Assert.True(detail.StatusCode == "200", detail.SystemErrorMessage);
            var car = detail.Result.CarInfo;
            // The detail reports status 1005 straight after the add, along with the car, policy
            // and insurer copied from the saved car and the single cause.
            Assert.Equal(new[] { "1005", "1ขข", "5555", "POL-" + insId, "Owner", insId, cause }, new[] { detail.Result.TaskProcess.TaskProcessId, car.CarRegisFront, car.CarRegisBack, car.CarPolicy.PolicyCode, car.CarPolicy.OwnerFirstName, car.CarPolicy.PolicyInsurer.InsurerId, detail.Result.ClaimCauseOfLosses.Single().CauseId });
        }

        [Fact]
        public void NaRequestNeedsACarOfTheAccountWithOrWithoutAPolicy()
        {
            var accId = TestData.NewAccount();
            // This car is saved straight through the repository with no policy, so it has no
            // insurer.
            var bare = new CarInfo { AccId = Guid.Parse(accId), CarRegisFront = "9ฮฮ", CarRegisBack = "1", IsActive = true };
            var repo = new Repository<CarInfo>(new MyContext());
            repo.Add(bare);
            repo.SaveChanges();

            // bare.CarId is read after SaveChanges, which relies on the generated key being
            // written back to the entity.
            var withoutPolicy = new TaskConsumerLogic().AddTaskNa(NaRequest(accId, bare.CarId));
            Assert.True(withoutPolicy.StatusCode == "200", withoutPolicy.SystemErrorMessage);
            var task = new TaskConsumerLogic().GetTaskById(withoutPolicy.Result.TaskId);
            // A car without a policy gives a task with a null InsId and an empty PolicyCode.
            Assert.Equal(new[] { null, "" }, new[] { task.InsId, task.PolicyCode });
            // A car that belongs to another account is refused with 500.
            Assert.Equal("500", new TaskConsumerLogic().AddTaskNa(NaRequest(accId, TaskData.NewCar(TestData.NewAccount(), "8ฮฮ", "2", "IN0066"))).StatusCode);
            // A request without a CarId is refused with 405.
            Assert.Equal("405", new TaskConsumerLogic().AddTaskNa(new APIAddTaskNaRequest { AccId = accId }).StatusCode);
            // Only the one accepted task exists for this account, so the refused requests wrote no
            // task.
            Assert.Equal(1, new MyContext().Set<Task>().Count(t => t.AccId == bare.AccId));
        }

        [Fact]
        public void UpdateNaRemovesCausesMissingFromTheRequestAddsThoseWithIdZeroAndTakesTheNewCar()
        {
            var accId = TestData.NewAccount();
            var carId = TaskData.NewCar(accId, "1กง", "77", "IN0066");
            string insId = TaskData.NewInsurer(), brandId = Devices.NewBrand();
            var newCarId = TaskData.NewCar(accId, "2กง", "88", insId, brandId: brandId);
            string a = TaskData.NewCause(), b = TaskData.NewCause(), c = TaskData.NewCause();
            var taskId = new TaskConsumerLogic().AddTaskNa(NaRequest(accId, carId, a, b)).Result.TaskId;
            // The kept cause carries the Id read back from the detail. The update matches it by
            // that Id, while c goes in with Id zero.
            var kept = new TaskConsumerLogic().GetTaskNaDetail(accId, taskId).Result.ClaimCauseOfLosses.Single(x => x.CauseId == a);
            var update = new APIUpdateTaskNaRequest { AccId = accId, TaskId = taskId, CarId = newCarId, AccidentDesc = "Hail", ClaimCauseOfLosses = new List<APIClaimCauseOfLoss> { kept, new APIClaimCauseOfLoss { CauseId = c } } };

            var updated = new TaskConsumerLogic().UpdateTaskNa(update);
            var causes = new TaskConsumerLogic().GetTaskNaDetail(accId, taskId).Result.ClaimCauseOfLosses;

            Assert.True(updated.StatusCode == "200", updated.SystemErrorMessage);
            // Cause b is gone because the update omits it. Ordering by Id puts the kept row first,
            // then the row added for c.
            Assert.Equal(new[] { kept.Id + a, "new" + c }, causes.OrderBy(x => x.Id).Select(x => (x.Id == kept.Id ? x.Id.ToString() : "new") + x.CauseId));
            var task = new TaskConsumerLogic().GetTaskById(taskId);
            // The update replaces the description and copies the new car's registration, insurer
            // and brand onto the task.
            Assert.Equal(new[] { "Hail", "2กง", insId, brandId }, new[] { task.AccidentDesc, task.CarRegisFront, task.InsId, task.CarBrandId });
            update.AccId = TestData.NewAccount();
            // The same update from another account finds no task and returns 404.
            Assert.Equal("404", new TaskConsumerLogic().UpdateTaskNa(update).StatusCode);
        }
    }

    /// <summary>
    /// Rows the consumer-task tests need: insurers, cars with a policy, causes of loss.
    /// </summary>
    internal static class TaskData
    {
        public static string NewInsurer()
        {
            // The insurer gets a unique id, and its Thai and English names are both built from
            // that id.
            var insId = TestData.Unique("IT");
            var repo = new Repository<Insurer>(new MyContext());
            repo.Add(new Insurer { InsID = insId, InsName = "ประกัน " + insId, InsNameEn = "Insurer " + insId, IsActive = true, CreateDate = DateTime.Now });
            repo.SaveChanges();
            return insId;
        }

        public static int NewCar(string accId, string front, string back, string insId, string provinceCode = null, string owner = "Owner", string brandId = null)
        {
            // Every car gets a policy for the given insurer, with code "POL-" plus the insurer id
            // and an end date in 2030.
            var policy = new APICarPolicy { PolicyInsId = insId, PolicyCode = "POL-" + insId, PolicyStartDate = "2024-01-01", PolicyEndDate = "2030-12-31", OwnerFirstName = owner };
            // CarId 0 asks SaveCar for a new car. The new id is then found by account and
            // registration, so the front and back pair must be unique within the account.
            var saved = new CarInfoLogic(new MyContext()).SaveCar(new APICarInfoRequest { AccId = accId, CarId = 0, CarRegisFront = front, CarRegisBack = back, CarRegisProvinceCode = provinceCode, CarBrandId = brandId, CarPolicy = policy });
            Assert.True(saved.StatusCode == "200", saved.SystemErrorMessage);
            return new CarInfoLogic(new MyContext()).GetCarInfoByCarRegis(accId, front, back).CarId;
        }

        public static string NewCause()
        {
            // The cause id doubles as both of its names.
            var causeId = TestData.Unique("C");
            var repo = new Repository<CauseOfLoss>(new MyContext());
            repo.Add(new CauseOfLoss { CauseId = causeId, CauseName = causeId, CauseNameEn = causeId, IsActive = true, CreateDate = DateTime.Now });
            repo.SaveChanges();
            return causeId;
        }
    }
}
