/*
 * Tests that DownloadPicture zips a task's pictures into one folder per picture group. The test
 * saves pictures with mixed approve and active flags through saveTaskPicture and writes files for
 * the ones expected under PICTURE_DIR/taskId. The saved zip is read back into a map from entry
 * name to file text, with null for folders. Pictures with approve false, active false or no path
 * are left out, while a null flag does not exclude one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BelteDor.Business.Master;
using BelteDor.Business.Utility;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using Ionic.Zip;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class DownloadPictureTests
    {
        [Fact]
        public void ZipHoldsTheApprovedPicturesInOneFolderPerPictureGroup()
        {
            var damage = NewPictureType("Damage");
            var document = NewPictureType("Document");
            var province = TestData.Unique("P");
            var context = new MyContext();
            context.Set<Province>().Add(new Province { ProvinceCode = province, ProvinceName = "Nong Khai", CreateDate = DateTime.Now });
            context.SaveChanges();
            var accId = TestData.NewAccount();
            // The values "AB-1", "23" and province "Nong Khai" become the name "AB123_NongKhai":
            // the hyphen and space are dropped and the parts joined by "_".
            var taskId = Tasks.NewNa(accId, TaskData.NewCar(accId, "AB-1", "23", "IN0066", province));
            foreach (var picture in new[]
            {
                Picture(damage, taskId + "/front.jpg", true, null),
                Picture(document, taskId + "/card.jpg", null, true),
                Picture(damage, taskId + "/refused.jpg", false, true),
                Picture(damage, taskId + "/removed.jpg", true, false),
                Picture(damage, null, true, true),
                Picture(damage, taskId + "/back.jpg", true, true),
            })
            {
                picture.TaskId = taskId;
                // Every picture must be saved with 200, so the excluded ones are left out by the
                // zip and not by a failed save.
                Assert.Equal("200", new TaskConsumerLogic(new MyContext()).saveTaskPicture(picture, null, "test").StatusCode);
            }
            // Files exist only for front, card and back, the three pictures the zip includes.
            var dir = Path.Combine(Environment.GetEnvironmentVariable("PICTURE_DIR"), taskId);
            Directory.CreateDirectory(dir);
            foreach (var name in new[] { "front", "card", "back" })
                File.WriteAllText(Path.Combine(dir, name + ".jpg"), name);

            var download = new DownloadPicture(taskId);
            var otherAccId = TestData.NewAccount();
            // A car with no province gives the name "ZZ9_", the empty province still followed by
            // "_".
            var other = new DownloadPicture(Tasks.NewNa(otherAccId, TaskData.NewCar(otherAccId, "ZZ", "9", "IN0066")));
            var saved = new MemoryStream();
            download.CreateZip().Save(saved);
            saved.Position = 0;
            // Folders map to null, so the expected map also lists the root and group folders.
            var entries = ZipFile.Read(saved).Entries.ToDictionary(e => e.FileName, e => e.IsDirectory ? null : Read(e));

            Assert.Equal(new[] { "AB123_NongKhai.zip", "ZZ9_.zip" }, new[] { download.getArchiveName(), other.getArchiveName() });
            var folder = "AB123_NongKhai/";
            // Numbering runs across groups: front and back take 01 and 02 in Damage, and card,
            // saved second, takes 03 in Document.
            Assert.Equal(new Dictionary<string, string>
            {
                { folder, null }, { folder + "Damage/", null }, { folder + "Document/", null },
                { folder + "Damage/AB123_NongKhai_Damage_01.jpg", "front" },
                { folder + "Damage/AB123_NongKhai_Damage_02.jpg", "back" },
                { folder + "Document/AB123_NongKhai_Document_03.jpg", "card" },
            }, entries);
        }

        /// <summary>
        /// Extracts an entry into memory and decodes it as UTF-8, the encoding File.WriteAllText
        /// used.
        /// </summary>
        private static string Read(ZipEntry entry)
        {
            var stream = new MemoryStream();
            entry.Extract(stream);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        /// <summary>
        /// Adds a picture type whose PictureGroup names the zip subfolder and returns its unique
        /// id.
        /// </summary>
        private static string NewPictureType(string group)
        {
            var id = TestData.Unique("PT");
            var context = new MyContext();
            context.Set<PictureType>().Add(new PictureType { PictureTypeId = id, PictureGroup = group, CreateDate = DateTime.Now });
            context.SaveChanges();
            return id;
        }

        private static TaskPicture Picture(string type, string path, bool? approve, bool? active)
        {
            return new TaskPicture { PictureTypeId = type, PicturePath = path, PictureApprove = approve, IsActive = active };
        }
    }
}
