/*
 * Sends Firebase Cloud Messaging pushes about a task to the devices registered to its account.
 * Push(Task, EPushType) builds a PushModel per device with the message template and token, plus
 * car registration and brand for NA and ISP tasks. Push(PushModel) routes each model by device
 * type to PushIOS or PushAndroid, which fill the template, POST JSON to the configured endpoint
 * and log the outcome. SendNotification is a separate sender that posts to a fixed URL and returns
 * the raw response. The Badge field is instance state written by each platform sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MideFen.Library;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using System.Web.Script.Serialization;
using BelteDor.Business.Master;
using System.Net;
using System.IO;
using log4net;
using log4net.Config;

namespace BelteDor.Business.Utility
{
    public class FCMNotification
    {
        private const string Sound = "default";
        /// <summary>
        /// Every sender in this class sends this value as the Authorization key.
        /// </summary>
        private const string ApplicationID = "YOUR_FCM_SERVER_KEY";
        private const string SenderId = "YOUR_FCM_SENDER_ID";

        public enum EApplication
        {
            BelteDorBike = 4
        }

        /// <summary>
        /// Device types that are neither iOS nor Android map to None, and Push(PushModel) sends
        /// nothing for them.
        /// </summary>
        public enum EDevice
        {
            Android,
            IOS,
            None
        }

        /// <summary>
        /// Each value reaches the device as action_id, so the numbers carry meaning beyond the
        /// names. GetMessageByStatusId has no template for None.
        /// </summary>
        public enum EPushType
        {
            None = 1008,
            ApproveImage = 1001,
            EditTask = 1002,
            ApprovePolicy = 1003,
            InApprovePolicy = 1004,
            CancelTask = 1005,
            Other = 1006,
            SurveyCallBack = 1007
        }

        /// <summary>
        /// Both platform senders set this to 1 before building a payload, so a value set by a
        /// caller does not survive a send. It is shared by every push made through the same
        /// instance.
        /// </summary>
        public int Badge = 0;

        /// <summary>
        /// Holds one message for one device, built by Push(Task, EPushType) or by a caller.
        /// </summary>
        public class PushModel
        {
            public string DeviceToken { get; set; }
            public string AlertMessage { get; set; }
            public EPushType Type { get; set; }
            public string TaskId { get; set; }
            public string CarRegis { get; set; }
            public string CarRegisFront { get; set; }
            public string CarRegisBack { get; set; }
            public string CarBrandName { get; set; }
            public string Application { get; set; }
            public EDevice DeviceType { get; set; }
            public int TotalAssign { get; set; }
            public string TaskTypeId { get; set; }
        }

        /// <summary>
        /// Templates are filled by string.Format with {0} as (Inspection) for ISP tasks and (Claim)
        /// otherwise, {1} as the car registration and {2} as the brand; a null argument becomes
        /// empty text. EditTask for an ISP task with registration 1AB 234 and brand X gives
        /// "(Inspection) Please verify your task on 1AB 234 X". Other has no placeholders and
        /// passes through unchanged.
        /// </summary>
        public class PushMessage
        {
            public const string ApproveImage = "{0} Your images have been approved on {1} {2}";
            public const string EditTask = "{0} Please verify your task on {1} {2}";
            public const string CancelTask = "{0}  You cannot provide information as required on {1} {2}, we have to cancel this task.";
            public const string ApprovePolicy = "{0} Your task has been approved on {1} {2}";
            public const string InApprovePolicy = "{0} Your task has been rejected on {1} {2}";
            public const string Other = "other reason";
            public const string SurveyCallBack = "{0} The insurance will contact you soon. {1} {2}";
        }

        public FCMNotification()
        {
        }

        /// <summary>
        /// Posts a plain notification payload to a fixed FCM URL rather than the configured
        /// endpoint, and returns the server's response body unparsed. Any error, including an HTTP
        /// error status, reaches the caller.
        /// </summary>
        public string SendNotification(string deviceId, string message)
        {
            try
            {
                WebRequest tRequest = WebRequest.Create("https://fcm.googleapis.com/fcm/send");
                tRequest.Method = "post";
                tRequest.ContentType = "application/json";

                var data = new
                {
                    to = deviceId,
                    notification = new
                    {
                        body = message,
                        title = "",
                        clickAction = "myicon",
                        icon = "myicon"
                    },
                    priority = 3
                };

                var serializer = new JavaScriptSerializer();
                var json = serializer.Serialize(data);
                Byte[] byteArray = Encoding.UTF8.GetBytes(json);

                // The "name: value" form of Headers.Add adds a header named Authorization that
                // carries the key.
                tRequest.Headers.Add(string.Format("Authorization: key={0}", ApplicationID));
                tRequest.Headers.Add(string.Format("Sender: id={0}", SenderId));
                // The length must match the bytes written and must be set before the request
                // stream is opened.
                tRequest.ContentLength = byteArray.Length;

                using (Stream dataStream = tRequest.GetRequestStream())
                {
                    dataStream.Write(byteArray, 0, byteArray.Length);

                    // The body is fully written before GetResponse, which sends the request and
                    // waits for the reply.
                    using (WebResponse tResponse = tRequest.GetResponse())
                    {
                        using (Stream dataStreamResponse = tResponse.GetResponseStream())
                        {
                            using (StreamReader tReader = new StreamReader(dataStreamResponse))
                            {
                                String responseFromFirebaseServer = tReader.ReadToEnd();

                                return responseFromFirebaseServer;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Sends one push per device on the account that owns the task, with the same template and
        /// type for each device. Car registration and brand are filled only for NA tasks that have
        /// CarInfo and for ISP tasks. In every other case they stay null, which string.Format turns
        /// into empty text.
        /// </summary>
        public void Push(BelteDor.DataAccess.Entity.Task TaskData, EPushType PushType)
        {
            AccountProfileLogic accountLogic = new AccountProfileLogic();
            try
            {

                // Failures here, such as a missing profile or device list, and failures in
                // GetEDevice leave through the bare throw and stop the loop. Failures inside the
                // platform senders are logged there and do not stop it.
                List<AccountDevice> accountDevice = accountLogic.GetAccountProfileById(TaskData.AccId.ToString()).AccountDevices;

                foreach (var item in accountDevice)
                {
                    PushModel pushModel = new PushModel()
                    {
                        AlertMessage = GetMessageByStatusId(PushType),
                        Application = item.AppId,
                        DeviceToken = item.Token,
                        DeviceType = GetEDevice(item.DeviceType),
                        TaskId = TaskData.TaskId,
                        TaskTypeId = TaskData.TaskTypeId
                    };

                    // For NA tasks the registration and brand come from CarInfo. The brand is
                    // looked up by id only when the brand object is not loaded, and it stays empty
                    // when neither source gives a name.
                    if (TaskData.CarInfo != null && TaskData.TaskTypeId == EnumTaskTypeName.NA.ToString())
                    {
                        pushModel.CarRegis = TaskData.CarInfo.CarRegisFront.CheckStringNull() + " " +
                            TaskData.CarInfo.CarRegisBack.CheckStringNull();

                        pushModel.CarBrandName = "";
                        if (TaskData.CarInfo.CarBrand != null)
                        {
                            pushModel.CarBrandName = TaskData.CarInfo.CarBrand.BrandName;
                        }
                        else if (!string.IsNullOrEmpty(TaskData.CarInfo.CarBrandId))
                        {
                            CarBrandLogic carBrand = new CarBrandLogic();
                            BelteDor.DataAccess.Entity.CarBrand brand = carBrand.GetCarBrandById(TaskData.CarInfo.CarBrandId);
                            pushModel.CarBrandName = brand != null ? brand.BrandName : "";
                        }
                    }
                    else if (TaskData.TaskTypeId == EnumTaskTypeName.ISP.ToString())
                    {
                        pushModel.CarRegis = TaskData.CarRegisFront.CheckStringNull() + " " +
                            TaskData.CarRegisBack.CheckStringNull();

                        pushModel.CarBrandName = "";
                        if (TaskData.CarBrand != null)
                        {
                            pushModel.CarBrandName = TaskData.CarBrand.BrandName;
                        }
                        else if (!string.IsNullOrEmpty(TaskData.CarBrandId))
                        {
                            CarBrandLogic carBrand = new CarBrandLogic();
                            BelteDor.DataAccess.Entity.CarBrand brand = carBrand.GetCarBrandById(TaskData.CarBrandId);
                            pushModel.CarBrandName = brand != null ? brand.BrandName : "";
                        }
                    }

                    pushModel.Type = PushType;

                    Push(pushModel);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Devices typed None get nothing, and no log entry is written.
        /// </summary>
        public void Push(PushModel PushData)
        {
            if (PushData.DeviceType == EDevice.Android)
            {
                PushAndroid(PushData);
            }
            else if (PushData.DeviceType == EDevice.IOS)
            {
                PushIOS(PushData);
            }
        }

        /// <summary>
        /// Sends one device an iOS-style payload. The data block carries the ids the app reads, and
        /// the notification block, with sound and badge, is what the system shows.
        /// </summary>
        private void PushIOS(PushModel PushData)
        {
            try
            {
                Badge = 1;
                string messageBody = string.Format(PushData.AlertMessage, (PushData.TaskTypeId == EnumTaskTypeName.ISP.ToString()) ? "(Inspection)" : "(Claim)", PushData.CarRegis, PushData.CarBrandName);
                string DeviceID = PushData.DeviceToken;

                WebRequest tRequest;

                tRequest = WebRequest.Create(BelteDor.DataAccess.Configurator.FireBaseFcmPush);
                tRequest.Method = "post";
                tRequest.ContentType = "application/json";

                string jsonString = "";
                if (Badge > 0)
                {
                    var data = new
                    {
                        to = DeviceID,  //device id
                        data = new
                        {
                            body = messageBody,
                            badge = Badge,
                            action_id = (int)PushData.Type,
                            task_id = PushData.TaskId,
                            task_type_id = PushData.TaskTypeId
                        },
                        notification = new
                        {
                            body = messageBody,
                            sound = Sound,
                            badge = Badge
                        },
                        priority = "high",
                        Priority = 3
                    };

                    // Newtonsoft keeps the case of property names, so priority and Priority go out
                    // as two separate keys.
                    jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(data);
                }
                else
                {
                    var data = new
                    {
                        to = DeviceID,  //device id
                        data = new
                        {
                            body = messageBody,
                            badge = Badge,
                            action_id = (int)PushData.Type,
                            task_id = PushData.TaskId,
                            task_type_id = PushData.TaskTypeId
                        },
                        notification = new
                        {
                            body = messageBody,
                            sound = Sound
                        },
                        priority = "high",
                        Priority = 3
                    };

                    jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(data);
                }

                Byte[] byteArray = Encoding.UTF8.GetBytes(jsonString);

                tRequest.Headers.Add(string.Format("Authorization: key={0}", ApplicationID));
                tRequest.Headers.Add(string.Format("Sender: id={0}", SenderId));
                tRequest.ContentLength = byteArray.Length;
                tRequest.ContentType = "application/json";

                using (Stream dataStream = tRequest.GetRequestStream())
                {
                    dataStream.Write(byteArray, 0, byteArray.Length);

                    using (WebResponse tResponse = tRequest.GetResponse())
                    {
                        using (Stream dataStreamResponse = tResponse.GetResponseStream())
                        {
                            using (StreamReader tReader = new StreamReader(dataStreamResponse))
                            {
                                String responseFromFirebaseServer = tReader.ReadToEnd();

                                var response = Newtonsoft.Json.JsonConvert.DeserializeObject<FCMResponse>(responseFromFirebaseServer);
                                // With a single "to" target the response holds one result, so
                                // results[0] belongs to this device. Counts other than exactly 1
                                // are logged neither as sent nor as failed.
                                if (response.success == 1)
                                {
                                    NotificationSent("IOS", response.results[0].message_id);
                                }
                                else if (response.failure == 1)
                                {
                                    NotificationFailed("IOS", jsonString, response.results[0].error);
                                }
                            }
                        }
                    }
                }




            }
            catch (Exception ex)
            {
                // Network errors, HTTP error statuses and unreadable responses end up here. Only
                // the message is logged and nothing is thrown, so callers and the device loop
                // carry on.
                logger.Error("Method Push : " + ex.Message);
            }
        }

        /// <summary>
        /// Sends a data-only payload with no notification block, which leaves showing the message
        /// to the app. The body is filled from the template the same way as for iOS.
        /// </summary>
        private void PushAndroid(PushModel PushData)
        {
            try
            {
                WebRequest tRequest;

                tRequest = WebRequest.Create(BelteDor.DataAccess.Configurator.FireBaseFcmPush);
                tRequest.Method = "post";
                tRequest.ContentType = "application/json";
                string jsonString = "";

                Badge = 1;
                var data = new
                {
                    to = PushData.DeviceToken,
                    data = new
                    {
                        body = string.Format(PushData.AlertMessage, (PushData.TaskTypeId == EnumTaskTypeName.ISP.ToString()) ? "(Inspection)" : "(Claim)", PushData.CarRegis, PushData.CarBrandName),
                        badge = Badge,
                        action_id = (int)PushData.Type,
                        task_id = PushData.TaskId,
                        task_type_id = PushData.TaskTypeId
                    },
                    priority = "high",
                    Priority = 3
                };

                jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(data);
                Byte[] byteArray = Encoding.UTF8.GetBytes(jsonString);

                tRequest.Headers.Add(string.Format("Authorization: key={0}", ApplicationID));
                tRequest.Headers.Add(string.Format("Sender: id={0}", SenderId));
                tRequest.ContentLength = byteArray.Length;
                tRequest.ContentType = "application/json";

                using (Stream dataStream = tRequest.GetRequestStream()) // Dispose after use
                {
                    dataStream.Write(byteArray, 0, byteArray.Length);

                    using (WebResponse tResponse = tRequest.GetResponse()) //real HTTP Request send // Dispose after use
                    {
                        using (Stream dataStreamResponse = tResponse.GetResponseStream()) // get HTTP response from HTTP req. // Dispose after use
                        {
                            using (StreamReader tReader = new StreamReader(dataStreamResponse)) // Dispose after use
                            {
                                String responseFromFirebaseServer = tReader.ReadToEnd(); //read the content from firebase

                                var response = Newtonsoft.Json.JsonConvert.DeserializeObject<FCMResponse>(responseFromFirebaseServer);
                                if (response.success == 1)
                                {
                                    NotificationSent("ANDROID", response.results[0].message_id);
                                }
                                else if (response.failure == 1)
                                {
                                    NotificationFailed("ANDROID", jsonString, response.results[0].error);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Method Push : " + ex.Message);
            }
        }

        /// <summary>
        /// Maps a push type to its template. None and any other value give an empty template, so
        /// the pushed body is empty.
        /// </summary>
        private string GetMessageByStatusId(EPushType PushType)
        {
            switch (PushType)
            {
                case EPushType.ApproveImage:
                    return PushMessage.ApproveImage;
                case EPushType.EditTask:
                    return PushMessage.EditTask;
                case EPushType.CancelTask:
                    return PushMessage.CancelTask;
                case EPushType.ApprovePolicy:
                    return PushMessage.ApprovePolicy;
                case EPushType.InApprovePolicy:
                    return PushMessage.InApprovePolicy;
                case EPushType.SurveyCallBack:
                    return PushMessage.SurveyCallBack;
                case EPushType.Other:
                    return PushMessage.Other;
               
                default:
                    return "";
            }
        }

        /// <summary>
        /// Compares case-insensitively through ToLower: ios or IOS gives IOS, ad gives Android and
        /// anything else gives None. A null DeviceType throws, and since this is called while the
        /// model is built, the exception escapes Push(Task, EPushType).
        /// </summary>
        private EDevice GetEDevice(string DeviceType)
        {
            string sIOS = "ios";
            string sAndroid = "ad";
            if (DeviceType.ToLower() == sIOS)
            {
                return EDevice.IOS;
            }
            else if (DeviceType.ToLower() == sAndroid)
            {
                return EDevice.Android;
            }
            else
                return EDevice.None;
        }

        /// <summary>
        /// Static, so every instance logs through the same logger, which the static helpers below
        /// also use.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(FCMNotification));
        private static void NotificationSent(String sender, String notification)
        {
            logger.Info("Sent: " + sender + " -> " + notification);
        }

        /// <summary>
        /// Logs the platform, then the FCM error text, then the whole JSON payload that was sent.
        /// </summary>
        private static void NotificationFailed(String sender, String notification, String notificationFailureException)
        {
            logger.Error("Failure: " + sender + " -> " + notificationFailureException + " -> " + notification);
        }

        /// <summary>
        /// Property names mirror the keys of the FCM JSON response so Newtonsoft can fill them;
        /// only success, failure and results are read here.
        /// </summary>
        public class FCMResponse
        {
            public long multicast_id { get; set; }
            public int success { get; set; }
            public int failure { get; set; }
            public int canonical_ids { get; set; }
            public List<FCMResult> results { get; set; }
        }

        public class FCMResult
        {
            public string error { get; set; }
            public string message_id { get; set; }
        }

        public class FCMPushNotification
        {
            public FCMPushNotification()
            {
            }

            public bool Successful { get; set; }
            public string Response { get; set; }
            public Exception Error { get; set; }
            public string Id { get; set; }
        }
    }
}
