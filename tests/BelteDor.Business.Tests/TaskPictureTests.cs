/*
 * Tests saving, reading and updating task pictures and the task's upload flag through
 * TaskConsumerLogic. Each test makes an NA task and a new picture type, so GetTaskPicture for that
 * task and type reads the picture the test saved. The tests compare two save calls:
 * saveTaskPicture takes an Authentication whose names become the creator or updater, while
 * SaveTaskPicture takes none.
 */
using System;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using MideFen.Library;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class TaskPictureTests
    {
        /// <summary>
        /// The first and last names are read back joined by a space, as "Back Office".
        /// </summary>
        private static readonly Authentication BackOffice = new Authentication { first_name = "Back", last_name = "Office" };

        private static string NewTaskWithPictureType(out string typeId)
        {
            var accId = TestData.NewAccount();
            var type = new PictureType { PictureTypeId = TestData.Unique("PT"), CreateDate = DateTime.Now };
            var repo = new Repository<PictureType>(new MyContext());
            repo.Add(type);
            repo.SaveChanges();
            // The type id is passed out because the tests look up pictures by task and type.
            typeId = type.PictureTypeId;
            return Tasks.NewNa(accId, Tasks.NewCar(accId, "IN0066"));
        }

        [Fact]
        public void APictureSavedForATaskIsReadBackByTypeAndTheUploadIsMarked()
        {
            string typeId;
            var taskId = NewTaskWithPictureType(out typeId);
            var accId = Tasks.Read(taskId).AccId.ToString();

            // A PictureParentId of zero is read back as null.
            var saved = new TaskConsumerLogic(new MyContext()).saveTaskPicture(new TaskPicture { TaskId = taskId, PictureTypeId = typeId, PictureName = "front.jpg", PictureParentId = 0 }, BackOffice);
            // This sets IsUpload on the task, found by account and task id.
            var uploaded = new TaskConsumerLogic(new MyContext()).UpdateIsUploadPicture(new APIUpdateIsUploadPicture { AccId = accId, TaskId = taskId });

            var picture = new TaskConsumerLogic(new MyContext()).GetTaskPicture(taskId, typeId);
            Assert.Equal(new object[] { saved.Result, "front.jpg", "Back Office", null }, new object[] { picture.PictureId, picture.PictureName, picture.CreateBy, picture.PictureParentId });
            Assert.Equal("200", uploaded.StatusCode);
            Assert.True(Tasks.Read(taskId).IsUpload);
            // The same call from another account finds no task and returns 404.
            Assert.Equal("404", new TaskConsumerLogic(new MyContext()).UpdateIsUploadPicture(new APIUpdateIsUploadPicture { AccId = TestData.NewAccount(), TaskId = taskId }).StatusCode);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnUpdateChangesOnlyTheFieldsGivenAndTouchesTheTask(bool backOffice)
        {
            string typeId;
            var taskId = NewTaskWithPictureType(out typeId);
            // No PictureId is given, so the call adds a picture, and Result carries the new
            // picture's id.
            var id = new TaskConsumerLogic(new MyContext()).SaveTaskPicture(new TaskPicture { TaskId = taskId, PictureTypeId = typeId, PictureName = "a.jpg", PicturePath = "task/a.jpg", PictureDesc = "old", DamageLevelCode = "D1", PictureApprove = true }).Result;
            var before = Tasks.Read(taskId).UpdateDate;

            // The update sets only PictureDesc and PictureNotApprove besides the ids.
            var update = new TaskPicture { PictureId = id, TaskId = taskId, PictureDesc = "new", PictureNotApprove = "blurred" };
            var saved = backOffice ? new TaskConsumerLogic(new MyContext()).saveTaskPicture(update, BackOffice) : new TaskConsumerLogic(new MyContext()).SaveTaskPicture(update);

            Assert.Equal(id, saved.Result);
            var p = new TaskConsumerLogic(new MyContext()).GetTaskPicture(taskId, typeId);
            // Fields left unset in the update keep their stored values. Only the description and
            // the not-approve note change.
            Assert.Equal(new object[] { "a.jpg", "task/a.jpg", "new", "D1", true, "blurred" }, new object[] { p.PictureName, p.PicturePath, p.PictureDesc, p.DamageLevelCode, p.PictureApprove, p.PictureNotApprove });
            var task = Tasks.Read(taskId);
            // Saving a picture also advances the task's UpdateDate.
            Assert.True(task.UpdateDate > before);
            // UpdateBy becomes "Back Office" when an Authentication is given. Without one it
            // equals the task's CreateBy.
            Assert.Equal(backOffice ? "Back Office" : task.CreateBy, task.UpdateBy);
        }
    }
}
