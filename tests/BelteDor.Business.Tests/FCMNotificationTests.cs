/*
 * Tests that approving an inspection task's images pushes a message to each of the owner's devices
 * in the shape that device type expects. The Devices helpers subscribe fresh tokens through
 * AccountProfileLogic, seed a car brand, and later read back the JSON payloads written as files
 * into the PUSH_DIR folder, matching them on their "to" field. The test then checks three cases:
 * the Android token gets a data-only payload, the iOS token gets data plus a notification with a
 * badge, and the "web" token gets nothing.
 */
using System;
using System.IO;
using System.Linq;
using BelteDor.Business.Master;
using BelteDor.Business.Utility;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using Newtonsoft.Json.Linq;
using Xunit;
using static BelteDor.Business.Utility.FCMNotification;

namespace BelteDor.Business.Tests
{
    /// <summary>Devices, and the payloads the FCM stand-in recorded for them.</summary>
    internal static class Devices
    {
        /// <summary>
        /// Each call registers a new unique token, so Pushes can pick out this test's payloads
        /// among files left by other tests in the same folder. The test fails with the system error
        /// message unless the status is "200".
        /// </summary>
        public static string Subscribe(string accId, string deviceType)
        {
            var token = TestData.Unique("device-");
            var subscribed = new AccountProfileLogic(new MyContext()).Subscribe(new APIDevice { accId = accId, appId = "app", deviceType = deviceType, token = token });
            Assert.True(subscribed.StatusCode == "200", subscribed.SystemErrorMessage);
            return token;
        }

        public static JObject[] Pushes(string token)
        {
            var dir = Environment.GetEnvironmentVariable("PUSH_DIR");
            // When PUSH_DIR is unset or the folder does not exist, this yields no payloads instead
            // of throwing, so a check that expects none still passes.
            var files = Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
            // Every file in the folder is parsed, including those of other tests, and only
            // payloads addressed to this token are kept.
            return files.Select(f => JObject.Parse(File.ReadAllText(f))).Where(p => (string)p["to"] == token).ToArray();
        }

        public static string NewBrand()
        {
            // The brand name is unique so that the expected message body, which ends with the
            // brand name, cannot match another test's push.
            var brand = new CarBrand { BrandId = TestData.Unique("B"), BrandName = TestData.Unique("Brand "), CreateDate = DateTime.Now };
            var repo = new Repository<CarBrand>(new MyContext());
            repo.Add(brand);
            repo.SaveChanges();
            return brand.BrandId;
        }
    }

    public class FCMNotificationTests
    {
        [Fact]
        public void PushSendsAnAndroidDataPayloadAndAnIOSNotificationToEachDeviceOfTheOwner()
        {
            var accId = TestData.NewAccount();
            var android = Devices.Subscribe(accId, "AD");
            var ios = Devices.Subscribe(accId, "iOS");
            var other = Devices.Subscribe(accId, "web");
            // The task is read back after it is made so that its CarBrand is available for
            // building the expected body.
            var task = Tasks.Read(Tasks.NewIsp(accId, "IN0066", brandId: Devices.NewBrand()));

            new FCMNotification().Push(task, EPushType.ApproveImage);

            var body = "(Inspection) Your images have been approved on 1กข 5555 " + task.CarBrand.BrandName;
            var toAndroid = (JObject)Devices.Pushes(android).Single()["data"];
            var toIos = Devices.Pushes(ios).Single();
            Assert.Equal(new object[] { body, 1001, task.TaskId, "ISP" }, new object[] { (string)toAndroid["body"], (int)toAndroid["action_id"], (string)toAndroid["task_id"], (string)toAndroid["task_type_id"] });
            // The Android payload has no "notification" key, so the text travels only in "data".
            Assert.Null(Devices.Pushes(android).Single()["notification"]);
            // The iOS payload repeats the body in both "data" and "notification" and sets the
            // badge to 1.
            Assert.Equal(new object[] { body, 1001, body, 1 }, new object[] { (string)toIos["data"]["body"], (int)toIos["data"]["action_id"], (string)toIos["notification"]["body"], (int)toIos["notification"]["badge"] });
            Assert.Empty(Devices.Pushes(other));
        }
    }
}
