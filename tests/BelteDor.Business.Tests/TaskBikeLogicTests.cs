/*
 * Tests TaskBikeLogic, which links a task from the surveyor database to an app account when its QR
 * code is scanned. NewSurveyorTask writes the task, its insurers and an optional car straight into
 * SurveyorContext. Scan calls ScanTaskQRCodeAndAddCar with the task id, sometimes followed by "|"
 * and a suffix. The tests then read back the account's cars, the MappingCarTaskBike links, the
 * scan log and the task pictures. Each test uses new accounts, so reads by account see only that
 * test's rows.
 */
using System;
using System.Linq;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using MideFen.DataAccess;
using Xunit;
using S = MideFen.DataAccess.Entity;

namespace BelteDor.Business.Tests
{
    public class TaskBikeLogicTests
    {
        [Theory]
        [InlineData("1234", "", "1234")]
        [InlineData(null, "", "")]
        public void SplitCarRegisSplitsAfterTheLastThaiConsonant(string plate, string front, string back)
        {
            // The logic is built with a null context, and the split is expected to run without a
            // database. "1234" stays whole as the back part with an empty front, and null gives
            // two empty strings.
            var parts = new TaskBikeLogic((MyContext)null).SplitCarRegisToCarRegisFrontAndCarRegisBack(plate);

            Assert.Equal(new[] { front, back }, parts);
        }

        [Fact]
        public void ScanAddsTheTaskCarAndLinksTheTaskToTheAccount()
        {
            var accId = TestData.NewAccount();
            // The scanned code is the task id plus "|qr1", and the plate "1กข 1234" is expected to
            // come back as front "1กข" and back "1234".
            var taskId = NewSurveyorTask(new S.CarInfo { carRegis = "1กข 1234" }, "IN0066");

            var scan = Scan(accId, taskId + "|qr1");
            var car = new CarInfoLogic(new MyContext()).GetCarsByAccId(accId).Result.Cars.Single();
            var tasks = new TaskBikeLogic(new MyContext()).GetTasks(accId);
            var task = new TaskBikeLogic(new MyContext()).GetTask(accId, taskId);

            Assert.True(scan.StatusCode == "200", scan.SystemErrorMessage);
            Assert.Equal(new[] { "1กข", "1234" }, new[] { car.CarRegisFront, car.CarRegisBack });
            Assert.Equal(taskId, tasks.Result.Tasks.Single().TaskID);
            Assert.Equal(taskId, task.Result.TaskID);
            // The scan log is counted by the full scanned code, suffix included.
            Assert.Equal(1, ScanLogs(taskId + "|qr1"));
        }

        [Theory]
        [InlineData("IN0066", null, "IN0066")]
        [InlineData("IN0045", "IN0066", "IN0066")]
        public void ScannedCarTakesItsPolicyFromTheCarsInsurerElseTheTasks(string taskInsId, string carInsId, string expected)
        {
            var accId = TestData.NewAccount();
            // The expected policy insurer is the car's own insurer when it has one, and the task's
            // insurer when the car has none.
            var taskId = NewSurveyorTask(new S.CarInfo { carRegis = "2ขค 5678", policyInsurerId = carInsId }, taskInsId);

            var scan = Scan(accId, taskId);

            Assert.True(scan.StatusCode == "200", scan.SystemErrorMessage);
            var car = new Repository<CarInfo>(new MyContext()).GetQuery().Single(t => t.AccId == new Guid(accId));
            Assert.Equal(expected, car.CarPolicy.PolicyInsId);
        }

        [Fact]
        public void RescansAndOtherTasksOfThePlateAddNoCarAndEachCodeIsLoggedOnce()
        {
            var accId = TestData.NewAccount();
            var taskId = NewSurveyorTask(new S.CarInfo { carRegis = "3กท 9999" }, "IN0066");
            // This plate lacks the space but is the same plate, so scanning its task is expected
            // to reuse the account's one car.
            var samePlateTask = NewSurveyorTask(new S.CarInfo { carRegis = "3กท9999" }, "IN0066");

            // Four scans: one code twice, a second code for the same task, and the other task's
            // id; all are expected to succeed.
            var scans = new[] { Scan(accId, taskId + "|a"), Scan(accId, taskId + "|a"), Scan(accId, taskId + "|b"), Scan(accId, samePlateTask) };

            Assert.All(scans, t => Assert.True(t.StatusCode == "200", t.SystemErrorMessage));
            var car = new CarInfoLogic(new MyContext()).GetCarsByAccId(accId).Result.Cars.Single();
            var links = new Repository<MappingCarTaskBike>(new MyContext()).GetQuery().Where(t => t.AccId == new Guid(accId)).ToList();
            // One link per task, not per scan, each pointing at the single car; a repeated code is
            // logged only once.
            Assert.Equal(new[] { samePlateTask, taskId }.OrderBy(t => t), links.Select(t => t.TaskId).OrderBy(t => t));
            Assert.All(links, t => Assert.Equal(car.CarId, t.CarId));
            Assert.Equal(new[] { 1, 1 }, new[] { ScanLogs(taskId + "|a"), ScanLogs(taskId + "|b") });
        }

        [Fact]
        public void UnknownCodeAndTaskWithoutCarAreNotFoundLeavingNoCarAndAFailedLogIsASystemError()
        {
            var accId = TestData.NewAccount();
            var taskWithoutCar = NewSurveyorTask(null, "IN0066");
            var loggedAccId = TestData.NewAccount();
            var taskId = NewSurveyorTask(new S.CarInfo { carRegis = "6กข 6666" }, "IN0066");

            var unknown = Scan(accId, TestData.Unique("none") + "|x");
            var withoutCar = Scan(accId, taskWithoutCar);
            BaseResult<bool?> logFailed;
            using (var db = new SurveyorContext())
            {
                // Renaming the log table makes the scan's log write fail. The finally block
                // renames it back even if Scan throws, since other tests use the same database.
                db.Database.ExecuteSqlCommand("ALTER TABLE \"PK_SurveyorQRCodeTaskLog\" RENAME TO \"LogOff\"");
                try { logFailed = Scan(loggedAccId, taskId); }
                finally { db.Database.ExecuteSqlCommand("ALTER TABLE \"LogOff\" RENAME TO \"PK_SurveyorQRCodeTaskLog\""); }
            }

            // The unknown code and the car-less task give 404 and leave no car and no log. The
            // failed log write gives 500, yet that account is still expected to have its car.
            Assert.Equal(new[] { "404", "404", "500" }, new[] { unknown.StatusCode, withoutCar.StatusCode, logFailed.StatusCode });
            Assert.Empty(new CarInfoLogic(new MyContext()).GetCarsByAccId(accId).Result.Cars);
            Assert.Equal(0, ScanLogs(taskWithoutCar));
            Assert.Single(new CarInfoLogic(new MyContext()).GetCarsByAccId(loggedAccId).Result.Cars);
        }

        [Fact]
        public void TasksAreReadOnlyThroughALinkToAnActiveCar()
        {
            var accId = TestData.NewAccount();
            var otherAccId = TestData.NewAccount();
            var taskId = NewSurveyorTask(new S.CarInfo { carRegis = "4กด 4444" }, "IN0066");
            Scan(accId, taskId);

            var notLinked = new TaskBikeLogic(new MyContext()).GetTask(otherAccId, taskId);
            var context = new MyContext();
            // Only the car's IsActive is set to false and the link is left in place; GetTasks is
            // then expected to return nothing.
            new Repository<CarInfo>(context).GetQuery().Single(t => t.AccId == new Guid(accId)).IsActive = false;
            context.SaveChanges();
            var afterCarRemoved = new TaskBikeLogic(new MyContext()).GetTasks(accId);

            Assert.Equal("404", notLinked.StatusCode);
            Assert.Empty(afterCarRemoved.Result.Tasks);
        }

        [Fact]
        public void TaskPicturesLeaveOutInactiveReplacedDriverLicenceAndPolicyPictures()
        {
            var accId = TestData.NewAccount();
            var taskId = NewSurveyorTask(new S.CarInfo { carRegis = "5กข 5555" }, "IN0066");
            Scan(accId, taskId);
            long replaced;
            using (var db = new SurveyorContext())
            {
                // Picture types are added only when missing, because the surveyor database is
                // shared.
                foreach (var type in new[] { "PT01", "PT05", "CP01" })
                    if (db.Set<S.PictureType>().Find(type) == null) db.Set<S.PictureType>().Add(new S.PictureType { pictureTypeId = type });
                // old is saved first so its generated PictureId exists before the replacement
                // points to it through PictureParentId.
                var old = Picture(taskId, "PT01", "old.jpg", true);
                db.Set<S.TaskPicture>().Add(old);
                db.Set<S.TaskPicture>().Add(Picture(taskId, "PT01", "inactive.jpg", false));
                db.Set<S.TaskPicture>().Add(Picture(taskId, "PT05", "licence.jpg", true));
                db.Set<S.TaskPicture>().Add(Picture(taskId, "CP01", "policy.jpg", true));
                db.Set<S.TaskPicture>().Add(Picture(taskId, "PT01", "kept.jpg", null));
                db.SaveChanges();
                replaced = old.PictureId;
                var replacement = Picture(taskId, "PT01", "new.jpg", true);
                replacement.PictureParentId = replaced;
                db.Set<S.TaskPicture>().Add(replacement);
                db.SaveChanges();
            }

            var task = new TaskBikeLogic(new MyContext()).GetTask(accId, taskId);

            Assert.True(task.StatusCode == "200", task.SystemErrorMessage);
            // Only the file name after the last slash is compared. The replaced, the inactive, the
            // PT05 and the CP01 pictures are expected to be left out, while an isActive of null
            // still shows.
            Assert.Equal(new[] { "kept.jpg", "new.jpg" }, task.Result.TaskPictures.Select(p => p.PicturePath.Substring(p.PicturePath.LastIndexOf('/') + 1)).OrderBy(p => p));
        }

        private static BaseResult<bool?> Scan(string accId, string code)
        {
            return new TaskBikeLogic(new MyContext()).ScanTaskQRCodeAndAddCar(new APIScanTaskQRCodeRequest { AccId = accId, TaskGenerateCode = code });
        }

        private static int ScanLogs(string code)
        {
            using (var db = new SurveyorContext())
                return db.SurveyorQRCodeTaskLogs.Count(t => t.TaskGenerateCode == code);
        }

        private static S.TaskPicture Picture(string taskId, string type, string path, bool? active)
        {
            return new S.TaskPicture { TaskId = taskId, PictureTypeId = type, PicturePath = "bike/" + path, isActive = active };
        }

        private static string NewSurveyorTask(S.CarInfo car, string insId)
        {
            using (var db = new SurveyorContext())
            {
                // Insurers for the task and the car are created when missing, with null ids
                // dropped and duplicates merged, so IN0066 for both is added once.
                foreach (var id in new[] { insId, car == null ? null : car.policyInsurerId }.Where(t => t != null).Distinct())
                    if (db.Set<S.Insurer>().Find(id) == null) db.Set<S.Insurer>().Add(new S.Insurer { InsID = id, InsName = id });
                // The car is saved through the task's navigation property, and a null car leaves
                // the task without one.
                var task = new S.Task { taskId = TestData.Unique("BIKE"), taskTypeId = null, insId = insId, createDate = DateTime.Now, CarInfo = car };
                db.Tasks.Add(task);
                db.SaveChanges();
                return task.taskId;
            }
        }
    }
}
