/*
 * Serves motorbike task data for one account and links a scanned task code to that account's car.
 * GetTasks and GetTask find the account-to-task mapping rows through MappingCarTaskBikeLogic, load
 * each task through TaskLogic, and turn it into API response objects; only the single-task
 * response also carries filtered pictures. ScanTaskQRCodeAndAddCar gets a task ID from a generated
 * code, builds a consumer car from the task's car with ConvertCarInfoToConsumerCarInfo, which
 * splits the registration with SplitCarRegisToCarRegisFrontAndCarRegisBack, then adds or reuses
 * that car and saves the mapping inside one database transaction. Logic objects built with
 * _context share it, so the transaction begun on it covers their work; TaskLogic and the scan-log
 * logic are created without it.
 */
using MideFen.Library;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BelteDor.DataAccess.Object.API;
using log4net;
using BelteDor.DataAccess;
using MideFen.Business.Master;

namespace BelteDor.Business.Master
{
    /// <summary>
    /// Logic ที่เกี่ยวกับ pk_task
    /// </summary>
    public class TaskBikeLogic
    {
        #region "Attribute"

        /// <summary>
        /// log4net logger
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(TaskBikeLogic));

        #endregion

        #region "Constructor"

        /// <summary>
        /// Database context passed to every mapping, account and car logic object this class
        /// creates, so their reads and writes run on one connection and in one transaction.
        /// </summary>
        private DataAccess.MyContext _context = null;
        /// <summary>
        /// Language for every date string the converters produce. Only the language constructor
        /// assigns it, so an instance built from a supplied context formats dates with
        /// string.Empty.
        /// </summary>
        private string _language = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public TaskBikeLogic(string language = "th")
        {
            // A new context is created for this instance alone; the default language is "th".
            _context = new DataAccess.MyContext();
            _language = language;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TaskBikeLogic(DataAccess.MyContext context)
        {
            // Uses the caller's context, so the caller's open transactions and tracked entities
            // are shared with this instance.
            _context = context;
        }

        #endregion

        #region "Method"


        /// <summary>
        /// Finds the task by account identifier.
        /// </summary>
        /// <param name="accId">The account identifier.</param>
        /// <returns></returns>
        public BaseResult<APITaskBikeListResponse> GetTasks(string accId)
        {
            // Result stays null when the mapping lookup returns null or when an exception is
            // caught.
            var result = new BaseResult<APITaskBikeListResponse>();
            try
            {
                var mappingCarTaskLogic = new MappingCarTaskBikeLogic(_context);
                // Guid.Parse throws FormatException for an accId that is not a GUID; the catch
                // below reports it through SystemError.
                var mappingCarTasks = mappingCarTaskLogic.GetMappingCarTaskBikes(Guid.Parse(accId));

                // A null mapping list leaves Result null, while an empty list gives a response
                // with an empty Tasks list.
                if (mappingCarTasks != null)
                {
                    result.Result = new APITaskBikeListResponse();
                    result.Result.Tasks = new List<APITaskBikesResponse>();
                    // TaskLogic is created without _context, so the task reads do not go through
                    // the shared context.
                    var taskLogic = new MideFen.Business.Master.TaskLogic();
                    foreach (var mapCarTask in mappingCarTasks)
                    {
                        // Each mapping row needs its own task lookup, and a task ID that no longer
                        // resolves is skipped with no error, so the list can be shorter than the
                        // mappings.
                        var dbTask = taskLogic.GetTaskById(mapCarTask.TaskId);
                        if (dbTask != null)
                        {
                            APITaskBikesResponse task = ConvertTaskInfoToAPITaskBikesResponse(dbTask);
                            result.Result.Tasks.Add(task);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the converter on a task with missing related
                // data, ends here, and SystemError reports it on the result.
                result.SystemError(ex);
            }
            return result;
        }

        /// <summary>
        /// Gets the task.
        /// </summary>
        /// <param name="accId">The acc identifier.</param>
        /// <param name="taskId">The task identifier.</param>
        /// <returns></returns>
        public BaseResult<APITaskBikeInfoResponse> GetTask(string accId, string taskId)
        {
            var result = new BaseResult<APITaskBikeInfoResponse>();
            try
            {
                var mappingCarTaskLogic = new MappingCarTaskBikeLogic(_context);
                // The mapping is checked first, so a task that exists but is not mapped to this
                // account is reported as not found, the same as a missing task.
                var mapCarTask = mappingCarTaskLogic.GetMappingCarTaskBike(Guid.Parse(accId), taskId);
                if (mapCarTask == null)
                {
                    result.DataNotFound("");
                    return result;
                }

                var taskLogic = new MideFen.Business.Master.TaskLogic();
                // The task is loaded by the taskId argument, not by the mapping row's value; both
                // refer to the same task because the mapping was found with that ID.
                var task = taskLogic.GetTaskById(taskId);
                if (task == null)
                {
                    result.DataNotFound("");
                    return result;
                }

                // Unlike the list method, this response includes the task's pictures.
                result.Result = ConvertTaskInfoToAPITaskBikeInfoResponse(task);
            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }
            return result;
        }

        /// <summary>
        /// Scans the task qr code and add car.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>
        /// เอาไว้เช็กดูว่า add สําเร็จมั้ย if result true  add ได้ if result false ไม่สามารถทําได้ insert error
        /// </returns>
        public BaseResult<bool?> ScanTaskQRCodeAndAddCar(APIScanTaskQRCodeRequest request)
        {
            var result = new BaseResult<bool?>();
            // The transaction is opened on _context, so the account, car and mapping logic objects
            // below, all built with _context, take part in it.
            using (System.Data.Entity.DbContextTransaction dbContextTransaction = _context.Database.BeginTransaction())
            {
                try
                {
                    var accountProfileLogic = new AccountProfileLogic(_context);
                    // The account profile is not null-checked; a missing account makes the name
                    // concatenation below throw, which leads to the rollback in the catch.
                    var dataAccount = accountProfileLogic.GetAccountProfileById(request.AccId);

                    var consumerName = dataAccount.FirstName + " " + dataAccount.LastName;
                    // The task ID comes from the generated code through a static TaskLogic helper.
                    // That code is used again at the end to decide whether to write the scan log.
                    var taskId = MideFen.Business.Master.TaskLogic.GetTaskIdFromTaskGenerateCode(request.TaskGenerateCode);

                    var taskLogic = new MideFen.Business.Master.TaskLogic();
                    var task = taskLogic.GetTaskById(taskId);
                    //สาเหตุที่ต้อง register ซ้ำ  เนื่องจาก ONE ไม่ได้มีการสร้าง car ให้เป็น  bike และไม่ได้ใส่  carRegis ใน task ทางเราจึงไม่รู้ว่าควรใส่ carRegisFornt  carRegisBack เท่าไร
                    if (task == null)
                    {
                        // Returning inside the using block leaves the transaction uncommitted when
                        // it is disposed, so nothing from this call is saved.
                        result.DataNotFound("");
                        return result;
                    }

                    var carInfoLogic = new CarInfoLogic(_context);
                    var carInfo = task.CarInfo;
                    //จะต้อง convert ให้เป็น ConsumerCarInfo ---มี comment สาเหตุที่ถึงได้ convert ไว้ด้านล่าง method
                    var consumerCarInfo = ConvertCarInfoToConsumerCarInfo(carInfo, task, dataAccount);
                    // Null here means the task has no car info, and that is reported as not found
                    // too.
                    if (consumerCarInfo == null)
                    {
                        result.DataNotFound("");
                        return result;
                    }
                    //คน subcase 16 เวลา apply นโยบาย เขาใช้ First Partyname ดังนั้ำจะได้ Aaccdient ของ user คนนึง เข้ามาติด task ของอีกคน
                    //ดังนั้น ตรง check policy นั้น จะต้อง bypass condition ของ task ต้ิง
                    var isDuplicateCar = carInfoLogic.IsDuplicateCar(new APICarInfoRequest()
                    {
                        AccId = request.AccId,
                        CarRegisFront = consumerCarInfo.CarRegisFront,
                        CarRegisBack = consumerCarInfo.CarRegisBack,
                        CarRegisProvinceCode = consumerCarInfo.CarRegisProvinceCode
                    });

                    // Both branches below assign carId, so it ends up as either the new car's ID
                    // or the ID of the car the account already has.
                    int carId = 0;
                    //SaveMappingTaskCar
                    if (isDuplicateCar == false)
                    {
                        //เพิ่ม car + เพิ่ม policy ถ้ามี (subcase 16)
                        carInfoLogic.AddCar(consumerCarInfo);
                        // The new car's ID is read back from the same entity object that was
                        // passed to AddCar.
                        carId = consumerCarInfo.CarId;
                    }
                    else
                    {
                        // The existing car is found by the same four values used in the duplicate
                        // check: account, front and back registration, and province code. The
                        // lookup result is used without a null check.
                        var carInfoReal = carInfoLogic.GetCarInfoByCarRegis(request.AccId, consumerCarInfo.CarRegisFront, consumerCarInfo.CarRegisBack, consumerCarInfo.CarRegisProvinceCode);
                        carId = carInfoReal.CarId;
                    }


                    var mappingCarTaskLogic = new MappingCarTaskBikeLogic(_context);
                    // The mapping is saved only once per account and task, so a second scan of the
                    // same task still commits and returns true without adding a row.
                    if (!mappingCarTaskLogic.IsDuplicateMappingCarTaskBike(dataAccount.AccId, taskId))
                    {
                        mappingCarTaskLogic.SaveMappingCarTaskBike(new DataAccess.Entity.MappingCarTaskBike()
                        {
                            AccId = dataAccount.AccId,
                            CarId = carId,
                            TaskId = taskId
                        });
                    }

                    // The commit happens before the scan log is written, so the log is outside the
                    // transaction; a failure while writing the log reaches the catch after the
                    // commit, with Result already true.
                    dbContextTransaction.Commit();
                    // Result is set to true right after the commit. The catch reads it to tell a
                    // failure before the commit, which is rolled back, from one after it, which is
                    // not.
                    result.Result = true;

                    //กรณีได้ Task ใหม่     สร้าง SurveyorQRCodeTaskLog
                    var surveyorQRCodeTaskLogLogic = new MideFen.Business.Master.SurveyorQRCodeTaskLogLogic();
                    // The duplicate check takes only the generated code, so only the first scan of
                    // a code writes a log row, whichever account scans it.
                    if (!surveyorQRCodeTaskLogLogic.IsDuplicateTaskGenerateCode(request.TaskGenerateCode))
                    {
                        var surveyorQRCodeTaskLog = new MideFen.DataAccess.Entity.SurveyorQRCodeTaskLog();
                        surveyorQRCodeTaskLog.CustomerAccId = dataAccount.AccId;
                        // The surveyor recorded in the log is the account the task is assigned to.
                        surveyorQRCodeTaskLog.SurveyorAccId = task.assignAccId;
                        surveyorQRCodeTaskLog.TaskGenerateCode = request.TaskGenerateCode;
                        surveyorQRCodeTaskLog.TaskId = taskId;
                        surveyorQRCodeTaskLogLogic.SaveSurveyorQRCodeTaskLog(surveyorQRCodeTaskLog);
                    }
                }
                catch (Exception ex)
                {
                    // Every exception is reported through SystemError, so the caller gets a result
                    // and not a throw; only a transaction not yet committed is rolled back.
                    if (result.Result != true) dbContextTransaction.Rollback();
                    // After a failure past the commit, the car and mapping stay saved and the
                    // result still reports the error.
                    result.SystemError(ex);
                }
            }
            return result;
        }




        public DataAccess.Entity.CarInfo ConvertCarInfoToConsumerCarInfo(MideFen.DataAccess.Entity.CarInfo carInfo, MideFen.DataAccess.Entity.Task task, DataAccess.Entity.AccountProfile dataAccount)
        {
            // Both the car and policy audit fields record this full name as the creator and
            // updater.
            var consumerName = dataAccount.FirstName + " " + dataAccount.LastName;
            // A null car returns null, and the caller then reports the task as not found.
            if (carInfo == null) return null;

            var consumerCarInfo = new DataAccess.Entity.CarInfo();
            consumerCarInfo.AccId = dataAccount.AccId;
            // The split always returns two elements. For "1กข1234" the front becomes "1กข" and the
            // back "1234".
            string[] carRegisInfo = SplitCarRegisToCarRegisFrontAndCarRegisBack(carInfo.carRegis);
            consumerCarInfo.CarRegisFront = carRegisInfo[0].TrimAndNullDisplayEmtry();
            consumerCarInfo.CarRegisBack = carRegisInfo[1].TrimAndNullDisplayEmtry();
            // Province, brand and model IDs are copied as they are from the task's car. The new
            // car is active, with both create and update dates set to now.
            consumerCarInfo.CarRegisProvinceCode = carInfo.carRegisProvinceCode;
            consumerCarInfo.CarBrandId = carInfo.carBrandId;
            consumerCarInfo.CarModelId = carInfo.carModelId;
            consumerCarInfo.IsActive = true;
            consumerCarInfo.CreateDate = DateTime.Now;
            consumerCarInfo.CreateBy = consumerName;
            consumerCarInfo.UpdateDate = DateTime.Now;
            consumerCarInfo.UpdateBy = consumerName;

            //คน subcase 16 ใน TH พอ  portal add car มา จะเป็น type car แบบ insur
            // ดังนั้น Portal จะต้อง gen car info insur ให้ด้วย
            consumerCarInfo.CarPolicy = new DataAccess.Entity.CarPolicy();
            // The policy insurer defaults to the task's insurer. When the task's car has no
            // policyInsurerId, the policy gets only this value and no dates or audit fields.
            consumerCarInfo.CarPolicy.PolicyInsId = task.insId;

            //ถ้า ONE ส่ง insurance car มาให้            
            if (!string.IsNullOrEmpty(carInfo.policyInsurerId))
            {
                // A non-empty policyInsurerId on the task's car overrides the task's insurer and
                // supplies the policy start and end dates.
                consumerCarInfo.CarPolicy.PolicyInsId = carInfo.policyInsurerId;
                consumerCarInfo.CarPolicy.PolicyStartdate = carInfo.policyStartDate;
                consumerCarInfo.CarPolicy.PolicyEnddate = carInfo.policyEndDate;


                // Audit fields on the policy are set only in this branch.
                consumerCarInfo.CarPolicy.CreateDate = DateTime.Now;
                consumerCarInfo.CarPolicy.CreateBy = consumerName;
                consumerCarInfo.CarPolicy.UpdateDate = DateTime.Now;
                consumerCarInfo.CarPolicy.UpdateBy = consumerName;
            }
            return consumerCarInfo;
        }



        /// <summary>
        /// Converts the task to API task bikes response.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <returns></returns>
        public APITaskBikesResponse ConvertTaskInfoToAPITaskBikesResponse(MideFen.DataAccess.Entity.Task task)
        {
            // A null task gives a null response. GetTasks never passes null, because it skips
            // tasks that were not found.
            if (task == null) return null;

            // Expects task.CarInfo to be non-null, and for "INS" tasks also task.Inspection, since
            // both are read without checks. Each logo is Configurator.PathLogo with the stored
            // file name added to it, and every date is formatted in _language.
            var apiTask = new APITaskBikesResponse
            {
                CarRegis = task.CarInfo.carRegis,
                CarRegisProvice = (task.CarInfo.carRegisProvince == null ? null : new APIProvince
                {
                    geoID = task.CarInfo.carRegisProvince.geoID,
                    provinceCode = task.CarInfo.carRegisProvince.provinceCode,
                    provinceName = task.CarInfo.carRegisProvince.provinceName
                }),
                CarYear = task.CarInfo.carYear.ToString(),
                CarBrand = (task.CarInfo.carBrand == null ? null : new SyncCarBrand
                {
                    CarBrandId = task.CarInfo.carBrand.carBrandId,
                    CarBrandName = task.CarInfo.carBrand.carBrandName,
                    Logo = Configurator.PathLogo + task.CarInfo.carBrand.logo
                }),
                CarModel = (task.CarInfo.carModel == null ? null : new SyncCarModel
                {
                    CarModelId = task.CarInfo.carModel.carModelId,
                    CarModelName = task.CarInfo.carModel.carModelName,
                }),
                ClaimInfo = (
                    task.Na != null ?
                    new APIClaimInfo
                    {
                        AccidentDetail = task.Na.naAccidentDetail,
                        PolicyClaimNo = task.CarInfo.policyClaimNo,
                        ResultCaseDescription = ((task.Na.resultCase != null) ? task.Na.resultCase.ResultCaseName : ""),
                        AccidentDate = task.AccidentDate.ConvertDateTimeToString("yyyy-MM-dd HH:mm:ss", _language),
                        AccidentDateText = task.AccidentDate.ConvertDateTimeToString("dd MMM yy", _language), //ใช้บน portal และ web Surveyor
                        AccidentTimeText = task.AccidentDate.ConvertDateTimeToString("HH:mm", _language)  //ใช้บน portal และ web Surveyor
                    } : null

                ),
                CreateDate = task.createDate.ConvertDateTimeToString("dd MMM yy", _language),
                PolicyInsurer = (task.Insurers == null ? null : new SyncInsurer
                {
                    InsurerId = task.Insurers.InsID,
                    InsurerName = task.Insurers.InsName,
                    Logo = Configurator.PathLogo + task.Insurers.logo,
                }),
                PolicyOwner = (task.taskTypeId == "INS" ? task.Inspection.ispPolicyPerson : task.CarInfo.policyOwner),
                PolicyNo = (task.taskTypeId == "INS" ? task.Inspection.ispVPolicyNo : task.CarInfo.policyNo),
                ScheduleDate = task.scheduleDate.ConvertDateTimeToString("yyyy-MM-dd HH:mm:ss", _language),
                ScheduleDateText = task.scheduleDate.ConvertDateTimeToString("dd MMM yy", _language), //ใช้บน portal และ web Surveyor
                ScheduleTimeText = task.scheduleDate.ConvertDateTimeToString("HH:mm", _language), //ใช้บน portal และ web Surveyor
                ScheduleLatitude = task.scheduleLatitude,
                ScheduleLongitude = task.scheduleLongitude,
                SchedulePlance = task.schedulePlance,
                SurveyorName = (task.assignAcc != null ? task.assignAcc.first_name + " " + task.assignAcc.last_name : ""),
                TaskID = task.taskId,
                TaskProcess = (task.taskProcess == null ? null : new APITaskProcess
                {
                    TaskProcessId = task.taskProcess.taskProcessId.ToString(),
                    TaskProcessName = task.taskProcess.taskProcessName
                }),
                TaskType = (task.taskType == null ? null : new APITaskType
                {
                    TaskTypeId = task.taskType.taskTypeId,
                    Sort = task.taskType.sort,
                    TaskTypeName = task.taskType.taskTypeName
                }),
            };
            // Related objects that are null (province, brand, model, claim, insurer, process,
            // type) come out as null sub-objects, and a missing surveyor comes out as an empty
            // name.
            return apiTask;

        }

        /// <summary>
        /// Builds the same fields as ConvertTaskInfoToAPITaskBikesResponse plus TaskPictures, so a
        /// change to the shared fields has to be made in both methods.
        /// </summary>
        public APITaskBikeInfoResponse ConvertTaskInfoToAPITaskBikeInfoResponse(MideFen.DataAccess.Entity.Task task)
        {
            if (task == null) return null;

            // Has the same preconditions as the list converter: task.CarInfo must be present, and
            // task.Inspection too for "INS" tasks.
            var apiTask = new APITaskBikeInfoResponse
            {
                CarRegis = task.CarInfo.carRegis,
                CarRegisProvice = (task.CarInfo.carRegisProvince == null ? null : new APIProvince
                {
                    geoID = task.CarInfo.carRegisProvince.geoID,
                    provinceCode = task.CarInfo.carRegisProvince.provinceCode,
                    provinceName = task.CarInfo.carRegisProvince.provinceName
                }),
                CarYear = task.CarInfo.carYear.ToString(),
                CarBrand = (task.CarInfo.carBrand == null ? null : new SyncCarBrand
                {
                    CarBrandId = task.CarInfo.carBrand.carBrandId,
                    CarBrandName = task.CarInfo.carBrand.carBrandName,
                    Logo = Configurator.PathLogo + task.CarInfo.carBrand.logo
                }),
                CarModel = (task.CarInfo.carModel == null ? null : new SyncCarModel
                {
                    CarModelId = task.CarInfo.carModel.carModelId,
                    CarModelName = task.CarInfo.carModel.carModelName,
                }),
                ClaimInfo = (
                    task.Na != null ?
                    new APIClaimInfo
                    {
                        AccidentDetail = task.Na.naAccidentDetail,
                        PolicyClaimNo = task.CarInfo.policyClaimNo,
                        ResultCaseDescription = ((task.Na.resultCase != null) ? task.Na.resultCase.ResultCaseName : ""),
                        AccidentDate = task.AccidentDate.ConvertDateTimeToString("yyyy-MM-dd HH:mm:ss", _language),
                        AccidentDateText = task.AccidentDate.ConvertDateTimeToString("dd MMM yy", _language), //ใช้บน portal และ web Surveyor
                        AccidentTimeText = task.AccidentDate.ConvertDateTimeToString("HH:mm", _language)  //ใช้บน portal และ web Surveyor
                    } : null

                ),
                CreateDate = task.createDate.ConvertDateTimeToString("dd MMM yy", _language),
                PolicyInsurer = (task.Insurers == null ? null : new SyncInsurer
                {
                    InsurerId = task.Insurers.InsID,
                    InsurerName = task.Insurers.InsName,
                    Logo = Configurator.PathLogo + task.Insurers.logo,
                }),
                PolicyOwner = (task.taskTypeId == "INS" ? task.Inspection.ispPolicyPerson : task.CarInfo.policyOwner),
                PolicyNo = (task.taskTypeId == "INS" ? task.Inspection.ispVPolicyNo : task.CarInfo.policyNo),
                ScheduleDate = task.scheduleDate.ConvertDateTimeToString("yyyy-MM-dd HH:mm:ss", _language),
                ScheduleDateText = task.scheduleDate.ConvertDateTimeToString("dd MMM yy", _language), //ใช้บน portal และ web Surveyor
                ScheduleTimeText = task.scheduleDate.ConvertDateTimeToString("HH:mm", _language), //ใช้บน portal และ web Surveyor
                ScheduleLatitude = task.scheduleLatitude,
                ScheduleLongitude = task.scheduleLongitude,
                SchedulePlance = task.schedulePlance,
                SurveyorName = (task.assignAcc != null ? task.assignAcc.first_name + " " + task.assignAcc.last_name : ""),
                TaskID = task.taskId,
                TaskPictures = (task.TaskPicture != null ? TaskBikeLogic.TransfromTaskPictureBikeToAPITaskPicture(task.TaskPicture) : null),
                TaskProcess = (task.taskProcess == null ? null : new APITaskProcess
                {
                    TaskProcessId = task.taskProcess.taskProcessId.ToString(),
                    TaskProcessName = task.taskProcess.taskProcessName
                }),
                TaskType = (task.taskType == null ? null : new APITaskType
                {
                    TaskTypeId = task.taskType.taskTypeId,
                    Sort = task.taskType.sort,
                    TaskTypeName = task.taskType.taskTypeName
                }),
            };
            // A null TaskPicture collection gives null TaskPictures, not an empty list.
            return apiTask;

        }

        //PK_TaskPicture
        public static List<APITaskPicture> TransfromTaskPictureBikeToAPITaskPicture(List<MideFen.DataAccess.Entity.TaskPicture> value)
        {
            // The argument must not be null, because Count is read right away; an empty list
            // returns an empty result.
            List<APITaskPicture> taskPictureList = new List<APITaskPicture>();
            if (value.Count > 0)
            {
                // Pictures of type "PT05" are left out of the result.
                var photoTypePT05 = "PT05"; //PT05 เป็น ใบขับขี่ เยอะมาก จึงตัด 
                // Keeps pictures whose isActive is anything other than false.
                value = value.Where(t => t.isActive != false).ToList();
                // Collects the IDs that active pictures name as their parent; a zero or null
                // parent is ignored.
                var parent = (from s in value
                              where ((s.PictureParentId ?? 0) != 0 && s.isActive != false)
                              select s.PictureParentId).ToList();

                foreach (var item in value)
                {
                    //ถ้าไม่ใช่รูป กรมธรรม
                    if (item.PictureTypeId.ToLower().IndexOf("cp") < 0)
                    {
                        // A picture that another active picture names as its parent is dropped. If
                        // picture 11 has PictureParentId 10, only 11 is returned.
                        if (!parent.Contains(item.PictureId) && item.PictureTypeId != photoTypePT05)
                        {
                            taskPictureList.Add(new APITaskPicture
                            {
                                Latitude = item.Latitude,
                                Longitude = item.Longitude,
                                PictureApprove = item.PictureApprove,
                                PicturePath = (!string.IsNullOrEmpty(item.PicturePath) ? Configurator.HostPictureBike + item.PicturePath : item.PicturePath),
                                PictureDesc = item.PictureDesc,
                                PictureId = item.PictureId,
                                PictureNotApprove = item.PictureNotApprove,
                                PictureParentId = item.PictureParentId,
                                PictureType = (item.PictureType == null ? null : new APIPictureType
                                {
                                    PictureType = item.PictureType.pictureType,
                                    PictureTypeId = item.PictureTypeId,
                                    Sort = item.PictureType.sort
                                }),
                                Sequence = item.Sequence,
                                DamageLevelCode = item.DamageLevelCode,
                                // เพิ่มส่งกลับให้ ONE กรณีรูป Validation
                                PictureName = item.PictureName,
                                PictureToken = item.PictureToken
                            });

                        }
                    }

                }
            }
            // Output order follows the input list, since filtering never reorders it.
            return taskPictureList;
        }

        /// <summary>
        /// Splits the car regis to car regis front and car regis back.
        /// </summary>
        /// <param name="carRegis">The car regis.</param>
        /// <returns></returns>
        public string[] SplitCarRegisToCarRegisFrontAndCarRegisBack(string carRegis)
        {
            // A null registration gives two empty parts, so callers can always index [0] and [1].
            if (carRegis == null)
            {
                return new string[] { "", "" };
            }
            carRegis = carRegis.Trim();
            var carRegisFront = "";
            var carRegisBack = "";
            // Ends as the index of the last Thai consonant (ก to ฮ) in the trimmed string, or
            // stays -1 if there is none.
            int indexOfCarRegisFrontAndCarRegisBack = -1;
            // Every character is tested, so the split point is the last consonant and not the
            // first: in "1กข1234" it is the ข at index 2.
            for (int i = 0; i < carRegis.Length; i++)
            {
                var subString = carRegis.Substring(i, 1);
                if (Regex.IsMatch(subString, "^[ก-ฮ]$"))
                {
                    indexOfCarRegisFrontAndCarRegisBack = i;

                }
            }

            if (indexOfCarRegisFrontAndCarRegisBack == -1)
            {
                // With no Thai consonant the front is empty and the whole string is the back, so
                // "1234" gives ["", "1234"].
                return new string[] { "", carRegis };

            }

            // The front includes the last consonant and the back keeps what follows as it is, so
            // "1กข 1234" gives "1กข" and " 1234" with its leading space.
            carRegisFront = carRegis.Substring(0, indexOfCarRegisFrontAndCarRegisBack + 1);
            carRegisBack = carRegis.Substring(indexOfCarRegisFrontAndCarRegisBack + 1);

            return new string[] { carRegisFront, carRegisBack };
        }

        #endregion
    }

}
