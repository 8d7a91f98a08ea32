/*
 * Creates, updates, lists and converts consumer tasks of types K4K, NA and ISP, and submits CARGO
 * tasks, for the mobile API and the back-office grid. All reads and writes go through one
 * MyContext per instance, and the repositories and nested logic objects it creates share that
 * context, so their changes ride in any transaction the instance opens. Most request methods first
 * validate the request with data annotations (status 405 with the messages). They then work inside
 * BeginTransaction, commit on success and report errors through BaseResult. Back-office saves
 * return a TaskActionModel that SaveTaskConsumer uses to send a push after the commit.
 * Language-dependent text takes Thai columns when _language equals "th" in any case and English
 * columns otherwise.
 */
using MideFen.Business.Master;
using Company = MideFen.DataAccess.Entity.Company;
using Department = MideFen.DataAccess.Entity.Department;
using MideFen.Library;
using MideFen.Library.Datatables;
using BelteDor.Business.Utility;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object;
using BelteDor.DataAccess.Object.API;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using static BelteDor.Business.Utility.FCMNotification;

namespace BelteDor.Business.Master
{
    /// <summary>
    /// An instance owns or borrows one MyContext and keeps the language for text lookups. Helper
    /// objects built inside its methods are handed the same context, so entities loaded by one
    /// method can be saved by another on the same instance.
    /// </summary>
    public class TaskConsumerLogic
    {
        public const string NEWID = "New ID";

        /// <summary>
        /// Process codes stored in TaskProcessId. A consumer submit or app edit sets
        /// StatusWaitApprove. The back-office update methods compare an incoming code with the
        /// others to choose a push type. GetTaskConsumerByCondition counts tasks in five of these
        /// codes.
        /// </summary>
        public const int StatusWaitApprove = 1005;
        public const int StatusEdit = 1006;
        /// <summary>
        /// StatusPreApprove changes a task's status without any push. For inspection tasks it is
        /// shown under the name of StatusWaitApprove.
        /// </summary>
        public const int StatusPreApprove = 1014;
        public const int StatusApprovePicture = 1015;
        public const int StatusPolicyApprove = 1009;
        public const int StatusPolicyNotApprove = 1010;
        public const int StatusCancel = 1011;
        public const int StatusSurveyCallBack = 1020;

        public const string CalendarSectionNoAssign = "100";
        public const string CalendarSectionBike = "200";

       
        /// <summary>
        /// Picture type ids held in TaskPicture.PictureTypeId. Both detail converters split
        /// PictureTypeSignature out from every other type.
        /// </summary>
        public const string PictureTypeAccessory = "PT01";
        public const string PictureTypeDocument = "PT02";
        public const string PictureTypeDamage = "PT03";
        public const string PictureTypePart = "PT04";
        public const string PictureTypeSignature = "PT05";
        public const string PictureTypeInspectionDocument = "PT06";

        /// <summary>
        /// Task type ids held in TaskTypeId. K4K, NA and ISP rows are read from the Task table. In
        /// this class CARGO rows are read from TaskCargo, in UpdateStatusWaitApprove and in the
        /// pooled branch of GetTasks.
        /// </summary>
        public const string TaskTypeK4KId = "K4K";
        public const string TaskTypeNAId = "NA";
        public const string TaskTypeISPId = "ISP";
        public const string TaskTypePropertyId = "PROPERTY";
        public const string TaskTypeCargoId = "CARGO";

        public const int ComTypeIdInsure = 1001;

        public const string CpyInsurance = "IN0050";

        /// <summary>
        /// The task types offered to consumers. GetTaskTypeListConsumer filters on this array with
        /// Contains inside the query, so the database keeps only these three ids.
        /// </summary>
        public static string[] ConsumerTypeGroup = { TaskTypeISPId, TaskTypeNAId, TaskTypeK4KId };
        private static readonly ILog logger = LogManager.GetLogger(typeof(TaskConsumerLogic));
        /// <summary>
        /// Shared by every repository and logic object this instance creates, so they all use one
        /// change tracker. Inside BeginTransaction they also use one transaction.
        /// </summary>
        MyContext _context = null;

        /// <summary>
        /// Picks Thai or English text. The default constructor sets it. The MyContext constructor
        /// leaves it empty, so every comparison with "TH" fails and the English columns are used.
        /// </summary>
        string _language = string.Empty;

        /// <summary>
        /// Builds its own context. Use this constructor when the work does not need to join a
        /// caller's context or transaction.
        /// </summary>
        public TaskConsumerLogic(string language = "th")
        {
            _language = language;
            _context = new MyContext();
        }

        /// <summary>
        /// Joins a caller's context, as the nested GetTaskNaDetail and
        /// SendEmailWhenInspectionRequest calls do, so the caller's tracked entities and open
        /// transaction are shared. _language stays empty here.
        /// </summary>
        public TaskConsumerLogic(MyContext context)
        {
            _context = context;
        }

        public List<Task> GetTaskList(TaskSearchModel searchModel)
        {
            List<Task> result = new List<Task>();

            // No filter, ordering or paging is applied, so the whole Task table is loaded into
            // memory.
            var repo = new Repository<Task>(_context);
            var q = repo.GetQuery();
            result = q.ToList();
            return result;
        }

        /// <summary>
        /// SingleOrDefault returns null when no task has the id and throws when more than one does,
        /// so TaskId is treated as unique.
        /// </summary>
        public Task GetTaskById(string taskId)
        {
            var repo = new Repository<Task>(_context);
            var q = repo.GetQuery();
            return q.Where(t => t.TaskId == taskId).SingleOrDefault();
        }

        public Task GetTaskByIdSubscribeIns(string taskId, List<string> subscribeInsurer)
        {
            var repo = new Repository<Task>(_context);
            var q = repo.GetQuery();
            // An empty subscribeInsurer list adds no insurer restriction. Otherwise only tasks
            // whose InsId is in the list can match.
            if (subscribeInsurer.Count > 0)
            {
                q = q.Where(t => subscribeInsurer.Contains(t.InsId));
            }
            // A task that belongs to an insurer outside the list yields null, just like a task
            // that does not exist.
            return q.Where(t => t.TaskId == taskId).FirstOrDefault();
        }

        public Task GetTaskPartyByToken(Guid? k4KPartyRefId)
        {
            var repo = new Repository<Task>(_context);
            var q = repo.GetQuery();
            // k4KPartyRefId must have a value, because the query reads k4KPartyRefId.Value.
            return q.Where(t => t.K4KOwnerRefId == k4KPartyRefId.Value).FirstOrDefault();
        }

        public Task GetTaskById(Guid accId, string taskId)
        {
            var repo = new Repository<Task>(_context);
            var q = repo.GetQuery();
            // Matches both TaskId and AccId, so an id that belongs to another account returns
            // null. The API update and detail methods look tasks up this way.
            return q.Where(t => t.TaskId == taskId && t.AccId == accId).SingleOrDefault();
        }

        public Task GetTaskByK4KOwner(Guid k4kOwnerRefId)
        {
            var repo = new Repository<Task>(_context);
            var q = repo.GetQuery();
            // More than one task linked to the same owner reference throws.
            return q.Where(t => t.K4KOwnerRefId == k4kOwnerRefId).SingleOrDefault();
        }

        /// <summary>
        /// Marks an account's task as uploaded and stamps UpdateBy with the account holder's full
        /// name. On success Result and the status fields keep their defaults. An id outside the
        /// account gives DataNotFound.
        /// </summary>
        public BaseResult<bool?> UpdateIsUploadPicture(APIUpdateIsUploadPicture request)
        {
            BaseResult<bool?> result = new BaseResult<bool?>();

            // Data-annotation validation comes first. Any failure returns status 405 with the
            // joined messages, and nothing is read or written.
            EntityValidationResult r = DataAnnotation.ValidateEntity(request);
            if (r.HasError)
            {
                result.StatusCode = "405";
                result.Message = r.HasErrorMessage;
            }
            else
            {
                // Guid.Parse is not inside a try block here, so an AccId that is not a GUID throws
                // to the caller rather than being reported in the result.
                var task = GetTaskById(Guid.Parse(request.AccId), request.TaskId);
                if (task != null)
                {

                    var acc = new AccountProfileLogic(_context).GetAccountProfileById(request.AccId);
                    var updateBy = acc.FirstName + " " + acc.LastName;
                    // The account must exist. A null profile throws on the line above.
                    task.IsUpload = true;
                    task.UpdateBy = updateBy;
                    // SaveTask attaches nothing. It works here because task was loaded through
                    // this instance's context and is already tracked.
                    SaveTask(task);
                }
                else
                {
                    result.DataNotFound("");
                }
            }
            return result;
        }
        #region task non accident
        /// <summary>
        /// Rewrites an NA task from the app. It sets the accident details and driver, takes a fresh
        /// snapshot of car and policy data from the chosen car, resets the status to
        /// StatusWaitApprove and applies a diff to the cause-of-loss rows. The task must belong to
        /// AccId, or the result is DataNotFound.
        /// </summary>
        public BaseResult<APIAddTaskNaResponse> UpdateTaskNa(APIUpdateTaskNaRequest request)
        {
            BaseResult<APIAddTaskNaResponse> result = new BaseResult<APIAddTaskNaResponse>();

            EntityValidationResult r = DataAnnotation.ValidateEntity(request);
            if (r.HasError)
            {
                result.StatusCode = "405";
                result.Message = r.HasErrorMessage;
            }
            else
            {
                // Every write below, including the immediate saves done by
                // RemoveClaimCauseOfLosses, stays inside this transaction. A transaction disposed
                // without Commit is rolled back when the using block ends.
                using (var dbTransaction = _context.Database.BeginTransaction())
                {
                    try
                    {
                        // A missing account profile throws on the next line. The general catch
                        // then rolls back and reports SystemError.
                        var acc = new AccountProfileLogic(_context).GetAccountProfileById(request.AccId);
                        var updateBy = acc.FirstName + " " + acc.LastName;

                        // request.CarId must have a value, because .Value is read. carInfo must
                        // also be found, since its fields are read below.
                        var carInfo = new CarInfoLogic(_context).GetCarInfoById(request.AccId, request.CarId.Value);
                        var repo = new Repository<Task>(_context);
                        var accId = Guid.Parse(request.AccId);
                        var task = repo.GetQuery().Where(t => t.TaskId == request.TaskId && t.AccId == accId).SingleOrDefault();

                        if (task != null)
                        {
                            // The accident time must be in the yyyy-MM-dd HH:mm:ss form that
                            // ConvertStringToDateTime is given.
                            task.AccidentDate = request.AccidentDateTime.ConvertStringToDateTime("yyyy-MM-dd HH:mm:ss");
                            task.Latitude = request.Latitude;
                            task.Longitude = request.Longitude;
                            task.AccidentPlace = request.AccidentPlace;
                            task.AccidentProvince = request.AccidentProvice;
                            task.AccidentDesc = request.AccidentDesc;
                            task.CarId = request.CarId;
                            task.DriverFirstName = request.DriverFirstName;
                            task.DriverLastName = request.DriverLastName;
                            task.DriverPhoneNumber = request.DriverNumber;
                            // Every app edit sends the task back to waiting for approval, whatever
                            // status it held before.
                            task.TaskProcessId = StatusWaitApprove;
                            // The task keeps its own copy of the car's current policy. When the
                            // car has no policy, the text fields become empty strings and the
                            // dates become null.
                            task.PolicyCode = carInfo.CarPolicy !=null ? carInfo.CarPolicy.PolicyCode :"";
                            task.PolicyStartdate = carInfo.CarPolicy != null ? carInfo.CarPolicy.PolicyStartdate : null;
                            task.PolicyEnddate = carInfo.CarPolicy != null ? carInfo.CarPolicy.PolicyEnddate : null;
                            task.PolicyFirstName = carInfo.CarPolicy != null ? carInfo.CarPolicy.OwnerFirstName : "";
                            task.PolicyLastName = carInfo.CarPolicy != null ? carInfo.CarPolicy.OwnerLastName : "";
                            task.PolicyPhoneNumber = carInfo.CarPolicy != null ? carInfo.CarPolicy.OwnerPhoneNumber : "";
                            task.CarRegisFront = carInfo.CarRegisFront;
                            task.CarRegisBack = carInfo.CarRegisBack;
                            task.CarRegisProvinceCode = carInfo.CarRegisProvinceCode;
                            // InsId is also taken from the car's policy and becomes null without
                            // one. Any insurer filters that use InsId therefore follow the car's
                            // current insurer.
                            task.InsId = carInfo.CarPolicy != null ? carInfo.CarPolicy.PolicyInsId : null;
                            task.CarBrandId = carInfo.CarBrandId;
                            task.CarModelId = carInfo.CarModelId;

                            // Cause-of-loss diff. Stored rows whose Id is absent from the request
                            // are deleted. Request rows with Id 0 are added. Stored rows whose Id
                            // is sent again are left as they are. Example: stored Ids 5 and 7,
                            // request Ids 7 and 0 → 5 is removed, 7 is kept, one new row is added.
                            if (task.ClaimCauseOfLosses != null)
                            {

                                // The loop walks a copy, because deleting through the context can
                                // change the live navigation collection while it is being
                                // enumerated.
                                var deleteClaimCauseOfLosses = task.ClaimCauseOfLosses.ToList();
                                foreach (var item in deleteClaimCauseOfLosses)
                                {
                                    // A null request list deletes every stored cause.
                                    if (request.ClaimCauseOfLosses == null || request.ClaimCauseOfLosses.Where(t => t.Id == item.Id).Count() == 0)
                                    {
                                        // Each removal is saved at once but stays inside
                                        // dbTransaction, so it becomes permanent only when Commit
                                        // runs.
                                        RemoveClaimCauseOfLosses(item);
                                    }
                                }
                            }
                            if (request.ClaimCauseOfLosses != null)
                            {
                                // A task loaded without causes gets an empty collection, so new
                                // causes can still be added.
                                if (task.ClaimCauseOfLosses == null)
                                {
                                    task.ClaimCauseOfLosses = new List<ClaimCauseOfLoss>();
                                }
                                foreach (var item in request.ClaimCauseOfLosses)
                                {
                                    // Only Id 0 marks a new cause. A non-zero Id in the request is
                                    // taken to refer to a stored row, and its CauseId is not
                                    // written back.
                                    if (item.Id == 0)
                                    {
                                        task.ClaimCauseOfLosses.Add(new ClaimCauseOfLoss()
                                        {
                                            CauseId = item.CauseId,
                                            TaskId = task.TaskId,
                                            CreateDate = DateTime.Now,
                                            CreateBy = updateBy,
                                            UpdateDate = DateTime.Now,
                                            UpdateBy = updateBy,
                                        });
                                    }
                                }
                            }
                            // UpdateBy keeps its earlier value here. Only the new cause rows carry
                            // the account holder's name.
                            task.UpdateDate = DateTime.Now;

                            // One SaveChanges writes the task fields and the new causes. Commit
                            // then makes them, together with the earlier removals, permanent.
                            repo.SaveChanges();

                            dbTransaction.Commit();
                            result.Result = new APIAddTaskNaResponse();
                            result.Result.TaskId = task.TaskId;
                        }
                        else
                        {
                            // Nothing has been saved at this point, and the transaction is
                            // disposed without Commit.
                            result.DataNotFound("");
                        }
                        
                    }
                    catch (System.Data.Entity.Validation.DbEntityValidationException dbEx)
                    {
                        // Entity-validation failures are logged entity by entity and property by
                        // property, then reported as SystemError. The uncommitted transaction ends
                        // with the using block.
                        foreach (var validationErrors in dbEx.EntityValidationErrors)
                        {
                            logger.Error(string.Format("Entity of type \"{0}\" in state \"{1}\" has the following validation errors:", validationErrors.Entry.Entity.GetType().Name, validationErrors.Entry.State));
                            foreach (var validationError in validationErrors.ValidationErrors)
                            {
                                logger.Error(string.Format("- Property: \"{0}\", Error: \"{1}\"", validationError.PropertyName, validationError.ErrorMessage));
                            }
                        }
                        logger.Error(string.Format("Method = {0}", nameof(UpdateTaskNa)), dbEx);
                        result.SystemError(dbEx);
                    }
                    catch (Exception ex)
                    {
                        // Any other failure, including a missing profile or car, an unparseable
                        // AccId or a database error, undoes every write made so far in this call.
                        dbTransaction.Rollback();
                        result.SystemError(ex);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Creates an NA task for the account's chosen car. It snapshots car and policy data as
        /// UpdateTaskNa does, sets status StatusWaitApprove, and adds one cause-of-loss row per
        /// request entry. It returns the generated TaskId.
        /// </summary>
        public BaseResult<APIAddTaskNaResponse> AddTaskNa(APIAddTaskNaRequest request)
        {
            BaseResult<APIAddTaskNaResponse> result = new BaseResult<APIAddTaskNaResponse>();

            EntityValidationResult r = DataAnnotation.ValidateEntity(request);
            if (r.HasError)
            {
                result.StatusCode = "405";
                result.Message = r.HasErrorMessage;
            }
            else
            {
                using (var dbTransaction = _context.Database.BeginTransaction())
                {
                    try
                    {
                        var acc = new AccountProfileLogic(_context).GetAccountProfileById(request.AccId);
                        var updateBy = acc.FirstName + " " + acc.LastName;

                        // request.CarId must have a value and the car must be found, or the reads
                        // below throw and the transaction rolls back.
                        var carInfo = new CarInfoLogic(_context).GetCarInfoById(request.AccId, request.CarId.Value);
                        var repo = new Repository<Task>(_context);
                        var genID = new GenerateID(_context);

                        var task = new Task();
                        // AccId must parse as a GUID. A bad value throws inside the try and rolls
                        // back.
                        task.AccId = Guid.Parse(request.AccId);
                        task.TaskTypeId = TaskTypeNAId;
                        task.InsId = carInfo.CarPolicy != null ? carInfo.CarPolicy.PolicyInsId : null;
                        task.AccidentDate = request.AccidentDateTime.ConvertStringToDateTime("yyyy-MM-dd HH:mm:ss");
                        task.Latitude = request.Latitude;
                        task.Longitude = request.Longitude;
                        task.AccidentPlace = request.AccidentPlace;
                        task.AccidentProvince = request.AccidentProvice;
                        task.AccidentDesc = request.AccidentDesc;
                        task.CarId = request.CarId;
                        task.DriverFirstName = request.DriverFirstName;
                        task.DriverLastName = request.DriverLastName;
                        task.DriverPhoneNumber = request.DriverNumber;
                        task.TaskProcessId = StatusWaitApprove;
                        task.PolicyCode = carInfo.CarPolicy !=null ? carInfo.CarPolicy.PolicyCode :"";
                        task.PolicyStartdate = carInfo.CarPolicy != null ? carInfo.CarPolicy.PolicyStartdate : null;
                        task.PolicyEnddate = carInfo.CarPolicy != null ? carInfo.CarPolicy.PolicyEnddate : null;
                        task.PolicyFirstName = carInfo.CarPolicy != null ? carInfo.CarPolicy.OwnerFirstName : "";
                        task.PolicyLastName = carInfo.CarPolicy != null ? carInfo.CarPolicy.OwnerLastName : "";
                        task.PolicyPhoneNumber = carInfo.CarPolicy != null ? carInfo.CarPolicy.OwnerPhoneNumber : "";
                        task.CarRegisFront = carInfo.CarRegisFront;
                        task.CarRegisBack = carInfo.CarRegisBack;
                        task.CarRegisProvinceCode = carInfo.CarRegisProvinceCode;
                        task.CarBrandId = carInfo.CarBrandId;
                        task.CarModelId = carInfo.CarModelId;
                        // The id is generated from the task type before the causes are built,
                        // because each cause copies task.TaskId when it is created.
                        task.TaskId = genID.GetNewID(1, "", task.TaskTypeId);
                        // Every request entry is added, whatever its Id, because the task is new.
                        if (request.ClaimCauseOfLosses != null)
                        {
                            task.ClaimCauseOfLosses = new List<ClaimCauseOfLoss>();
                            foreach (var item in request.ClaimCauseOfLosses)
                            {
                                task.ClaimCauseOfLosses.Add(new ClaimCauseOfLoss()
                                {
                                    CauseId = item.CauseId,
                                    TaskId = task.TaskId,
                                    CreateDate = DateTime.Now,
                                    CreateBy = updateBy,
                                    UpdateDate = DateTime.Now,
                                    UpdateBy = updateBy,
                                });
                            }
                        }
                        // Create and update stamps start out equal, with the account holder's full
                        // name as author.
                        task.CreateDate = DateTime.Now;
                        task.CreateBy = updateBy;
                        task.UpdateDate = DateTime.Now;
                        task.UpdateBy = updateBy;

                        // Add followed by SaveChanges inserts the task and its causes together.
                        // Commit follows, so a failed insert leaves no task behind.
                        repo.Add(task);
                        repo.SaveChanges();

                        dbTransaction.Commit();
                        result.Result = new APIAddTaskNaResponse();
                        result.Result.TaskId = task.TaskId;
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        result.SystemError(ex);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Inserts a picture when PictureId is 0, and otherwise patches the stored one.
        /// PictureApprove is copied when non-null, text fields only when non-empty, and IsActive
        /// always. The parent task is then stamped with name. There is no transaction, so the
        /// picture save and the task stamp are separate writes. Errors are logged and returned as
        /// status 500 with Result 0 rather than thrown.
        /// </summary>
        public BaseResult<long> saveTaskPicture(TaskPicture obj,Authentication authen, string updateBy = "")
        {
            BaseResult<long> result = new BaseResult<long>();
            // The display name comes from the authenticated user. When there is none, updateBy is
            // used.
            string name = (authen != null ? authen.first_name + " " + authen.last_name: "");
            name = (name == "" ? updateBy : name);
            try
            {
                var repo = new Repository<TaskPicture>(_context);
                var repoTask = new Repository<Task>(_context);
                // PictureId 0 marks a new picture. Any other value is looked up and patched.
                if (obj.PictureId == 0)
                {
                    obj.CreateBy = name;
                    obj.CreateDate = DateTime.Now;
                    obj.UpdateBy = name;
                    obj.UpdateDate = DateTime.Now;

                    // A parent id of 0 is stored as null. The navigation is cleared so that Add
                    // inserts only this picture and no parent object along with it.
                    obj.PictureParentId = (obj.PictureParentId == 0 ? null : obj.PictureParentId);
                    obj.PictureParent = null;
                 
                    repo.Add(obj);
                    repo.SaveChanges();
                }
                else
                {
                    // If no picture has this id, the patch is skipped without an error, and the
                    // task is still stamped below.
                    var updateTaskPicture = repo.Find(t => t.PictureId == obj.PictureId).FirstOrDefault();
                    if (updateTaskPicture != null)
                    {
                        if (obj.PictureApprove != null)
                        {
                            updateTaskPicture.PictureApprove = obj.PictureApprove;
                        }
                        // Empty strings count as not sent, so a text field cannot be cleared
                        // through this method.
                        if (!string.IsNullOrEmpty(obj.PictureNotApprove))
                        {
                            updateTaskPicture.PictureNotApprove = obj.PictureNotApprove;
                        }
                        if (!string.IsNullOrEmpty(obj.PicturePath))
                        {
                            updateTaskPicture.PicturePath = obj.PicturePath;
                        }
                        if (!string.IsNullOrEmpty(obj.PictureDesc))
                        {
                            updateTaskPicture.PictureDesc = obj.PictureDesc;
                        }
                        if (!string.IsNullOrEmpty(obj.DamageLevelCode))
                        {
                            updateTaskPicture.DamageLevelCode = obj.DamageLevelCode;
                        }
                        if (!string.IsNullOrEmpty(obj.PictureName))
                        {
                            updateTaskPicture.PictureName = obj.PictureName;
                        }
                        if (!string.IsNullOrEmpty(obj.PictureTypeId))
                        {
                            updateTaskPicture.PictureTypeId = obj.PictureTypeId;
                        }

                        updateTaskPicture.UpdateBy = name;
                        updateTaskPicture.UpdateDate = DateTime.Now;
                        // IsActive is copied every time, even when nothing else changes, so the
                        // caller must send the value it wants kept.
                        updateTaskPicture.IsActive = obj.IsActive;
                        repo.SaveChanges();
                    }

                    // The parent task is found through obj.TaskId, which the caller has to fill in
                    // on updates as well. A missing task is skipped.
                    var updateTask = repoTask.Find(t => t.TaskId == obj.TaskId).FirstOrDefault();
                    if (updateTask != null)
                    {
                        updateTask.UpdateBy = name;
                        updateTask.UpdateDate = DateTime.Now;
                        repoTask.SaveChanges();
                    }

                }
                // For an insert this is the PictureId obj holds after SaveChanges. For an update
                // it is the id the caller sent.
                result.Result = obj.PictureId;

            }
            catch (Exception ex)
            {
                result.Result = 0;
                result.StatusCode = "500";
                result.Message = ex.Message;
                logger.Error(string.Format("Method = {0},User = {1}", "saveTaskPicture", name), ex);
            }
            return result;
        }

        /// <summary>
        /// Loads the account's task through a second logic object on the same context, then
        /// converts it using this instance's language. Any exception becomes SystemError.
        /// </summary>
        public BaseResult<APITaskNaDetailResponse> GetTaskNaDetail(string accId, string taskId)
        {
            BaseResult<APITaskNaDetailResponse> result = new BaseResult<APITaskNaDetailResponse>();

            try
            {

                var ctlTask = new TaskConsumerLogic(_context);
                // A malformed accId throws inside the try and is reported as SystemError, not as
                // DataNotFound.
                var task = ctlTask.GetTaskById(Guid.Parse(accId), taskId);
                if (task != null)
                {
                    result.Result = ConvertTaskToAPITaskNaDetail(task);
                }
                else
                {
                    result.DataNotFound("");
                }
            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }
            return result;

       
        }

        #endregion

        #region task inspection

        /// <summary>
        /// Creates an ISP task straight from request fields, with no car lookup. PrefixRef2 is
        /// derived from Ref2. No TaskProcessId is assigned here, so the status is set later, for
        /// example to StatusWaitApprove by UpdateStatusWaitApprove. The generated TaskId is
        /// returned.
        /// </summary>
        public BaseResult<APIAddTaskInspectionResponse> AddTaskInspection(APIAddTaskInspectionRequest request)
        {
            BaseResult<APIAddTaskInspectionResponse> result = new BaseResult<APIAddTaskInspectionResponse>();

            EntityValidationResult r = DataAnnotation.ValidateEntity(request);
            if (r.HasError)
            {
                result.StatusCode = "405";
                result.Message = r.HasErrorMessage;
            }
            else
            {
                using (var dbTransaction = _context.Database.BeginTransaction())
                {
                    try  
                    {
                        var acc = new AccountProfileLogic(_context).GetAccountProfileById(request.AccId);
                        var updateBy = acc.FirstName + " " + acc.LastName;
                        
                        var repo = new Repository<Task>(_context);
                        var genID = new GenerateID(_context);

                        var task = new Task();
                        task.AccId = Guid.Parse(request.AccId);
                        task.TaskTypeId = TaskTypeISPId;
                        // The id is generated from the ISP type on the same context, before the
                        // insert and within the transaction.
                        task.TaskId = genID.GetNewID(1, "", task.TaskTypeId);
                        task.InsId = request.PolicyInsId;
                        task.CarRegisFront = request.CarRegisFront;
                        task.CarRegisBack = request.CarRegisBack;
                        task.CarRegisProvinceCode = request.CarRegisProvinceCode;
                        task.CarModelId = request.CarModelId;
                        task.CarBrandId = request.CarBrandId;
                        task.CarMile = request.CarMile;
                        task.PolicyFirstName = request.PolicyFirstName;
                        task.PolicyLastName = request.PolicyLastName;
                        task.PolicyPhoneNumber = request.PolicyPhoneNumber;
                        task.Latitude = request.Latitude;
                        task.Longitude = request.Longitude;
                        task.Ref1 = request.Ref1;
                        task.Ref2 = request.Ref2;
                        // PrefixRef2 keeps the first three characters of Ref2. The DataTables
                        // prefix filter and the inspection mail's department lookup both match on
                        // it.
                        task.PrefixRef2 = SubStringPrefixCodeFromRef2(request.Ref2);

                        task.CreateDate = DateTime.Now;
                        task.CreateBy = updateBy;
                        task.UpdateDate = DateTime.Now;
                        task.UpdateBy = updateBy;

                        repo.Add(task);
                        repo.SaveChanges();
                       
                        dbTransaction.Commit();
                        result.Result = new APIAddTaskInspectionResponse();
                        result.Result.TaskId = task.TaskId;
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        result.SystemError(ex);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Overwrites every editable field from the request, nulls included, for a task the account
        /// owns, and recomputes PrefixRef2. The status is left unchanged, and a task outside the
        /// account gives DataNotFound.
        /// </summary>
        public BaseResult<APIAddTaskInspectionResponse> UpdateTaskInspection(APIUpdateTaskInspectionRequest request)
        {
            BaseResult<APIAddTaskInspectionResponse> result = new BaseResult<APIAddTaskInspectionResponse>();

            EntityValidationResult r = DataAnnotation.ValidateEntity(request);
            if (r.HasError)
            {
                result.StatusCode = "405";
                result.Message = r.HasErrorMessage;
            }
            else
            {
                using (var dbTransaction = _context.Database.BeginTransaction())
                {
                    try
                    {
                        var acc = new AccountProfileLogic(_context).GetAccountProfileById(request.AccId);
                        var updateBy = acc.FirstName + " " + acc.LastName;

                        var repo = new Repository<Task>(_context);

                        var accId = Guid.Parse(request.AccId);
                        var task = repo.GetQuery().Where(t => t.TaskId == request.TaskId && t.AccId == accId).SingleOrDefault();
                        if (task != null)
                        {
                            task.InsId = request.PolicyInsId;
                            task.CarRegisFront = request.CarRegisFront;
                            task.CarRegisBack = request.CarRegisBack;
                            task.CarRegisProvinceCode = request.CarRegisProvinceCode;
                            task.CarModelId = request.CarModelId;
                            task.CarBrandId = request.CarBrandId;
                            task.CarMile = request.CarMile;
                            task.PolicyFirstName = request.PolicyFirstName;
                            task.PolicyLastName = request.PolicyLastName;
                            task.PolicyPhoneNumber = request.PolicyPhoneNumber;
                            task.Latitude = request.Latitude;
                            task.Longitude = request.Longitude;
                            task.Ref1 = request.Ref1;
                            task.Ref2 = request.Ref2;
                            task.PrefixRef2 = SubStringPrefixCodeFromRef2(request.Ref2);

                            task.UpdateDate = DateTime.Now;
                            task.UpdateBy = updateBy;

                            repo.SaveChanges();

                            dbTransaction.Commit();
                            result.Result = new APIAddTaskInspectionResponse();
                            result.Result.TaskId = task.TaskId;
                        }
                        else
                        {
                            result.DataNotFound("");
                        }
                       
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        result.SystemError(ex);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Example: "ABC1234" gives "ABC". Null, empty, or shorter values such as "AB" give an
        /// empty string, never null.
        /// </summary>
        public string SubStringPrefixCodeFromRef2(string ref2)
        {
            string result = "";
            if (!string.IsNullOrEmpty(ref2) && ref2.Length >= 3)
            {
                result = ref2.Substring(0, 3);
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Submits a task for approval. K4K, NA and ISP tasks are read from Task and CARGO tasks
        /// from TaskCargo. Each gets StatusWaitApprove, the caller's coordinates, a process-log row
        /// and a commit. PROPERTY changes nothing, and any other type gives DataNotFound. A task
        /// the account does not own leaves the result at its defaults.
        /// </summary>
        public BaseResult<bool?> UpdateStatusWaitApprove(APIUpdateStatusWaitApproveRequest request,HttpContext httpContext)
        {
            BaseResult<bool?> result = new BaseResult<bool?>();

            EntityValidationResult r = DataAnnotation.ValidateEntity(request);
            if (r.HasError)
            {
                result.StatusCode = "405";
                result.Message = r.HasErrorMessage;
            }
            else
            {
                using (var dbTransaction = _context.Database.BeginTransaction())
                {
                    try
                    {
                        // The account holder's full name is used as UpdateBy for whichever table
                        // is updated.
                        var acc = new AccountProfileLogic(_context).GetAccountProfileById(request.AccId);
                        var updateBy = acc.FirstName + " " + acc.LastName;
                        if (request.TaskTypeId == TaskConsumerLogic.TaskTypeK4KId || request.TaskTypeId == TaskConsumerLogic.TaskTypeNAId || request.TaskTypeId == TaskConsumerLogic.TaskTypeISPId)
                        {
                            var repo = new Repository<Task>(_context);

                            var accId = Guid.Parse(request.AccId);
                            var updateTask = repo.GetQuery().Where(t => t.TaskId == request.TaskId && t.AccId == accId).SingleOrDefault();
                            if (updateTask != null)
                            {
                                updateTask.TaskProcessId = TaskConsumerLogic.StatusWaitApprove;
                                updateTask.Latitude = request.Latitude;
                                updateTask.Longitude = request.Longitude;
                                updateTask.UpdateDate = DateTime.Now;
                                updateTask.UpdateBy = updateBy;

                                // The log row is built after the status is set, so it records
                                // StatusWaitApprove. It is written through the same context before
                                // Commit.
                                var taskProcessLog = new TaskProcessLogic(_context);
                                taskProcessLog.CreateTaskProcessLog(taskProcessLog.ConvertTaskToTaskProvessLog(updateTask));
                                repo.SaveChanges();
                                dbTransaction.Commit();

                                // The follow-up work runs after Commit, so the status change is
                                // kept whatever the message lookup or the mail does.
                                if (updateTask.TaskTypeId == TaskConsumerLogic.TaskTypeNAId)
                                {
                                    // For NA, the response message is the insurer's configured
                                    // text in the instance language.
                                    result.Message = GetMessageResponseNa(updateTask.InsId);
                                    // Send email to insurer
                                    var requestK4KLogLogic = new RequestK4KLogLogic(_context);
                                    requestK4KLogLogic.SendEmailWhenNARequest(updateTask.TaskId,  httpContext);
                                }
                                else if (updateTask.TaskTypeId == TaskConsumerLogic.TaskTypeISPId)
                                {
                                    // Send email to insurer
                                    SendEmailWhenInspectionRequest(updateTask.TaskId,  httpContext);
                                }
                               
                            }
                        }
                        else if (request.TaskTypeId == TaskConsumerLogic.TaskTypeCargoId)
                        {
                            var repo = new Repository<TaskCargo>(_context);

                            var accId = Guid.Parse(request.AccId);
                            var updateTask = repo.GetQuery().Where(t => t.TaskId == request.TaskId && t.AccId == accId).SingleOrDefault();
                            if (updateTask != null)
                            {
                                updateTask.TaskProcessId = TaskConsumerLogic.StatusWaitApprove;
                                updateTask.Latitude = request.Latitude;
                                updateTask.Longitude = request.Longitude;
                                updateTask.UpdateDate = DateTime.Now;
                                updateTask.UpdateBy = updateBy;
                                var taskProcessLog = new TaskCargoProcessLogic(_context);
                                taskProcessLog.CreateTaskCargoProcessLog(taskProcessLog.ConvertTaskCargoToTaskProvessLog(updateTask));
                                repo.SaveChanges();
                                dbTransaction.Commit();

                                // CARGO submits reuse the NA template text as the response
                                // message.
                                result.Message = GetMessageResponseNa(updateTask.InsId);
                            }
                        }
                        else if (request.TaskTypeId == TaskConsumerLogic.TaskTypePropertyId)
                        {

                        }
                        else
                        {
                            // Only the five known type ids are handled. Any other value, including
                            // null, reports DataNotFound without touching the database.
                            result.DataNotFound("");
                        }
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        result.SystemError(ex);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same lookup as GetTaskNaDetail, but the task is converted to the inspection detail view.
        /// </summary>
        public BaseResult<APITaskInspectionDetailResponse> GetTaskInspectionDetail(string accId, string taskId)
        {
            BaseResult<APITaskInspectionDetailResponse> result = new BaseResult<APITaskInspectionDetailResponse>();

            try
            {

                var ctlTask = new TaskConsumerLogic(_context);
                var task = ctlTask.GetTaskById(Guid.Parse(accId), taskId);
                if (task != null)
                {
                    result.Result = ConvertTaskToAPITaskInspectionDetail(task);
                }
                else
                {
                    result.DataNotFound("");
                }
            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }
            return result;
        }

        /// <summary>
        /// Looks up the message template for the insurer and the NA type. It returns the Thai or
        /// English response text according to _language.
        /// </summary>
        public string GetMessageResponseNa(string insId)
        {
            string result = "";
            var templateESlipLogic = new TemplateESlipLogic();
            var messageNA = templateESlipLogic.GetTemplateESlipByInsIdIfNullDefaultInsurerBeltedor(insId, TaskTypeNAId);
            result = (_language.ToUpper() == "TH" ? messageNA.MessageResponse : messageNA.MessageResponseEn);

            return result;
        }

        /// <summary>
        /// Paged task list for the API, as a filtered query with a count and one page. Page 0
        /// becomes 1 and page size 0 becomes 20, and the default order is newest first. Tasks are
        /// filtered by account, type and a change-since moment. InsId IN0032 switches to a merged
        /// list of tasks and cargo tasks.
        /// </summary>
        public BaseResult<APITasksResponse> GetTasks(APITaskSearch request, SortingCriteria sorting = null)
        {

            BaseResult<APITasksResponse> result = new BaseResult<APITasksResponse>();

            EntityValidationResult r = DataAnnotation.ValidateEntity(request);
            if (r.HasError)
            {
                result.StatusCode = "405";
                result.Message = r.HasErrorMessage;
            }
            else
            {
                result.Result = new APITasksResponse();

                if (sorting == null)
                {
                    sorting = new SortingCriteria();
                    sorting.Add(new SortBy { Name = "CreateDate", Direction = SortDirection.Descending });
                }

                // Zero means not given. Negative values are not corrected.
                if (request.PageIndex == 0)
                {
                    request.PageIndex = 1;
                }
                if (request.PageSize == 0)
                {
                    request.PageSize = 20;
                }

                result.Result.ThisPage = request.PageIndex;
                result.Result.PageSize = request.PageSize;

                // PreviousPage never goes below 1: page 1 gives 1 and page 4 gives 3.
                if (result.Result.ThisPage <= 1)
                {
                    result.Result.PreviousPage = 1;
                }
                else
                {
                    result.Result.PreviousPage = request.PageIndex - 1;
                }

                var repo = new Repository<Task>(_context);

                var q = repo.GetQuery();

                // The predicate starts as always-true and every optional filter is ANDed on, so
                // with no filters only the non-zero-status rule applies.
                var predicate = ExpressionBuilder.True<Task>();

                // Tasks still at process 0 are not listed.
                predicate = predicate.And(t => t.TaskProcessId != 0);
                if (!string.IsNullOrEmpty(request.AccId))
                {
                    Guid guidAccId = Guid.Parse(request.AccId);
                    predicate = predicate.And(t => t.AccId == guidAccId);
                }

                if (!string.IsNullOrEmpty(request.TaskTypeId))
                {
                    predicate = predicate.And(t => t.TaskTypeId == request.TaskTypeId);
                }
                // Criteria is parsed with DateTime.Parse under the current culture. Only tasks
                // whose last update, or creation time when never updated, is later than it are
                // returned. A value that cannot be parsed throws out of the method, since there is
                // no try here.
                if (!string.IsNullOrEmpty(request.Criteria))
                {
                    DateTime criteria = DateTime.Parse(request.Criteria);
                    predicate = predicate.And(t => (t.UpdateDate ?? t.CreateDate) > criteria);
                }

                // When InsId is exactly IN0032, Task rows are merged with TaskCargo rows. Both
                // sides are projected into APITaskInfoPool so Union can combine them, and the
                // filters are rebuilt on the pooled fields. Cargo rows carry CarRegisTruck and
                // empty front and back plates, and task rows the reverse. No other InsId value
                // filters the list.
                if (!string.IsNullOrEmpty(request.InsId) && request.InsId == "IN0032")
                {
                    var repoTC = new Repository<TaskCargo>(_context);

                    var qTC = repoTC.GetQuery();

                    var predicateTC = ExpressionBuilder.True<APITaskInfoPool>();

                    predicateTC = predicateTC.And(t => t.TaskProcessIdFilter != 0);
                    if (!string.IsNullOrEmpty(request.AccId))
                    {
                        Guid guidAccId = Guid.Parse(request.AccId);
                        predicateTC = predicateTC.And(t => t.AccId == guidAccId);
                    }

                    if (!string.IsNullOrEmpty(request.TaskTypeId))
                    {
                        predicateTC = predicateTC.And(t => t.TaskTypeId == request.TaskTypeId);
                    }
                    if (!string.IsNullOrEmpty(request.Criteria))
                    {
                        DateTime criteria = DateTime.Parse(request.Criteria);
                        predicateTC = predicateTC.And(t => (t.UpdateDate ?? t.CreateDateSort) > criteria);
                    }

                    // Union, unlike Concat, drops rows that are identical in every projected
                    // field.
                    var qFinalTasks = q.Select(t => new APITaskInfoPool
                    {
                        TaskId = t.TaskId,
                        CreateDateSort = t.CreateDate,
                        UpdateDate = t.UpdateDate,
                        TaskTypeId = t.TaskTypeId,
                        AccId = t.AccId,
                        AccidentDateFilter = t.AccidentDate,
                        CarBrand = t.CarBrand,
                        CarModel = t.CarModel,
                        CarRegisBack = t.CarRegisBack,
                        CarRegisFront = t.CarRegisFront,
                        CarRegisProvince = t.Province,
                        CarRegisTruck = "",
                        Insurer = t.Insurer,
                        TaskProcess = t.TaskProcess,
                        PolicyCode = t.PolicyCode,
                        TaskProcessIdFilter = t.TaskProcessId
                    }).Union(qTC.Select(t => new APITaskInfoPool
                    {
                        TaskId = t.TaskId,
                        CreateDateSort = t.CreateDate,
                        UpdateDate = t.UpdateDate,
                        TaskTypeId = t.TaskTypeId,
                        AccId = t.AccId,
                        AccidentDateFilter = t.AccidentDate,
                        CarBrand = null,
                        CarModel = null,
                        CarRegisBack = "",
                        CarRegisFront = "",
                        CarRegisProvince = t.Province,
                        CarRegisTruck = t.CarRegisTruck,
                        Insurer = t.Insurer,
                        TaskProcess = t.TaskProcess,
                        PolicyCode = t.PolicyCode,
                        TaskProcessIdFilter = t.TaskProcessId
                    }));

                    // The count and the page are two queries with the same pooled filter. This
                    // branch orders by creation time ascending and does not use sorting. Example:
                    // page 3 with size 20 skips 40 rows and takes the next 20.
                    result.Result.TotalRecord = qFinalTasks.Where(predicateTC).Count();
                    var taskPools = qFinalTasks.Where(predicateTC).OrderBy(t=>t.CreateDateSort).Skip((result.Result.ThisPage - 1) * result.Result.PageSize).Take(result.Result.PageSize).ToList();
                    result.Result.Tasks = ConvertTasksToAPITaskInfo(taskPools);

                } else {
                    result.Result.TotalRecord = q.Where(predicate).Count();
                    // OrderBy(sorting) applies the caller's criteria, or the CreateDate-descending
                    // default set above, before Skip and Take.
                    var tasks = q.Where(predicate).OrderBy(sorting).Skip((result.Result.ThisPage - 1) * result.Result.PageSize).Take(result.Result.PageSize).ToList();
                  result.Result.Tasks = ConvertTasksToAPITaskInfo(tasks);
                }

                // NextPage stays on the current page once this page reaches the last record.
                // Example: with 45 records and a page size of 20, page 2 gives 40, which is less
                // than 45, so NextPage is 3. Page 3 gives 60, so NextPage stays at 3. With exactly
                // 40 records, page 2 gives 40, so NextPage stays at 2.
                if (request.PageSize * request.PageIndex >= result.Result.TotalRecord)
                {
                    result.Result.NextPage = request.PageIndex;
                }
                else
                {
                    result.Result.NextPage = request.PageIndex + 1;
                }
            }

            return result;
        }

        /// <summary>
        /// Maps a DataTables sort column to a key selector. The plate and name columns sort by
        /// joined text, for example the front and back plate separated by a space. Any other column
        /// name gives null, which is passed on unchanged to ResultSet.
        /// </summary>
        public Func<Task, object> GetTaskConsumerByConditionOrder(DTParameters param)
        {
            Func<Task, object> order = null;
            if (param.SortOrder == "TaskTypeName") { order = item => item.TaskType.TaskTypeName; }
            else if (param.SortOrder == "InsName") { order = item => item.Insurer.InsName; }
            else if (param.SortOrder == "CarRegisFront") { order = item => item.CarRegisFront + " " + item.CarRegisBack; }
            else if (param.SortOrder == "TaskProcessName") { order = item => item.TaskProcess.TaskProcessName; }
            else if (param.SortOrder == "FirstName") { order = item => item.AccountProfile.FirstName + " " + item.AccountProfile.LastName; }
            else if (param.SortOrder == "PolicyCode") { order = item => item.PolicyCode; }
            else if (param.SortOrder == "Ref1") { order = item => item.Ref1; }
            else if (param.SortOrder == "Ref2") { order = item => item.Ref2; }
            else if (param.SortOrder == "TaskId") { order = item => item.TaskId; }
            return order;
        }

        /// <summary>
        /// Serves the back-office grid of K4K, NA and ISP tasks with a positive status. Each column
        /// search adds one AND condition, and an empty value adds none. Text searches are
        /// lower-cased substring matches. The page comes from ResultSet.GetResultFuncOrderBy and
        /// the totals from its rowCount. Five extra counts give the number of filtered tasks in
        /// each tracked status.
        /// </summary>
        public DTResult<TaskConsumerDataTables> GetTaskConsumerByCondition(DTParameters param, Authentication auth , List<string> subscribeInsurer ,string notInBranchConsumer)
        {
            var repo = new Repository<Task>(_context);
            var query = repo.GetQuery();

            var predicate = ExpressionBuilder.True<Task>();
            // A user whose role id is 1 sees every insurer. Other users with a non-empty
            // subscription list see only those insurers, and an empty list adds no restriction.
            if (subscribeInsurer.Count > 0 && auth.Role.roleId != 1)
            {
                predicate = predicate.And(t => subscribeInsurer.Contains(t.InsId));
            }
            predicate = predicate.And(p => p.TaskTypeId == TaskConsumerLogic.TaskTypeK4KId || p.TaskTypeId == TaskConsumerLogic.TaskTypeNAId || p.TaskTypeId == TaskConsumerLogic.TaskTypeISPId);

            // Tasks at status 0 or below are never shown in the grid.
            predicate = predicate.And(p => p.TaskProcessId > 0);

            string startDateSearch = param.GetSearchValueByColumnName("StartDate");
            string endDateSearch = param.GetSearchValueByColumnName("EndDate");

            if (!string.IsNullOrEmpty(startDateSearch) && !string.IsNullOrEmpty(endDateSearch))
            {

                // Both dates must be present for the range to apply. If only one is sent, no date
                // filter is added.
                DateTime sDate = DateTime.ParseExact(startDateSearch, "dd/MM/yyyy", CultureInfo.CurrentCulture);
                // The range ends before the day after the end date, so that every task created
                // during that day falls inside it. Both dates must be in dd/MM/yyyy, or
                // ParseExact throws.
                DateTime eDate = DateTime.ParseExact(endDateSearch, "dd/MM/yyyy", CultureInfo.CurrentCulture).AddDays(1);

                predicate = predicate.And(t => (t.CreateDate >= sDate && t.CreateDate < eDate));
            }

            string typeId = param.GetSearchValueByColumnName("TaskTypeId");
            if (!string.IsNullOrEmpty(typeId))
            {
                predicate = predicate.And(p => p.TaskTypeId == typeId);
            }
            string insId = param.GetSearchValueByColumnName("InsId");
            // "0" and an empty value both mean any insurer.
            if (insId != "0" && insId != "")
            {
                predicate = predicate.And(p => p.InsId != null && p.InsId == insId);
            }
            string taskProcessId = param.GetSearchValueByColumnName("TaskProcessId");
            if (!string.IsNullOrEmpty(taskProcessId))
            {
                // int.Parse throws on a status value that is not numeric.
                var processId = int.Parse(taskProcessId);
                predicate = predicate.And(p => p.TaskProcessId == processId);
            }
            string tasktaskid = param.GetSearchValueByColumnName("taskId");
            if (!string.IsNullOrEmpty(tasktaskid))
            {
                // Task id search is a case-insensitive substring match, so "na" matches any id
                // containing those letters.
                predicate = predicate.And(p => p.TaskId.ToLower().Contains(tasktaskid.ToLower()));
            }
            string carRegis = param.GetSearchValueByColumnName("CarRegisFront");
            if (!string.IsNullOrEmpty(carRegis))
            {
                // The text is matched against "front back province", all lower-cased, with the
                // province part only when present. So "ab 12" finds a task with front "AB" and
                // back "1234".
                predicate = predicate.And(p => (p.CarRegisFront.ToLower() + " " + p.CarRegisBack.ToLower() + (p.CarRegisProvince != null ? " " + p.CarRegisProvince.ProvinceName.ToLower() : "")).Contains(carRegis.ToLower()));
            }

            string ref1 = param.GetSearchValueByColumnName("ref1");
            if (!string.IsNullOrEmpty(ref1))
            {
                predicate = predicate.And(p => p.Ref1.ToLower().Contains(ref1.ToLower()));
            }
            string ref2 = param.GetSearchValueByColumnName("ref2");
            if (!string.IsNullOrEmpty(ref2))
            {
                predicate = predicate.And(p => p.Ref2.ToLower().Contains(ref2.ToLower()));
            }
            string firstName = param.GetSearchValueByColumnName("firstName");
            if (!string.IsNullOrEmpty(firstName))
            {
                // One search box matches either the first or the last name of the account holder.
                predicate = predicate.And(p => p.AccountProfile.FirstName.ToLower().Contains(firstName.ToLower()) || p.AccountProfile.LastName.ToLower().Contains(firstName.ToLower()));
            }

            string policyCode = param.GetSearchValueByColumnName("policyCode");
            if (!string.IsNullOrEmpty(policyCode))
            {
                predicate = predicate.And(p => p.PolicyCode.ToLower().Contains(policyCode.ToLower()));
            }

            string prefixRef2 = param.GetSearchValueByColumnName("prefixRef2");
            if (!string.IsNullOrEmpty(prefixRef2))
            {
                // A comma list such as "abc,def" keeps tasks whose prefix, lower-cased, equals
                // either value. Surrounding spaces are not trimmed.
                var prefixRefsSplit = prefixRef2.ToLower().Split(',');
                // When the prefix search is exactly "999" and an exclusion list is supplied, the
                // search inverts. Rows whose PrefixRef2 is in notInBranchConsumer are dropped. Any
                // other value, including a comma list, keeps only rows whose PrefixRef2 matches one
                // of the split values, in any case.
                if (prefixRef2 == "999" && !string.IsNullOrEmpty(notInBranchConsumer)) {
                  
                    prefixRefsSplit = notInBranchConsumer.ToLower().Split(',');
                    predicate = predicate.And(p => !prefixRefsSplit.Contains(p.PrefixRef2.ToLower()));
                } else {
                    predicate = predicate.And(p => prefixRefsSplit.Contains(p.PrefixRef2.ToLower()));
                }
              
            }

            var resultSet = new ResultSet<Task>();
            var orderings = GetTaskConsumerByConditionOrder(param);

            // The projection runs for each row of the returned page only. InsName comes from the
            // task's insurer in Thai when InsId is set, and otherwise from the insurer derived
            // from the car info in _language.
            var data = resultSet.GetResultFuncOrderBy(param, query, predicate, orderings).Select((t, i) =>
            {
               var  item = new TaskConsumerDataTables();
                item.TaskId = t.TaskId;
                item.InsName = t.InsId != null ? CarInfoLogic.GetInsurerNameByInsurer(t.Insurer, "th") : CarInfoLogic.GetInsurerNameByCarInfo(t.CarInfo, _language);
                item.TaskProcessName = t.TaskProcess.TaskProcessName;
                item.TaskTypeName = t.TaskType.TaskTypeName;
                // Plate text is "front back province". A null back becomes empty, and the province
                // name is read only when a province code is set.
                item.CarRegisFront = t.CarRegisFront + " " + TextExtensions.CheckStringNulltoString(t.CarRegisBack) + " " + (t.CarRegisProvinceCode != null ? t.CarRegisProvince.ProvinceName : "");
                // Create and update times are shown as dd/MM/yyyy HH:mm strings, in the form the
                // grid displays.
                item.CreateDate = t.CreateDate.ConvertDateTimeToStringFormatDateTime("dd/MM/yyyy HH:mm");
                item.PolicyCode = TextExtensions.CheckStringNull(t.PolicyCode);
                item.Ref1 = TextExtensions.CheckStringNull(t.Ref1);
                item.Ref2 = TextExtensions.CheckStringNull(t.Ref2);
                item.FirstName = TextExtensions.CheckStringNull(TextExtensions.CheckStringNulltoString(t.AccountProfile.FirstName) + " " + TextExtensions.CheckStringNulltoString(t.AccountProfile.LastName));
                item.InsId = t.InsId;
                item.TaskProcessId = t.TaskProcessId;
                item.TaskTypeId = t.TaskTypeId;
                item.UpdateDate = t.UpdateDate.ConvertDateTimeToStringFormatDateTime("dd/MM/yyyy HH:mm");

                // The insurance-send label applies only to K4K and NA tasks: one label for true,
                // another for false and a third when the flag was never set. Other types show "-".
                item.IsSendInsurance = ((t.TaskTypeId == TaskTypeK4KId || t.TaskTypeId == TaskTypeNAId) ? (t.IsSendInsurance.HasValue ? (t.IsSendInsurance.Value ? "ผ่าน" : "ไม่ผ่าน") : "ยังไม่ขอ") : "-");
        
                item.PrefixRef2 = t.PrefixRef2;
            
                return item;
            });

            // ToList runs the page query and the projection here, before the status counts below
            // are issued.
            var items = data.ToList();

            // The counts below use the full filter set apart from paging. The five status counters
            // each run their own COUNT query over that filtered set.
            var all = query.Where(predicate);

            // recordsFiltered and recordsTotal both carry the filtered row count from ResultSet,
            // so the grid reports no separate unfiltered total.
            var result = new DTResult<TaskConsumerDataTables>
            {
                draw = param.Draw,
                data = items,
                recordsFiltered = resultSet.rowCount,
                recordsTotal = resultSet.rowCount,
                await = all.Count(t => t.TaskProcessId == StatusWaitApprove),
                editTask = all.Count(t => t.TaskProcessId == StatusEdit),
                preApprove = all.Count(t => t.TaskProcessId == StatusPreApprove),
                imgApprove = all.Count(t => t.TaskProcessId == StatusApprovePicture),
                approved = all.Count(t => t.TaskProcessId == StatusPolicyApprove)
            };
            return result;
        }

        /// <summary>
        /// Generates a TaskId for model.TaskTypeId, stamps create and update times, and inserts the
        /// model. It opens no transaction of its own, so it joins one only when the caller opened
        /// it on the same context. CreateBy and UpdateBy are left to the caller, and exceptions are
        /// rethrown.
        /// </summary>
        public void AddTask(Task model)
        {
            try
            {
                var repo = new Repository<Task>(_context);
                GenerateID genID = new GenerateID(_context);
                // TaskTypeId must be set before the call, because the id is generated from it.
                model.TaskId = genID.GetNewID(1, "", model.TaskTypeId);
                model.CreateDate = DateTime.Now;
                model.UpdateDate = DateTime.Now;
           
                repo.Add(model);
                repo.SaveChanges();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Copies the insurer notice outcome onto the stored task: notice code, date and author,
        /// and the send message and error, all as given. IsSendInsurance is copied only when model
        /// has a value. The task must exist, since a missing id throws on the first assignment.
        /// </summary>
        public void SaveTaskAfterCallNoticeInsurer(Task model)
        {
            try
            {
                var repo = new Repository<Task>(_context);
                var update = repo.GetQuery().Where(t => t.TaskId == model.TaskId).FirstOrDefault();

                update.NoticeCode = model.NoticeCode;
                update.NoticeCodeDate = model.NoticeCodeDate;
                if (model.IsSendInsurance.HasValue)
                {
                    update.IsSendInsurance = model.IsSendInsurance;
                }
                update.SendInsuranceMessage = model.SendInsuranceMessage;
                update.SendInsuranceError = model.SendInsuranceError;
                update.NoticeCodeBy = model.NoticeCodeBy;
                // UpdateBy falls back to "system" when model has none. UpdateDate is not stamped
                // by this method.
                if (!string.IsNullOrEmpty(model.UpdateBy))
                {
                    update.UpdateBy = model.UpdateBy;
                }
                else
                {
                    update.UpdateBy = "system";
                }
                repo.SaveChanges();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Attaches nothing. model must already be tracked by this instance's context, as the task
        /// in UpdateIsUploadPicture is. The method stamps UpdateDate, saves and rethrows any
        /// failure.
        /// </summary>
        public void SaveTask(Task model)
        {
            try
            {
                var repo = new Repository<Task>(_context);
                model.UpdateDate = DateTime.Now;
             
                repo.SaveChanges();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Deletes and saves at once. A caller inside a transaction keeps the delete only if it
        /// commits.
        /// </summary>
        public void RemoveClaimCauseOfLosses(ClaimCauseOfLoss model)
        {
            var repo = new Repository<ClaimCauseOfLoss>(_context);
            repo.Remove(model);
            repo.SaveChanges();
        }

        /// <summary>
        /// Checks a car's policy with the configured external service. On success it copies any
        /// non-empty owner and policy fields from the reply onto the car's policy and saves the
        /// car. CarId must be non-zero. The car must belong to AccId and have a province and a
        /// policy, or the reads below throw and become SystemError.
        /// </summary>
        public BaseResult<K4KResult> ValidatePolicyNa(APIValidatePolicyRequest request)
        {
            BaseResult<K4KResult> result = new BaseResult<K4KResult>();

            try
            {
                var r = DataAnnotation.ValidateEntity(request);
                if (r.HasError)
                {
                    result.StatusCode = "405";
                    result.Message = r.HasErrorMessage;
                }
                else if (request.CarId == 0)
                {
                    result.StatusCode = "405";
                    result.Message = "The CarId field is required.";
                }
                else
                {
                    var ctlCarInfo = new CarInfoLogic(_context);

                    // The car is looked up within the account, so a CarId from another account
                    // reports DataNotFound.
                    var car = ctlCarInfo.GetCarInfoById(request.AccId, request.CarId.Value);
                    if (car != null)
                    {
                        ApiHttpProcessor api = new ApiHttpProcessor(string.Empty);

                        PolicyRequest policyRequest = new PolicyRequest();
                        // car_license_no joins front and back without a space, so "AB" and "1234"
                        // give "AB1234". The parts are also sent separately.
                        policyRequest.car_license_no = car.CarRegisFront + car.CarRegisBack;
                        policyRequest.car_license_no_front = car.CarRegisFront;
                        policyRequest.car_license_no_back = car.CarRegisBack;
                        policyRequest.car_license_province = car.CarRegisProvince.ProvinceName;
                        policyRequest.car_license_province_short = car.CarRegisProvince.ProvinceTitle;
                        policyRequest.insurer_id = car.CarPolicy.PolicyInsId;
                        policyRequest.driver_first_name = request.DriverName;
                        policyRequest.driver_last_name = request.DriverLastname;
                        policyRequest.driver_mobile_no = request.DriverNumber;
                        policyRequest.policy_no = car.CarPolicy.PolicyCode;

                        var json = new JavaScriptSerializer().Serialize(policyRequest);

                        // The request body is JavaScriptSerializer JSON, posted as JSON content to
                        // Configurator.UriValidatePolicyNa.
                        ApiResponse response = api.ExecutePOST(Configurator.UriValidatePolicyNa, new StringContent(json), ApiHttpProcessor.contentTypeJson);

                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            JavaScriptSerializer serializer = new JavaScriptSerializer();
                            // An empty 200 body leaves result as the default object, so Result is
                            // made before it is marked not found.
                            if (response.ResponseContent != "")
                            {
                                // The service's body replaces the whole result, status and message
                                // included, so the caller gets the service's own BaseResult.
                                result = serializer.Deserialize<BaseResult<K4KResult>>(response.ResponseContent);

                                if (result.Result.policy != null)
                                {
                                    var policy = result.Result.policy;
                                    if (!string.IsNullOrEmpty(policy.owner_first_name))
                                    {
                                        car.CarPolicy.OwnerFirstName = policy.owner_first_name;
                                    }
                                    if (!string.IsNullOrEmpty(policy.owner_last_name))
                                    {
                                        car.CarPolicy.OwnerLastName = policy.owner_last_name;
                                    }
                                    if (!string.IsNullOrEmpty(policy.owner_mobile_no))
                                    {
                                        car.CarPolicy.OwnerPhoneNumber = policy.owner_mobile_no;
                                    }
                                    if (!string.IsNullOrEmpty(policy.policy_no))
                                    {
                                        car.CarPolicy.PolicyCode = policy.policy_no;
                                    }

                                    // Only non-empty values overwrite, so a field the service
                                    // leaves blank keeps its stored value. The car is saved only
                                    // when the reply has a policy.
                                    ctlCarInfo.UpdateCar(car);
                                }
                            }
                            else
                            {
                                result.DataNotFound("");
                                result.Result = new K4KResult();
                                result.Result.result = new Result() { success = "false", message = "not data" };
                            }
                        }
                        else
                        {

                            // A reply other than 200 reports ThirdPartyError, with the raw body as
                            // the message inside Result.
                            result.Result = new K4KResult();
                            result.Result.result = new Result() { success = "false", message = response.ResponseContent };
                            result.ThirdPartyError();
                        }
                    }
                    else
                    {
                        result.DataNotFound("");
                    }
                }
            }
            catch (Exception ex)
            {
                result.SystemError(ex);

            }
            return result;
        }
       
        /// <summary>
        /// Null in gives null out, and an empty list gives an empty list. ISP tasks go to
        /// ConvertTaskInspectionToAPITaskInfo, which has no accident fields. Every other task gets
        /// accident and creation times, each in three forms.
        /// </summary>
        public List<APITaskInfo> ConvertTasksToAPITaskInfo(List<Task> model)
        {
            List<APITaskInfo> result = null;
            if (model != null)
            {
                result = new List<APITaskInfo>();
                foreach (var item in model)
                {
                    if(item.TaskTypeId == TaskTypeISPId)
                    {
                        result.Add(ConvertTaskInspectionToAPITaskInfo(item));
                    }
                    else
                    {
                        // Each time is given as a short "dd MMM yy" date, a full yyyy-MM-dd
                        // HH:mm:ss stamp and an HH:mm time, with _language passed to the
                        // formatter.
                        result.Add(new APITaskInfo()
                        {
                            AccidentDate = item.AccidentDate.ConvertDateTimeToString("dd MMM yy", _language),
                            AccidentDateTime = item.AccidentDate.ConvertDateTimeToString("yyyy-MM-dd HH:mm:ss", _language),
                            AccidentTime = item.AccidentDate.ConvertDateTimeToString("HH:mm", _language),
                            CarBrandName = CarInfoLogic.GetCarBrandNameByCarBrand(item.CarBrand),
                            CarModelName = CarInfoLogic.GetCarModelNameByCarModel(item.CarModel),
                            CarRegisProvinceName = item.CarRegisProvince != null ? CarInfoLogic.GetCarRegisProvinceNameByCarRegisProvince(item.CarRegisProvince,_language) : "",
                            CarRegisBack = item.CarRegisBack,
                            CarRegisFront = item.CarRegisFront,
                            InsurerName = CarInfoLogic.GetInsurerNameByInsurer(item.Insurer, _language),
                            TaskId = item.TaskId,
                            TaskProcessId = item.TaskProcessId.ToString(),
                            TaskProcessName = GetTaskProcessNameByTaskProcess(item.TaskProcess, _language),
                            TaskTypeId = item.TaskTypeId,
                            CreateDate = item.CreateDate.ConvertDateTimeToString("dd MMM yy", _language),
                            CreateDateTime = item.CreateDate.ConvertDateTimeToString("yyyy-MM-dd HH:mm:ss", _language),
                            CreateTime = item.CreateDate.ConvertDateTimeToString("HH:mm", _language),
                        });
                    }
                    
                }
            }
            return result;
        }

        /// <summary>
        /// Same mapping for the pooled rows of the IN0032 branch of GetTasks. It adds PolicyCode
        /// and CarRegisTruck and does not route ISP rows to the inspection converter, so pooled
        /// pre-approve rows keep their own process name.
        /// </summary>
        public List<APITaskInfo> ConvertTasksToAPITaskInfo(List<APITaskInfoPool> model)
        {
            List<APITaskInfo> result = null;
            if (model != null)
            {
                result = new List<APITaskInfo>();
                foreach ( var item in model)
                {
                    result.Add(new APITaskInfo()
                    {
                        AccidentDate = item.AccidentDateFilter.ConvertDateTimeToString("dd MMM yy", _language),
                        AccidentDateTime = item.AccidentDateFilter.ConvertDateTimeToString("yyyy-MM-dd HH:mm:ss", _language),
                        AccidentTime = item.AccidentDateFilter.ConvertDateTimeToString("HH:mm", _language),
                        CarBrandName = CarInfoLogic.GetCarBrandNameByCarBrand(item.CarBrand),
                        CarModelName = CarInfoLogic.GetCarModelNameByCarModel(item.CarModel),
                        CarRegisProvinceName = item.CarRegisProvince != null ? CarInfoLogic.GetCarRegisProvinceNameByCarRegisProvince(item.CarRegisProvince, _language) : "",
                        CarRegisBack = item.CarRegisBack,
                        CarRegisFront = item.CarRegisFront,
                        InsurerName = CarInfoLogic.GetInsurerNameByInsurer(item.Insurer, _language),
                        TaskId = item.TaskId,
                        TaskProcessId = item.TaskProcessIdFilter.ToString(),
                        TaskProcessName = GetTaskProcessNameByTaskProcess(item.TaskProcess, _language),
                        TaskTypeId = item.TaskTypeId,
                        CreateDate = item.CreateDateSort.ConvertDateTimeToString("dd MMM yy", _language),
                        CreateDateTime = item.CreateDateSort.ConvertDateTimeToString("yyyy-MM-dd HH:mm:ss", _language),
                        CreateTime = item.CreateDateSort.ConvertDateTimeToString("HH:mm", _language),
                        PolicyCode = item.PolicyCode,
                        CarRegisTruck = item.CarRegisTruck
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// Inspection list view with no accident fields. The process name follows the inspection
        /// rule, so a pre-approved inspection reads as waiting for approval.
        /// </summary>
        public APITaskInfo ConvertTaskInspectionToAPITaskInfo(Task model)
        {
            APITaskInfo result = new APITaskInfo();
            result.CarBrandName = CarInfoLogic.GetCarBrandNameByCarBrand(model.CarBrand);
            result.CarModelName = CarInfoLogic.GetCarModelNameByCarModel(model.CarModel);
            result.CarRegisBack = model.CarRegisBack;
            result.CarRegisFront = model.CarRegisFront;
            result.CarRegisProvinceName = CarInfoLogic.GetCarRegisProvinceNameByCarRegisProvince(model.CarRegisProvince, _language);
            result.InsurerName = CarInfoLogic.GetInsurerNameByInsurer(model.Insurer, _language);
            result.TaskId = model.TaskId;
            result.TaskProcessId = model.TaskProcessId.ToString();
            result.TaskProcessName = GetTaskProcessNameByTaskProcessInspection(model.TaskProcess, _language);
            result.TaskTypeId = model.TaskTypeId;
            result.CreateDate = model.CreateDate.ConvertDateTimeToString("dd MMM yy", _language);
            result.CreateDateTime = model.CreateDate.ConvertDateTimeToString("yyyy-MM-dd HH:mm:ss", _language);
            result.CreateTime = model.CreateDate.ConvertDateTimeToString("HH:mm", _language);
            return result;
        }

        /// <summary>
        /// Inspection tasks show StatusPreApprove under the name of StatusWaitApprove, read through
        /// a new TaskProcessLogic. Any other status shows its own name, and null gives an empty
        /// string. language is compared with "TH" regardless of case.
        /// </summary>
        public static string GetTaskProcessNameByTaskProcessInspection(TaskProcess model, string language)
        {
            if (model != null)
            {
                if(model.TaskProcessId == StatusPreApprove)
                {
                    var ctlTaskProcess = new TaskProcessLogic();
                    var taskProcess = ctlTaskProcess.GetTaskProcessById(StatusWaitApprove);
                    return (language.ToUpper() == "TH" ? taskProcess.TaskProcessName : taskProcess.TaskProcessNameEn);
                }
                else
                {
                    return (language.ToUpper() == "TH" ? model.TaskProcessName : model.TaskProcessNameEn);
                }
     
            }
            return "";
        }

        /// <summary>
        /// Null gives an empty string. "th" or "TH" picks the Thai name, anything else the English
        /// one.
        /// </summary>
        public static string GetTaskProcessNameByTaskProcess(TaskProcess model, string language)
        {
            if (model != null)
            {
                return (language.ToUpper() == "TH" ? model.TaskProcessName : model.TaskProcessNameEn);
            }
            return "";
        }
       
        /// <summary>
        /// Builds the NA detail view. Accident and notice times use fixed cultures regardless of
        /// _language: a dd/MM/yyyy date in EN, a full English stamp and an HH:mm time in TH.
        /// TaskPictures must be loaded and non-null, since the signature picture is split out from
        /// the rest. Car and picture mapping go through RequestK4KLogLogic with the same language.
        /// </summary>
        public APITaskNaDetailResponse ConvertTaskToAPITaskNaDetail(Task model)
        {
            APITaskNaDetailResponse result = null;
            if (model != null)
            {
                TemplateESlipLogic templateESlip = new TemplateESlipLogic();
                RequestK4KLogLogic providerLogic = new RequestK4KLogLogic(_language);

                result = new APITaskNaDetailResponse();
                result.AccidentDate = model.AccidentDate.ConvertDateTimeToString("dd/MM/yyyy", "EN");
                result.AccidentDateTime = model.AccidentDate.ConvertDateTimeToStringEn("yyyy-MM-dd HH:mm:ss");
                result.AccidentTime = model.AccidentDate.ConvertDateTimeToString("HH:mm", "TH");
                result.CarInfo = providerLogic.ConvertTaskToAPICarInfo(model);
                result.ClaimCauseOfLosses = ConvertClaimCauseOfLossToAPIClaimCauseOfLoss(model.ClaimCauseOfLosses);
                result.DriverFirstName = model.DriverFirstName;
                result.DriverLastName = model.DriverLastName;
                result.DriverNumber = model.DriverPhoneNumber;
                // The e-slip template is chosen by the task's insurer and the NA type, with its
                // labels in _language.
                result.TemplateESlip = ConvertTemplateESlipToAPITemplateESlip( templateESlip.GetTemplateESlipByInsIdIfNullDefaultInsurerBeltedor(model.InsId, TaskTypeNAId));
                result.TaskId = model.TaskId;
                result.ClaimItems = ConvertClaimItemsToAPIClaimItems(model.ClaimItems);
                result.TaskProcess = ConvertTaskProcessToAPITaskProcess(model.TaskProcess);
                result.PictureSignature = providerLogic.ConvertTaskPictureToAPITaskPicture(model.TaskPictures.Where(t => t.PictureTypeId == PictureTypeSignature).FirstOrDefault());
                result.Pictures = providerLogic.ConvertTaskPictureToAPITaskPictures(model.TaskPictures.Where(t => t.PictureTypeId != PictureTypeSignature).ToList());
                result.Latitude = model.Latitude;
                result.Longitude = model.Longitude;
                result.AccidentPlace = model.AccidentPlace;
                result.AccidentProvince = model.AccidentProvince;
                result.AccidentDesc = model.AccidentDesc;
                result.DeductExcessMessage = model.DeductExcessMessage;
                result.NoticeCode = model.NoticeCode;
                result.NoticeDate = model.NoticeCodeDate.ConvertDateTimeToString("dd/MM/yyyy", "EN");
                result.NoticeDateTime = model.NoticeCodeDate.ConvertDateTimeToStringEn("yyyy-MM-dd HH:mm:ss");
                result.NoticeTime = model.NoticeCodeDate.ConvertDateTimeToString("HH:mm", "TH");
                result.NoticeCodeBy = model.NoticeCodeBy;
            }
            return result;
        }


        /// <summary>
        /// Inspection detail view. Car, province, policy holder and insurer are mapped through
        /// CarInfoLogic and InsurerLogic in _language. The process follows the inspection naming
        /// rule, and the pictures are split into the signature and the rest.
        /// </summary>
        public APITaskInspectionDetailResponse ConvertTaskToAPITaskInspectionDetail(Task model)
        {
            APITaskInspectionDetailResponse result = null;
            if (model != null)
            {
                CarInfoLogic logicCarInfo = new CarInfoLogic(_language);
                RequestK4KLogLogic providerLogic = new RequestK4KLogLogic(_language);

                result = new APITaskInspectionDetailResponse();

                result.AccId = model.AccId.ToString();
                result.CarBrand = logicCarInfo.ConvertCarBrandToSyncCarBrand(model.CarBrand);
                result.CarBrandId = model.CarBrandId;
                result.CarMile = model.CarMile;
                result.CarModel = logicCarInfo.ConvertCarModelToSyncCarModel(model.CarModel);
                result.CarModelId = model.CarModelId;
                result.CarRegisBack = model.CarRegisBack;
                result.CarRegisFront = model.CarRegisFront;
                result.CarRegisProvinceCode = model.CarRegisProvinceCode;
                result.CarRegisProvince = logicCarInfo.ConvertProvinceToSyncProvince(model.CarRegisProvince);
                result.Latitude = model.Latitude;
                result.Longitude = model.Longitude;
                result.PolicyFirstName = model.PolicyFirstName;
                result.PolicyLastName = model.PolicyLastName;
                result.PolicyPhoneNumber = model.PolicyPhoneNumber;
                result.PolicyInsId = model.InsId;
                var logInsurer = new InsurerLogic(_language);
                result.PolicyInsurer = logInsurer.ConvertInsurerToSyncInsurer(model.Insurer);
                result.TaskId = model.TaskId;
                result.Ref1 = model.Ref1;
                result.Ref2 = model.Ref2;
                result.TaskProcess = ConvertTaskProcessToAPITaskProcessInspection(model.TaskProcess);
                result.PictureSignature = providerLogic.ConvertTaskPictureToAPITaskPicture(model.TaskPictures.Where(t => t.PictureTypeId == PictureTypeSignature).FirstOrDefault());
                result.Pictures = providerLogic.ConvertTaskPictureToAPITaskPictures(model.TaskPictures.Where(t => t.PictureTypeId != PictureTypeSignature).ToList());
            }
            return result;
        }

        /// <summary>
        /// Null gives null. Otherwise the id is kept as text and the name follows the inspection
        /// rule, so StatusPreApprove is shown under the wait-approve name.
        /// </summary>
        public APITaskProcess ConvertTaskProcessToAPITaskProcessInspection(TaskProcess taskProcess)
        {
            APITaskProcess result = null;
            if (taskProcess != null)
            {
                result = new APITaskProcess();
                result.TaskProcessId = taskProcess.TaskProcessId.ToString();
                result.TaskProcessName = GetTaskProcessNameByTaskProcessInspection(taskProcess, _language);
            }
            return result;
        }

        /// <summary>
        /// Null gives null. Otherwise the status id is kept as text and the stored name is given in
        /// Thai or English according to _language.
        /// </summary>
        public APITaskProcess ConvertTaskProcessToAPITaskProcess(TaskProcess taskProcess)
        {
            APITaskProcess result = null;
            if (taskProcess != null)
            {
                result = new APITaskProcess();
                result.TaskProcessId = taskProcess.TaskProcessId.ToString();
                result.TaskProcessName = (_language.ToUpper() == "TH" ? taskProcess.TaskProcessName : taskProcess.TaskProcessNameEn);
            }
            return result;
        }

        /// <summary>
        /// Null gives null. Each cause keeps its row Id, which UpdateTaskNa later matches to decide
        /// which stored rows to keep.
        /// </summary>
        public List<APIClaimCauseOfLoss> ConvertClaimCauseOfLossToAPIClaimCauseOfLoss(List<ClaimCauseOfLoss> claimCauseOfLoss)
        {
            List<APIClaimCauseOfLoss> result = null;
            if (claimCauseOfLoss != null)
            {
                result = new List<APIClaimCauseOfLoss>();
                foreach (var item in claimCauseOfLoss)
                {
                    result.Add(new APIClaimCauseOfLoss()
                    {
                        Id = item.Id,
                        CauseId = item.CauseId,
                        CauseOfLoss = ConvertCauseOfLossToSyncCauseOfLoss(item.CauseOfLoss),
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// Null gives null. The cause name follows _language, and group, sort and active flag are
        /// copied as stored.
        /// </summary>
        public SyncCauseOfLoss ConvertCauseOfLossToSyncCauseOfLoss(CauseOfLoss causeOfLoss)
        {
            SyncCauseOfLoss result = null;
            if (causeOfLoss != null)
            {
                result = new SyncCauseOfLoss();
                result.CauseGroup = causeOfLoss.CauseGroup;
                result.CauseId = causeOfLoss.CauseId;
                result.CauseName = (_language.ToUpper() == "TH" ? causeOfLoss.CauseName : causeOfLoss.CauseNameEn);
                result.isActive = causeOfLoss.IsActive;
                result.Sort = causeOfLoss.Sort;
            }
            return result;
        }

        /// <summary>
        /// Null gives null. Each item keeps its Id, which UpdateTaskNaBackEnd uses to tell stored
        /// items (non-zero) from new ones (0).
        /// </summary>
        public List<APIClaimItem> ConvertClaimItemsToAPIClaimItems(List<ClaimItem> claimItems)
        {
            List<APIClaimItem> result = null;
            if (claimItems != null)
            {
                result = new List<APIClaimItem>();
                foreach (var item in claimItems)
                {
                    result.Add(new APIClaimItem()
                    {
                        Id = item.Id,
                        ItemDesc = item.ItemDesc,
                        ItemName = item.ItemName
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// Null template gives null. Each label is taken from its Thai or English column according
        /// to _language.
        /// </summary>
        public APITemplateESlip ConvertTemplateESlipToAPITemplateESlip(TemplateESlip model)
        {
            APITemplateESlip result = null;
            if (model != null)
            {
                result = new APITemplateESlip();

                result.DeductTitle = _language.ToUpper() == "TH" ? model.DeDuctTitle : model.DeDuctTitleEn; 
                result.DriverTitle = _language.ToUpper() == "TH" ? model.DriverTitle : model.DriverTitleEn;
                result.Footer = _language.ToUpper() == "TH" ? model.Footer : model.FooterEn;
                result.NoticeTitle = _language.ToUpper() == "TH" ? model.NoticeTitle : model.NoticeTitleEn;
                result.InsuranceApprover = _language.ToUpper() == "TH" ? model.InsuranceApprover : model.InsuranceApproverEn;
            }
            return result;
        }

        /// <summary>
        /// Back-office save entry point. It stamps UpdateBy with the user's name and dispatches on
        /// task type to one of three update methods. After that method has committed, it sends a
        /// push if the method asked for one. A failed push is only logged, so the saved change
        /// stands. Other failures are logged and rethrown.
        /// </summary>
        public BaseResult<TaskActionModel> SaveTaskConsumer(Task model, Authentication auth)
        {
            BaseResult<TaskActionModel> result = new BaseResult<TaskActionModel>();
            string user = auth.first_name + " " + auth.last_name;
            try
            {
                model.UpdateBy = user;

                // The type ids differ, so at most one of the three update calls runs, even though
                // K4K is tested in a separate if.
                if (model.TaskTypeId == TaskTypeNAId)
                {
                    result = UpdateTaskNaBackEnd(model, auth);
                }
                else if (model.TaskTypeId == TaskTypeISPId)
                {
                    result = UpdateTaskISPBackEnd(model, auth);
                }
                if (model.TaskTypeId == TaskTypeK4KId)
                {
                    result = UpdateTaskK4kBackEnd(model, auth);
                }
                
                // The push carries the task reloaded after the commit and the push type chosen
                // from the status change.
                if (result.Result.IsSendPush)
                {
                    try
                    {
                        var notification = new FCMNotification();
                        notification.Push(result.Result.Task, result.Result.PushType);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(string.Format("Method = {0},User = {1}", "PushNotification", user), ex);
                    }
                }
            }
            catch (Exception ex)
            {
                result.Result.Success = false;
                result.Message = ex.Message;
                logger.Error(string.Format("Method = {0},User = {1}", "SaveTaskConsumer", user), ex);
                throw ex;
            }
            return result;
        }

        public void RemoveClaimItem(ClaimItem model)
        {
            var repo = new Repository<ClaimItem>(_context);
            repo.Remove(model);
            repo.SaveChanges();
        }

        /// <summary>
        /// Applies a back-office edit to an NA task in one transaction: notice data, send flag,
        /// status with its log row and push choice, claim items, picture approvals and the Ref2
        /// prefix. It returns the reloaded task. A missing TaskId gives DataNotFound with Success
        /// unset.
        /// </summary>
        public BaseResult<TaskActionModel> UpdateTaskNaBackEnd(Task model, Authentication auth)
        {
            BaseResult<TaskActionModel> result = new BaseResult<TaskActionModel>();
            using (var dbTransaction = _context.Database.BeginTransaction())
            {
                try
                {
                    var repo = new Repository<Task>(_context);

                    Task task = repo.GetQuery().Where(t => t.TaskId == model.TaskId).SingleOrDefault();
                    result.Result = new TaskActionModel();
                    if (task != null)
                    {
                        // Notice fields are copied for every type except K4K, and NoticeCodeBy
                        // takes the back-office user's name. Through SaveTaskConsumer this method
                        // is reached only for NA tasks.
                        if (model.TaskTypeId != TaskTypeK4KId)
                        {
                            task.NoticeCodeDate = model.NoticeCodeDate;
                            task.NoticeCode = model.NoticeCode;
                            task.NoticeCodeBy = model.UpdateBy;
                            task.DeductExcessMessage = model.DeductExcessMessage;
                        }

                        // IsSendInsurance changes only when the model carries a value. Null leaves
                        // the stored flag alone.
                        if (model.IsSendInsurance.HasValue)
                        {
                            task.IsSendInsurance = model.IsSendInsurance;
                        }
                        // A status is applied only when it is non-zero and different, so re-saving
                        // the same status neither logs nor pushes. Example: stored 1005, model
                        // 1009 gives status 1009, a log row and an ApprovePolicy push. Sending
                        // 1009 again changes nothing.
                        if (model.TaskProcessId != 0 && task.TaskProcessId != model.TaskProcessId)
                        {


                            task.TaskProcessId = model.TaskProcessId;

                            // send push noti
                            if (model.TaskProcessId == StatusPreApprove)
                            {
                                // no push noti
                            }
                            else
                            {
                                // Status codes map to push types: PolicyApprove to ApprovePolicy,
                                // Edit to EditTask, Cancel to CancelTask, PolicyNotApprove to
                                // InApprovePolicy and SurveyCallBack to SurveyCallBack. Other
                                // codes change the status without a push.
                                if (model.TaskProcessId == StatusPolicyApprove)
                                {
                                    result.Result.IsSendPush = true;
                                    result.Result.PushType = EPushType.ApprovePolicy;
                                }
                                else if (model.TaskProcessId == StatusEdit)
                                {
                                    result.Result.IsSendPush = true;
                                    result.Result.PushType = EPushType.EditTask;
                                }
                                else if (model.TaskProcessId == StatusCancel)
                                {
                                    result.Result.IsSendPush = true;
                                    result.Result.PushType = EPushType.CancelTask;
                                }
                                else if (model.TaskProcessId == StatusPolicyNotApprove)
                                {
                                    result.Result.IsSendPush = true;
                                    result.Result.PushType = EPushType.InApprovePolicy;
                                }
                                else if (model.TaskProcessId == StatusSurveyCallBack)
                                {
                                    result.Result.IsSendPush = true;
                                    result.Result.PushType = EPushType.SurveyCallBack;
                                }
                            }

                            // Back-office changes are logged with latitude and longitude "0", the
                            // user as author and the new status.
                            var taskProcess = new TaskProcessLog();
                            taskProcess.TaskId = model.TaskId;
                            taskProcess.Latitude = "0";
                            taskProcess.Longitude = "0";
                            taskProcess.CreateDate = DateTime.Now;
                            taskProcess.CreateBy = model.UpdateBy;
                            taskProcess.TaskProcessId = model.TaskProcessId;
                            var logTaskProcess = new TaskProcessLogic(_context);
                            logTaskProcess.CreateTaskProcessLog(taskProcess);
                        }
                        // Claim item edits. Id 0 adds an item when its name or description is
                        // non-empty, and a blank new item is ignored. A non-zero Id updates the
                        // stored item, then deletes it when both name and description are empty.
                        // The stored item must exist, or the update throws and rolls back.
                        if (model.ClaimItems != null)
                        {
                            if (task.ClaimItems == null)
                            {
                                task.ClaimItems = new List<ClaimItem>();
                            }

                            foreach (var item in model.ClaimItems)
                            {
                                if (item.Id == 0)
                                {
                                    if (!string.IsNullOrEmpty(item.ItemName) || !string.IsNullOrEmpty(item.ItemDesc))
                                    {
                                        task.ClaimItems.Add(new ClaimItem()
                                        {
                                            TaskId = task.TaskId,
                                            ItemName = item.ItemName,
                                            ItemDesc = item.ItemDesc,
                                            CreateDate = DateTime.Now,
                                            CreateBy = model.UpdateBy,
                                            UpdateDate = DateTime.Now,
                                            UpdateBy = model.UpdateBy

                                        });
                                    }
                                }
                                else
                                {
                                    var repoClaimItem = new Repository<ClaimItem>(_context);

                                    var claimItem = repoClaimItem.GetQuery().Where(t => t.Id == item.Id).SingleOrDefault();
                                    // The stored item's UpdateBy comes from the incoming item, not
                                    // from model.UpdateBy.
                                    claimItem.UpdateBy = item.UpdateBy;
                                    claimItem.UpdateDate = DateTime.Now;
                                    claimItem.ItemName = item.ItemName;
                                    claimItem.ItemDesc = item.ItemDesc;


                                    // The update is saved first and the delete follows as a
                                    // separate save. Both stay inside dbTransaction.
                                    repoClaimItem.SaveChanges();

                                    if (string.IsNullOrEmpty(item.ItemName) && string.IsNullOrEmpty(item.ItemDesc))
                                    {
                                        RemoveClaimItem(claimItem);
                                    }
                                }
                            }
                        }
                        // Picture approvals are copied for non-K4K tasks. Each picture id sent
                        // must belong to this task, or the lookup returns null and the assignment
                        // throws.
                        if (model.TaskTypeId != TaskTypeK4KId && model.TaskPictures != null && model.TaskPictures.Count > 0)
                        {
                            foreach (var picture in model.TaskPictures)
                            {
                                var taskPicture = task.TaskPictures.Where(t => t.PictureId == picture.PictureId).SingleOrDefault();
                                taskPicture.PictureApprove = picture.PictureApprove;
                                taskPicture.PictureNotApprove = picture.PictureNotApprove;
                            }
                        }
                        // PrefixRef2 is recomputed from model.Ref2 while Ref2 keeps its stored
                        // value. A model with no Ref2 sets the prefix to empty.
                        task.PrefixRef2 = SubStringPrefixCodeFromRef2(model.Ref2);
                        task.UpdateDate = DateTime.Now;
                        task.UpdateBy = model.UpdateBy;
                        // One SaveChanges writes the task, new claim items and picture approvals.
                        // The log row is written through the same context before Commit.
                        repo.SaveChanges();

                        dbTransaction.Commit();

                        // The task is fetched again after the commit and returned for the push and
                        // for the caller.
                        var resultTask = GetTaskById(task.TaskId);

                        result.Result.Success = true;

                        result.Result.TaskId = task.TaskId;
                        result.Result.Task = resultTask;
                    }
                    else
                    {
                        result.DataNotFound("");
                    }
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException dbEx)
                {
                    foreach (var validationErrors in dbEx.EntityValidationErrors)
                    {
                        logger.Error(string.Format("Entity of type \"{0}\" in state \"{1}\" has the following validation errors:", validationErrors.Entry.Entity.GetType().Name, validationErrors.Entry.State));
                        foreach (var validationError in validationErrors.ValidationErrors)
                        {
                            logger.Error(string.Format("- Property: \"{0}\", Error: \"{1}\"", validationError.PropertyName, validationError.ErrorMessage));
                        }
                    }
                    logger.Error(string.Format("Method = {0}", nameof(UpdateTaskNaBackEnd)), dbEx);
                    result.SystemError(dbEx);
                }
                catch (Exception ex)
                {
                    dbTransaction.Rollback();
                    result.SystemError(ex);
                }
            }
            return result;
        }
        /// <summary>
        /// For K4K tasks the back office sets only the send flag, the prefix and the update stamp,
        /// in one transaction. The reloaded task is returned with Success true.
        /// </summary>
        public BaseResult<TaskActionModel> UpdateTaskK4kBackEnd(Task model, Authentication auth)
        {
            BaseResult<TaskActionModel> result = new BaseResult<TaskActionModel>();
            using (var dbTransaction = _context.Database.BeginTransaction())
            {
                try
                {
                    var repo = new Repository<Task>(_context);
                 
                    Task task = repo.GetQuery().Where(t => t.TaskId == model.TaskId).SingleOrDefault();
                    result.Result = new TaskActionModel();
                    if (task != null)
                    {
                        if (model.IsSendInsurance.HasValue)
                        {
                            // The flag only moves forward: a stored null or false takes the model
                            // value, and a stored true is kept. Example: stored false with model
                            // true gives true; stored true with model false stays true.
                            if(task.IsSendInsurance ==null || task.IsSendInsurance ==false)
                            {
                                task.IsSendInsurance = model.IsSendInsurance;
                            }
                            
                        }
                        task.PrefixRef2 = SubStringPrefixCodeFromRef2(model.Ref2);
                        task.UpdateDate = DateTime.Now;
                        task.UpdateBy = model.UpdateBy;
                        repo.SaveChanges();

                        dbTransaction.Commit();

                        var resultTask = GetTaskById(task.TaskId);

                        result.Result.Success = true;

                        result.Result.TaskId = task.TaskId;
                        result.Result.Task = resultTask;
                    }
                    else
                    {
                        result.DataNotFound("");
                    }
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException dbEx)
                {
                    foreach (var validationErrors in dbEx.EntityValidationErrors)
                    {
                        logger.Error(string.Format("Entity of type \"{0}\" in state \"{1}\" has the following validation errors:", validationErrors.Entry.Entity.GetType().Name, validationErrors.Entry.State));
                        foreach (var validationError in validationErrors.ValidationErrors)
                        {
                            logger.Error(string.Format("- Property: \"{0}\", Error: \"{1}\"", validationError.PropertyName, validationError.ErrorMessage));
                        }
                    }
                    logger.Error(string.Format("Method = {0}", nameof(UpdateTaskK4kBackEnd)), dbEx);
                    result.SystemError(dbEx);
                }
                catch (Exception ex)
                {
                    dbTransaction.Rollback();
                    result.SystemError(ex);
                }
            }
            return result;
        }
        /// <summary>
        /// Applies a back-office edit to an inspection task. References, note, insurer remark and
        /// damage conclusion are copied as sent, nulls included. Status and picture approvals
        /// follow the same pattern as the NA method, in one transaction.
        /// </summary>
        public BaseResult<TaskActionModel> UpdateTaskISPBackEnd(Task model, Authentication auth)
        {
            BaseResult<TaskActionModel> result = new BaseResult<TaskActionModel>();
            using (var dbTransaction = _context.Database.BeginTransaction())
            {
                try
                {
                    var repo = new Repository<Task>(_context);
                    result.Result = new TaskActionModel();

                    Task task = repo.GetQuery().Where(t => t.TaskId == model.TaskId).SingleOrDefault();
                    if (task != null) 
                    {
                        task.Ref1 = model.Ref1;
                        task.Ref2 = model.Ref2;
                        task.PrefixRef2 = SubStringPrefixCodeFromRef2(model.Ref2);
                        task.Note = model.Note;
                        task.InsureRemark = model.InsureRemark;
                        task.DamageConclusion = model.DamageConclusion;

                        if (model.TaskProcessId != 0 && task.TaskProcessId != model.TaskProcessId)
                        {


                            task.TaskProcessId = model.TaskProcessId;

                            // send push noti
                            if (model.TaskProcessId == StatusPreApprove)
                            {
                                // no push noti
                            }
                            else
                            {
                                // StatusApprovePicture pushes ApproveImage. It has its own if, and
                                // because its code matches none of the codes in the chain below,
                                // that push type stays.
                                if(model.TaskProcessId == StatusApprovePicture)
                                {
                                    result.Result.IsSendPush = true;
                                    result.Result.PushType = EPushType.ApproveImage;
                                }
                                // The inspection mapping has no SurveyCallBack case, so that
                                // status changes here without a push.
                                if (model.TaskProcessId == StatusPolicyApprove)
                                {
                                    result.Result.IsSendPush = true;
                                    result.Result.PushType = EPushType.ApprovePolicy;
                                }
                                else if (model.TaskProcessId == StatusEdit)
                                {
                                    result.Result.IsSendPush = true;
                                    result.Result.PushType = EPushType.EditTask;
                                }
                                else if (model.TaskProcessId == StatusCancel)
                                {
                                    result.Result.IsSendPush = true;
                                    result.Result.PushType = EPushType.CancelTask;
                                }
                                else if (model.TaskProcessId == StatusPolicyNotApprove)
                                {
                                    result.Result.IsSendPush = true;
                                    result.Result.PushType = EPushType.InApprovePolicy;
                                }
                            }

                            var taskProcess = new TaskProcessLog();
                            taskProcess.TaskId = model.TaskId;
                            taskProcess.Latitude = "0";
                            taskProcess.Longitude = "0";
                            taskProcess.CreateDate = DateTime.Now;
                            taskProcess.CreateBy = model.UpdateBy;
                            taskProcess.TaskProcessId = model.TaskProcessId;
                            var logTaskProcess = new TaskProcessLogic(_context);
                            logTaskProcess.CreateTaskProcessLog(taskProcess);
                        }
                        if (model.TaskPictures != null && model.TaskPictures.Count > 0)
                        {
                            foreach (var picture in model.TaskPictures)
                            {
                                // Each picture id sent must belong to this task. PictureApprove is
                                // always copied, but the rejection note only when non-empty, so an
                                // approval does not erase an earlier note.
                                var taskPicture = task.TaskPictures.Where(t => t.PictureId == picture.PictureId).SingleOrDefault();
                                taskPicture.PictureApprove = picture.PictureApprove;
                                if (!string.IsNullOrEmpty(picture.PictureNotApprove))
                                {
                                    taskPicture.PictureNotApprove = picture.PictureNotApprove;
                                }
                            }
                        }
                        task.UpdateDate = DateTime.Now;
                        task.UpdateBy = model.UpdateBy;
                        repo.SaveChanges();

                        dbTransaction.Commit();

                        var resultTask = GetTaskById(task.TaskId);

                        result.Result.Success = true;

                        result.Result.TaskId = task.TaskId;
                        result.Result.Task = resultTask;
                    }
                    else
                    {
                        result.DataNotFound("");
                    }
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException dbEx)
                {
                    foreach (var validationErrors in dbEx.EntityValidationErrors)
                    {
                        logger.Error(string.Format("Entity of type \"{0}\" in state \"{1}\" has the following validation errors:", validationErrors.Entry.Entity.GetType().Name, validationErrors.Entry.State));
                        foreach (var validationError in validationErrors.ValidationErrors)
                        {
                            logger.Error(string.Format("- Property: \"{0}\", Error: \"{1}\"", validationError.PropertyName, validationError.ErrorMessage));
                        }
                    }
                    logger.Error(string.Format("Method = {0}", nameof(UpdateTaskNaBackEnd)), dbEx);
                    result.SystemError(dbEx);
                }
                catch (Exception ex)
                {
                    dbTransaction.Rollback();
                    result.SystemError(ex);
                }
            }
            return result;
        }
        /// <summary>
        /// Builds the request payload from the task's location and its K4K owner. Null gives null,
        /// and a task without an owner gives a null policyOwner.
        /// </summary>
        public NARequestData ConvertTaskToK4KRequest(Task model)
        {
            NARequestData result = null;
            if (model != null)
            {
                result = new NARequestData();
                result.Location = ConvertTaskToLocation(model);
                result.policyOwner = ConvertTasKToPolicyOwner(model.K4KOwner);
            }
            return result;
        }

        public Location ConvertTaskToLocation(Task model)
        {
            Location result = null;
            if (model != null)
            {
                result = new Location();
                // The case number is sent empty. Place and coordinates come from the task.
                result.caseNumber = "";
                result.latitude = model.Latitude;
                result.longitude = model.Longitude;
                result.place = model.AccidentPlace;
            }
            return result;
        }

        /// <summary>
        /// Reads the owner's car and its policy. CarInfo, CarPolicy, the car's CreateDate and the
        /// policy start date must all be present, because they are dereferenced or read with
        /// .Value. The province is optional.
        /// </summary>
        public PolicyOwner ConvertTasKToPolicyOwner(RequestK4KLog K4KOwner)
        {
            PolicyOwner result = null;
            if (K4KOwner != null)
            {
                
                CarInfo carInfo = K4KOwner.CarInfo;
                result = new PolicyOwner();
                // Plate parts are joined without a space, so "AB" and "1234" give "AB1234".
                result.carLicenseNo = carInfo.CarRegisFront + carInfo.CarRegisBack;
                if (carInfo.CarRegisProvince != null)
                {
                    result.carLicenseProvince = carInfo.CarRegisProvince.ProvinceName;
                    result.carLicenseProvinceShort = carInfo.CarRegisProvince.ProvinceTitle;
                }
                // caseDatetime is the car record's creation time, not the task's.
                result.caseDatetime = carInfo.CreateDate.Value;
                result.caseNumber = "";
                result.caseResult = "";
                result.driverFirstName = K4KOwner.DriverFirstName;
                result.driverLastName = K4KOwner.DriverLastName;
                result.driverMobileNo = K4KOwner.DriverNumber;
                result.insurerCode = carInfo.CarPolicy.PolicyInsId;
                result.ownerFirstName = carInfo.CarPolicy.OwnerFirstName;
                result.ownerLastName = carInfo.CarPolicy.OwnerLastName;
                result.ownerMobileNo = carInfo.CarPolicy.OwnerPhoneNumber;
                // policyEffective is the start date's ToString under the current culture.
                result.policyEffective = carInfo.CarPolicy.PolicyStartdate.Value.ToString();
                result.policyNo = carInfo.CarPolicy.PolicyCode;
            }
            return result;
        }

        /// <summary>
        /// Same shape for the other party, but with no case time or effective date. The insurer
        /// name is added when the policy has an insurer loaded, and CarInfo and CarPolicy must be
        /// present.
        /// </summary>
        public ThirdParty ConvertTasKToThirdParty(RequestK4KLog K4KParty)
        {
            ThirdParty result = null;
            if (K4KParty != null)
            {
                CarInfo carInfo = K4KParty.CarInfo;
                result = new ThirdParty();

                result.carLicenseNo = carInfo.CarRegisFront + carInfo.CarRegisBack;
                if (carInfo.CarRegisProvince != null)
                {
                    result.carLicenseProvince = carInfo.CarRegisProvince.ProvinceName;
                    result.carLicenseProvinceShort = carInfo.CarRegisProvince.ProvinceTitle;
                }
                result.caseNumber = "";
                result.driverFirstName = K4KParty.DriverFirstName;
                result.driverLastName = K4KParty.DriverLastName;
                result.driverMobileNo = K4KParty.DriverNumber;
                result.insurerCode = carInfo.CarPolicy.PolicyInsId;
                result.ownerFirstName = carInfo.CarPolicy.OwnerFirstName;
                result.ownerLastName = carInfo.CarPolicy.OwnerLastName;
                result.ownerMobileNo = carInfo.CarPolicy.OwnerPhoneNumber;
                result.policyNo = carInfo.CarPolicy.PolicyCode;
                if (carInfo.CarPolicy.Insurer != null)
                {
                    result.insurerName = carInfo.CarPolicy.Insurer.InsName;
                }
            }
            return result;
        }
        #region outside task
        /// <summary>
        /// Picture types for client sync. With no lastSyncedDateTime it returns only active types,
        /// unsorted. With one, it returns every type changed after that moment, inactive ones
        /// included, so a client can drop deactivated types; rows come in order of last change.
        /// </summary>
        public List<SyncPictureType> GetPictureTypes(string language, DateTime? lastSyncedDateTime)
        {
            var repo = new Repository<PictureType>(_context);
            if (lastSyncedDateTime == null)
            {
                return repo.GetQuery().Where(t => t.IsActive == true).Select(t => new SyncPictureType
                {
                    isActive = t.IsActive,
                    PictureType = language.ToUpper() == "TH" ? t.PictureTypeName : t.PictureTypeNameEn,
                    PictureTypeId = t.PictureTypeId,
                    Sort = t.Sort,
                    PictureGroup = t.PictureGroup,
                }).ToList();
            }
            else
            {
                return repo.GetQuery().Where(x => (x.UpdateDate ?? x.CreateDate) > lastSyncedDateTime).OrderBy(x => x.UpdateDate ?? x.CreateDate).Select(t => new SyncPictureType
                {
                    isActive = t.IsActive,
                    PictureType = language.ToUpper() == "TH" ? t.PictureTypeName : t.PictureTypeNameEn,
                    PictureTypeId = t.PictureTypeId,
                    Sort = t.Sort,
                    PictureGroup = t.PictureGroup
                }).ToList();
            }
        }

        /// <summary>
        /// More than one picture of the given type on a task throws, so callers use this for types
        /// a task holds at most once.
        /// </summary>
        public TaskPicture GetTaskPicture(string TaskId, string PictureTypeId)
        {
            var repo = new Repository<TaskPicture>(_context);
            var q = repo.GetQuery();
            return q.Where(t => t.TaskId == TaskId && t.PictureTypeId == PictureTypeId).SingleOrDefault();
        }

        /// <summary>
        /// Same insert-or-patch as saveTaskPicture, but it writes no CreateBy or UpdateBy, for
        /// callers without a user. The parent task only gets its UpdateDate stamped. Errors become
        /// status 500 with Result 0.
        /// </summary>
        public BaseResult<long> SaveTaskPicture(TaskPicture obj)
        {
            BaseResult<long> result = new BaseResult<long>();
            try
            {
                var repo = new Repository<TaskPicture>(_context);
                var repoTask = new Repository<Task>(_context);
                if (obj.PictureId == 0)
                {
                    obj.CreateDate = DateTime.Now;
                    obj.UpdateDate = DateTime.Now;

                    obj.PictureParentId = (obj.PictureParentId == 0 ? null : obj.PictureParentId);
                    obj.PictureParent = null;
               
                    repo.Add(obj);
                    repo.SaveChanges();
                }
                else
                {
                    var updateTaskPicture = repo.Find(t => t.PictureId == obj.PictureId).FirstOrDefault();
                    if (updateTaskPicture != null)
                    {
                        if (obj.PictureApprove != null)
                        {
                            updateTaskPicture.PictureApprove = obj.PictureApprove;
                        }
                        if (!string.IsNullOrEmpty(obj.PictureNotApprove))
                        {
                            updateTaskPicture.PictureNotApprove = obj.PictureNotApprove;
                        }
                        if (!string.IsNullOrEmpty(obj.PicturePath))
                        {
                            updateTaskPicture.PicturePath = obj.PicturePath;
                        }
                        if (!string.IsNullOrEmpty(obj.PictureDesc))
                        {
                            updateTaskPicture.PictureDesc = obj.PictureDesc;
                        }
                        if (!string.IsNullOrEmpty(obj.DamageLevelCode))
                        {
                            updateTaskPicture.DamageLevelCode = obj.DamageLevelCode;
                        }
                        if (!string.IsNullOrEmpty(obj.PictureName))
                        {
                            updateTaskPicture.PictureName = obj.PictureName;
                        }
                        if (!string.IsNullOrEmpty(obj.PictureTypeId))
                        {
                            updateTaskPicture.PictureTypeId = obj.PictureTypeId;
                        }
                        updateTaskPicture.UpdateDate = DateTime.Now;
                        updateTaskPicture.IsActive = obj.IsActive;
                        repo.SaveChanges();
                    }

                    var updateTask = repoTask.Find(t => t.TaskId == obj.TaskId).FirstOrDefault();
                    if (updateTask != null)
                    {
                        updateTask.UpdateDate = DateTime.Now;
                        repoTask.SaveChanges();
                    }

                }
                result.Result = obj.PictureId;

            }
            catch (Exception ex)
            {
                result.Result = 0;
                result.StatusCode = "500";
                result.Message = ex.Message;
                logger.Error(string.Format("Method = {0}", "saveTaskPicture"), ex);
            }
            return result;
        }

        /// <summary>
        /// isActive true keeps only active types. Null and false both return every type. The
        /// default order is Sort, then name.
        /// </summary>
        public List<TaskType> GetTaskTypeList(bool? isActive = null, SortingCriteria sorting = null)
        {
            var repo = new Repository<TaskType>(_context);
            var q = repo.GetQuery();

            var predicate = ExpressionBuilder.True<TaskType>();
            if (isActive != null && isActive.Value)
            {
                predicate = predicate.And(t => t.IsActive == isActive.Value);
            }
           

            if (sorting == null)
            {
                sorting = new SortingCriteria();
                sorting.Add(new SortBy { Name = "Sort", Direction = SortDirection.Ascending });
                sorting.Add(new SortBy { Name = "TaskTypeName", Direction = SortDirection.Ascending });
            }
            q = q.Where(predicate).OrderBy(sorting);
            return q.ToList();
        }

        /// <summary>
        /// Like GetTaskTypeList, but limited to the ids in ConsumerTypeGroup.
        /// </summary>
        public List<TaskType> GetTaskTypeListConsumer(bool? isActive = null, SortingCriteria sorting = null)
        {
            var repo = new Repository<TaskType>(_context);
            var q = repo.GetQuery();

            var predicate = ExpressionBuilder.True<TaskType>();
            predicate = predicate.And(t => ConsumerTypeGroup.Contains(t.TaskTypeId));
            if (isActive != null && isActive.Value)
            {
                predicate = predicate.And(t => t.IsActive == isActive.Value);
            }


            if (sorting == null)
            {
                sorting = new SortingCriteria();
                sorting.Add(new SortBy { Name = "Sort", Direction = SortDirection.Ascending });
                sorting.Add(new SortBy { Name = "TaskTypeName", Direction = SortDirection.Ascending });
            }
            q = q.Where(predicate).OrderBy(sorting);
            return q.ToList();
        }

        /// <summary>
        /// With a task type given, processes of that type and processes with no type are both
        /// returned. isActive filters only when it is true.
        /// </summary>
        public List<TaskProcess> GetTaskProcessList(bool? isActive = null, string taskTypeId = "", SortingCriteria sorting = null)
        {
            var repo = new Repository<TaskProcess>(_context);
            var q = repo.GetQuery();

            var predicate = ExpressionBuilder.True<TaskProcess>();
            if (isActive != null && isActive.Value)
            {
                predicate = predicate.And(t => t.IsActive == isActive.Value);
            }
            if (!string.IsNullOrEmpty(taskTypeId))
            {
                predicate = predicate.And(t => t.TaskTypeId == taskTypeId || t.TaskTypeId == null);
            }

            if (sorting == null)
            {
                sorting = new SortingCriteria();
                sorting.Add(new SortBy { Name = "Sort", Direction = SortDirection.Ascending });
                sorting.Add(new SortBy { Name = "TaskProcessName", Direction = SortDirection.Ascending });
            }
            q = q.Where(predicate).OrderBy(sorting);
            return q.ToList();
        }

        /// <summary>
        /// Returns a list, which is empty when no task has the id, instead of throwing on
        /// duplicates.
        /// </summary>
        public List<Task> GetTaskListById(string taskId)
        {
            var repo = new Repository<Task>(_context);
           
            var q = repo.GetQuery();
            return q.Where(t => t.TaskId == taskId).ToList();
        }

        /// <summary>
        /// Same insert as AddTaskInspection, plus an optional AppId. Null leaves it unset, and any
        /// other value must parse as a GUID or the insert rolls back.
        /// </summary>
        public BaseResult<APIAddTaskInspectionResponse> AddTaskInspectionQuavemex(APIAddTaskInspectionQuavemexRequest request)
        {
            BaseResult<APIAddTaskInspectionResponse> result = new BaseResult<APIAddTaskInspectionResponse>();

            EntityValidationResult r = DataAnnotation.ValidateEntity(request);
            if (r.HasError)
            {
                result.StatusCode = "405";
                result.Message = r.HasErrorMessage;
            }
            else
            {
                using (var dbTransaction = _context.Database.BeginTransaction())
                {
                    try
                    {
                        var acc = new AccountProfileLogic(_context).GetAccountProfileById(request.AccId);
                        var updateBy = acc.FirstName + " " + acc.LastName;

                        var repo = new Repository<Task>(_context);
                        var genID = new GenerateID(_context);

                        var task = new Task();
                        task.AccId = Guid.Parse(request.AccId);
                        task.TaskTypeId = TaskTypeISPId;
                        task.TaskId = genID.GetNewID(1, "", task.TaskTypeId);
                        task.InsId = request.PolicyInsId;
                        task.CarRegisFront = request.CarRegisFront;
                        task.CarRegisBack = request.CarRegisBack;
                        task.CarRegisProvinceCode = request.CarRegisProvinceCode;
                        task.CarModelId = request.CarModelId;
                        task.CarBrandId = request.CarBrandId;
                        task.CarMile = request.CarMile;
                        task.PolicyFirstName = request.PolicyFirstName;
                        task.PolicyLastName = request.PolicyLastName;
                        task.PolicyPhoneNumber = request.PolicyPhoneNumber;
                        task.Latitude = request.Latitude;
                        task.Longitude = request.Longitude;
                        task.Ref1 = request.Ref1;
                        task.Ref2 = request.Ref2;
                        task.PrefixRef2 = SubStringPrefixCodeFromRef2(request.Ref2);

                        task.CreateDate = DateTime.Now;
                        task.CreateBy = updateBy;
                        task.UpdateDate = DateTime.Now;
                        task.UpdateBy = updateBy;
                        if (request.AppId != null)
                        {
                            task.AppId = Guid.Parse(request.AppId);
                        }

                        repo.Add(task);
                        repo.SaveChanges();

                        dbTransaction.Commit();
                        result.Result = new APIAddTaskInspectionResponse();
                        result.Result.TaskId = task.TaskId;
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        result.SystemError(ex);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same update as UpdateTaskInspection, plus an optional AppId. Null keeps the stored
        /// value, and any other value must parse as a GUID or the update rolls back.
        /// </summary>
        public BaseResult<APIAddTaskInspectionResponse> UpdateTaskInspectionQuavemex(APIUpdateTaskInspectionQuavemexRequest request)
        {
            BaseResult<APIAddTaskInspectionResponse> result = new BaseResult<APIAddTaskInspectionResponse>();

            EntityValidationResult r = DataAnnotation.ValidateEntity(request);
            if (r.HasError)
            {
                result.StatusCode = "405";
                result.Message = r.HasErrorMessage;
            }
            else
            {
                using (var dbTransaction = _context.Database.BeginTransaction())
                {
                    try
                    {
                        var acc = new AccountProfileLogic(_context).GetAccountProfileById(request.AccId);
                        var updateBy = acc.FirstName + " " + acc.LastName;

                        var repo = new Repository<Task>(_context);

                        var accId = Guid.Parse(request.AccId);
                        var task = repo.GetQuery().Where(t => t.TaskId == request.TaskId && t.AccId == accId).SingleOrDefault();
                        if (task != null)
                        {
                            task.InsId = request.PolicyInsId;
                            task.CarRegisFront = request.CarRegisFront;
                            task.CarRegisBack = request.CarRegisBack;
                            task.CarRegisProvinceCode = request.CarRegisProvinceCode;
                            task.CarModelId = request.CarModelId;
                            task.CarBrandId = request.CarBrandId;
                            task.CarMile = request.CarMile;
                            task.PolicyFirstName = request.PolicyFirstName;
                            task.PolicyLastName = request.PolicyLastName;
                            task.PolicyPhoneNumber = request.PolicyPhoneNumber;
                            task.Latitude = request.Latitude;
                            task.Longitude = request.Longitude;
                            task.Ref1 = request.Ref1;
                            task.Ref2 = request.Ref2;
                            task.PrefixRef2 = SubStringPrefixCodeFromRef2(request.Ref2);

                            task.UpdateDate = DateTime.Now;
                            task.UpdateBy = updateBy;
                            if (request.AppId != null)
                            {
                                task.AppId = Guid.Parse(request.AppId);
                            }

                            repo.SaveChanges();

                            dbTransaction.Commit();
                            result.Result = new APIAddTaskInspectionResponse();
                            result.Result.TaskId = task.TaskId;
                        }
                        else
                        {
                            result.DataNotFound("");
                        }
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        result.SystemError(ex);
                    }
                }
            }

            return result;
        }
        #endregion

        #region Share point
        /// <summary>
        /// Sends the inspection-request mail to a department of the task's insurer. It takes the
        /// first company for the insurer's id, then the department matching the task's PrefixRef2,
        /// falling back to code "999". It mails to the department's addresses. No company, no
        /// department or no e-mail means no mail, and every failure is logged without being thrown.
        /// </summary>
        public void SendEmailWhenInspectionRequest(string taskId, HttpContext httpContext)
        {
            try
            {

                var ctlTask = new TaskConsumerLogic(_context);
                var task = ctlTask.GetTaskById(taskId);

                var ctlCompany = new CompanyLogic();

                // Only the first company returned is used. A null or empty list ends the method
                // without mailing.
                List < Company > companies = ctlCompany.GetCompanyInsureByInsId(task.InsId);
                if (companies == null || companies.Count == 0)
                {
                    return;
                }
                var company = companies[0];

                var ctlDepartment = new DepartmentLogic();
                Department department = null;
                // The department is matched on the three-character PrefixRef2 and, when nothing
                // matches, on "999", the same value the grid's prefix filter treats as its
                // exclusion switch.
                department = ctlDepartment.GetDepartmentByCompIdAndPrefixCode(company.comId.ToString(), task.PrefixRef2);
                if (department == null)
                {
                    department = ctlDepartment.GetDepartmentByCompIdAndPrefixCode(company.comId.ToString(), "999");
                }

                if (department != null && !string.IsNullOrEmpty(department.Email))
                {
                    SendMail mail = new SendMail(Configurator.MailHost, Configurator.MailUser, Configurator.MailPass, Convert.ToInt32(Configurator.MailPort), Convert.ToBoolean(Configurator.MailSSL));
                    // The link in the mail is Configurator.UriTaskKnockForKnockDetail, a slash,
                    // then the TaskId.
                    string url = Configurator.UriTaskKnockForKnockDetail + "/" + task.TaskId;
                    string carRegis = task.CarRegisFront + " " + task.CarRegisBack + " " + (task.CarRegisProvince != null ? task.CarRegisProvince.ProvinceName : "");

                    // The body is the inspection template filled with the plate text and link. The
                    // subject uses the same plate text in place of [CarRegis].
                    var sb = new StringBuilder();
                    sb.Append(EmailTemplateLogic.GetEmailTemplateInspection(carRegis, url, httpContext)); 
                    mail.SenderName = "BelteDor Service";

                    // Subject
                    mail.Subject = "[BelteDor]: แจ้งการทำรายการ \"ตรวจสภาพรถ\" จากเลขทะเบียน [CarRegis]".Replace("[CarRegis]",carRegis);

                    // Body
                    mail.MailToHTML = true;
                    mail.Body = sb.ToString();

                    mail.mailSendFrom = Configurator.MailUser;

                    // To User
                    var toMailAddress = department.Email.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    // Example: two addresses joined by ";" give two recipients in one send. An
                    // Email made only of semicolons splits to nothing and falls back to sending to
                    // the raw string.
                    if (toMailAddress.Length != 0)
                    {
                        mail.ToUsers = new System.Net.Mail.MailAddressCollection();
                        foreach (var adrs in toMailAddress)
                        {
                            mail.ToUsers.Add(adrs);
                        }
                        mail.SendingManyReceives();
                    }
                    else
                    {
                        mail.ToUser = department.Email;
                        mail.Sending();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged here and not rethrown, so the caller's committed status
                // change is not affected.
                logger.Error("SendEmailWhenInspectionRequest", ex);
            }
        }

        /// <summary>
        /// Same insert as the other AppId variant of AddTaskInspection: an ISP task, a prefix from
        /// Ref2, and an optional AppId that must parse as a GUID when given.
        /// </summary>
        public BaseResult<APIAddTaskInspectionResponse> AddTaskInspectionSharePoint(APIAddTaskInspectionSharePointRequest request)
        {
            BaseResult<APIAddTaskInspectionResponse> result = new BaseResult<APIAddTaskInspectionResponse>();

            EntityValidationResult r = DataAnnotation.ValidateEntity(request);
            if (r.HasError)
            {
                result.StatusCode = "405";
                result.Message = r.HasErrorMessage;
            }
            else
            {
                using (var dbTransaction = _context.Database.BeginTransaction())
                {
                    try
                    {
                        var acc = new AccountProfileLogic(_context).GetAccountProfileById(request.AccId);
                        var updateBy = acc.FirstName + " " + acc.LastName;

                        var repo = new Repository<Task>(_context);
                        var genID = new GenerateID(_context);

                        var task = new Task();
                        task.AccId = Guid.Parse(request.AccId);
                        task.TaskTypeId = TaskTypeISPId;
                        task.TaskId = genID.GetNewID(1, "", task.TaskTypeId);
                        task.InsId = request.PolicyInsId;
                        task.CarRegisFront = request.CarRegisFront;
                        task.CarRegisBack = request.CarRegisBack;
                        task.CarRegisProvinceCode = request.CarRegisProvinceCode;
                        task.CarModelId = request.CarModelId;
                        task.CarBrandId = request.CarBrandId;
                        task.CarMile = request.CarMile;
                        task.PolicyFirstName = request.PolicyFirstName;
                        task.PolicyLastName = request.PolicyLastName;
                        task.PolicyPhoneNumber = request.PolicyPhoneNumber;
                        task.Latitude = request.Latitude;
                        task.Longitude = request.Longitude;
                        task.Ref1 = request.Ref1;
                        task.Ref2 = request.Ref2;
                        task.PrefixRef2 = SubStringPrefixCodeFromRef2(request.Ref2);

                        task.CreateDate = DateTime.Now;
                        task.CreateBy = updateBy;
                        task.UpdateDate = DateTime.Now;
                        task.UpdateBy = updateBy;
                        if (request.AppId != null)
                        {
                            task.AppId = Guid.Parse(request.AppId);
                        }

                        repo.Add(task);
                        repo.SaveChanges();

                        dbTransaction.Commit();

                        result.Result = new APIAddTaskInspectionResponse();
                        result.Result.TaskId = task.TaskId;
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        result.SystemError(ex);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same update as the other AppId variant of UpdateTaskInspection. Fields are overwritten
        /// from the request and the status is left unchanged.
        /// </summary>
        public BaseResult<APIAddTaskInspectionResponse> UpdateTaskInspectionSharePoint(APIUpdateTaskInspectionSharePointRequest request)
        {
            BaseResult<APIAddTaskInspectionResponse> result = new BaseResult<APIAddTaskInspectionResponse>();

            EntityValidationResult r = DataAnnotation.ValidateEntity(request);
            if (r.HasError)
            {
                result.StatusCode = "405";
                result.Message = r.HasErrorMessage;
            }
            else
            {
                using (var dbTransaction = _context.Database.BeginTransaction())
                {
                    try
                    {
                        var acc = new AccountProfileLogic(_context).GetAccountProfileById(request.AccId);
                        var updateBy = acc.FirstName + " " + acc.LastName;

                        var repo = new Repository<Task>(_context);

                        var accId = Guid.Parse(request.AccId);
                        var task = repo.GetQuery().Where(t => t.TaskId == request.TaskId && t.AccId == accId).SingleOrDefault();
                        if (task != null)
                        {
                            task.InsId = request.PolicyInsId;
                            task.CarRegisFront = request.CarRegisFront;
                            task.CarRegisBack = request.CarRegisBack;
                            task.CarRegisProvinceCode = request.CarRegisProvinceCode;
                            task.CarModelId = request.CarModelId;
                            task.CarBrandId = request.CarBrandId;
                            task.CarMile = request.CarMile;
                            task.PolicyFirstName = request.PolicyFirstName;
                            task.PolicyLastName = request.PolicyLastName;
                            task.PolicyPhoneNumber = request.PolicyPhoneNumber;
                            task.Latitude = request.Latitude;
                            task.Longitude = request.Longitude;
                            task.Ref1 = request.Ref1;
                            task.Ref2 = request.Ref2;
                            task.PrefixRef2 = SubStringPrefixCodeFromRef2(request.Ref2);

                            task.UpdateDate = DateTime.Now;
                            task.UpdateBy = updateBy;
                            if (request.AppId != null)
                            {
                                task.AppId = Guid.Parse(request.AppId);
                            }

                            repo.SaveChanges();

                            dbTransaction.Commit();
                            result.Result = new APIAddTaskInspectionResponse();
                            result.Result.TaskId = task.TaskId;
                        }
                        else
                        {
                            result.DataNotFound("");
                        }
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        result.SystemError(ex);
                    }
                }
            }
            return result;
        }
        #endregion
    }
}
