/*
 * Reads, creates and updates cargo accident tasks and their claim cause-of-loss rows through an
 * Entity Framework context, and turns stored tasks into API detail responses. The repositories and
 * transactions in this class all work on the one context the constructor stores.
 * GetTaskCargoDetail looks a task up by account and task id, then converts it; that conversion
 * maps the task's claim rows, and each claim row maps its cause of loss. AddTaskCargo and
 * UpdateTaskCargo validate the request first, then write inside a database transaction and report
 * the outcome through a BaseResult. The language field only decides which cause name is returned.
 */
using MideFen.Library;
using BelteDor.Business;
using BelteDor.Business.Utility;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object;
using BelteDor.DataAccess.Object.API;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace BelteDor.Business.Master
{
    public class TaskCargoConsumerLogic
    {
        /// <summary>
        /// Stored as TaskTypeId on every task AddTaskCargo creates, and passed to the ID generator
        /// as the type for the new TaskId.
        /// </summary>
        public const string TaskTypeCargo = "CARGO";
        /// <summary>
        /// Shared by every repository and transaction this class creates; nothing in this class
        /// disposes it.
        /// </summary>
        BelteDor.DataAccess.MyContext _context = null;
        private static readonly ILog logger = LogManager.GetLogger(typeof(TaskCargoConsumerLogic));
        /// <summary>
        /// Stays empty when the context-only constructor is used, so such an instance returns
        /// English cause names.
        /// </summary>
        string _language = string.Empty;
        /// <summary>
        /// With the default "th", cause names come back in Thai.
        /// </summary>
        public TaskCargoConsumerLogic(string language = "th")
        {
            this._language = language;
            this._context = new MyContext();
        }

        /// <summary>
        /// Leaves _language empty, so ConvertCauseOfLossToSyncCauseOfLoss takes CauseNameEn for
        /// instances built this way.
        /// </summary>
        public TaskCargoConsumerLogic(MyContext context)
        {
            this._context = context;
        }

        public TaskCargo GetTaskCargoById(Guid accId, string taskId)
        {
            Repository<TaskCargo> repo = new Repository<TaskCargo>(_context);
            var query = repo.GetQuery();
            // SingleOrDefault gives null when no row matches and throws if more than one row
            // shares this TaskId and AccId.
            return query.Where(t => t.TaskId == taskId && t.AccId == accId).SingleOrDefault();
        }

        public BaseResult<APITaskCargoDetailResponse> GetTaskCargoDetail(string accId, string taskId)
        {
            BaseResult<APITaskCargoDetailResponse> result = new BaseResult<APITaskCargoDetailResponse>();
            try
            {
                // This second instance shares the context but is only used for the lookup; the
                // conversion below runs on this instance, so its _language picks the cause names.
                TaskCargoConsumerLogic taskConsLogic = new TaskCargoConsumerLogic(this._context);
                // Guid.Parse throws on a null or malformed accId; the catch below turns that into
                // a system error result.
                TaskCargo taskCargo = taskConsLogic.GetTaskCargoById(Guid.Parse(accId), taskId);
                if (taskCargo != null)
                {
                    result.Result = ConvertTaskToAPITaskCargoDetail(taskCargo);
                }
                else
                {
                    // Reports not-found with an empty message.
                    result.DataNotFound("");
                }
            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }
            return result;
        }
        public List<APIClaimCauseOfLoss> ConvertClaimCauseOfLossToAPICargoClaimCauseOfLoss(List<CargoClaimCauseOfLoss> claimCauseOfLoss)
        {
            // A null list stays null rather than becoming empty, while an empty list yields an
            // empty result.
            List<APIClaimCauseOfLoss> result = null;
            if (claimCauseOfLoss != null)
            {
                result = new List<APIClaimCauseOfLoss>();
                foreach (CargoClaimCauseOfLoss item in claimCauseOfLoss)
                {
                    result.Add(new APIClaimCauseOfLoss
                    {
                        Id = item.Id,
                        CauseId = item.CauseId,
                        CauseOfLoss = ConvertCauseOfLossToSyncCauseOfLoss(item.CargoCauseOfLoss)
                    });
                }
            }
            return result;
        }
        public APITaskCargoDetailResponse ConvertTaskToAPITaskCargoDetail(TaskCargo model)
        {
            APITaskCargoDetailResponse result = null;
            // The helper is built with "th" fixed, whatever language this instance was given.
            var taskConsLogic = new TaskConsumerLogic("th");
            if (model != null)
            {
                TemplateESlipLogic templateLogic = new TemplateESlipLogic();
                // AccidentDate is rendered three ways: day/month/year with EN culture, a full
                // "yyyy-MM-dd HH:mm:ss" timestamp, and hour:minute with TH culture.
                result = new APITaskCargoDetailResponse
                {
                    AccidentDate = model.AccidentDate.ConvertDateTimeToString("dd/MM/yyyy", "EN"),
                    AccidentDateTime = model.AccidentDate.ConvertDateTimeToStringEn("yyyy-MM-dd HH:mm:ss"),
                    AccidentTime = model.AccidentDate.ConvertDateTimeToString("HH:mm", "TH"),
                    ClaimCauseOfLosses = ConvertClaimCauseOfLossToAPICargoClaimCauseOfLoss(model.CargoClaimCauseOfLosses),
                    DriverFirstName = model.DriverFirstName,
                    DriverLastName = model.DriverLastName,
                    DriverNumber = model.DriverPhoneNumber,
                    TemplateESlip = taskConsLogic.ConvertTemplateESlipToAPITemplateESlip(templateLogic.GetTemplateESlipByInsIdIfNullDefaultInsurerBeltedor(model.InsId, TaskConsumerLogic.TaskTypeNAId)),
                    TaskId = model.TaskId,
                    TaskProcess = taskConsLogic.ConvertTaskProcessToAPITaskProcess(model.TaskProcess),
                    Latitude = model.Latitude,
                    Longitude = model.Longitude,
                    AccidentPlace = model.AccidentPlace,
                    AccidentProvince = model.AccidentProvinceCode,
                    AccidentDesc = model.AccidentDesc,
                    AccidentAmphurCode = model.AccidentAmphurCode,
                    AccidentDamage = model.AccidentDamage,
                    AccidentDistrictCode = model.AccidentDistrictCode,
                    CarRegisTruck = model.CarRegisTruck,
                    CarryProduct = model.CarryProduct,
                    InformerFirstName = model.InformerFirstName,
                    InformerLastName = model.InformerLastName,
                    InformerPhoneNumber = model.InformerPhoneNumber,
                    Note = model.Note
                };
            }
            return result;
        }
        public SyncCauseOfLoss ConvertCauseOfLossToSyncCauseOfLoss(CargoCauseOfLoss causeOfLoss)
        {
            SyncCauseOfLoss result = null;
            if (causeOfLoss != null)
            {
                result = new SyncCauseOfLoss();
                result.CauseGroup = causeOfLoss.CauseGroup;
                result.CauseId = causeOfLoss.CauseId;
                // ToUpper makes the check case-insensitive: "th" and "TH" both give the Thai name,
                // and any other value, including empty, gives CauseNameEn.
                result.CauseName = (_language.ToUpper() == "TH") ? causeOfLoss.CauseName : causeOfLoss.CauseNameEn;
                result.isActive = causeOfLoss.IsActive;
                result.Sort = causeOfLoss.Sort;
            }
            return result;
        }

        public BaseResult<APIAddTaskNaResponse> AddTaskCargo(APIAddTaskCargoInsurerRequest request)
        {
            BaseResult<APIAddTaskNaResponse> result = new BaseResult<APIAddTaskNaResponse>();
            // Data-annotation validation runs before any database work; on failure the method
            // returns status "405" with the validation message and opens no transaction.
            var valResult = MideFen.Library.DataAnnotation.ValidateEntity(request);
            if (valResult.HasError)
            {
                result.StatusCode = "405";
                result.Message = valResult.HasErrorMessage;
            }
            else
            {
                // ID generation, the insert and the commit all happen inside this one transaction
                // on the shared context; any exception rolls it back in the catch.
                using (var transaction = _context.Database.BeginTransaction())
                {
                    try
                    {
                        AccountProfileLogic accLogic = new AccountProfileLogic(_context);
                        var account = accLogic.GetAccountProfileById(request.AccId);
                        // First and last name joined by a space become the audit name written to
                        // CreateBy and UpdateBy on the task and its claim rows.
                        var accName = account.FirstName + " " + account.LastName;
                        Repository<TaskCargo> repoTask = new Repository<TaskCargo>(_context);
                        BelteDor.Business.Utility.GenerateID genID = new Utility.GenerateID(_context);

                        TaskCargo cargo = new TaskCargo();
                        cargo.AccId = Guid.Parse(request.AccId);
                        cargo.TaskTypeId = TaskTypeCargo;
                        cargo.InsId = request.InsId;
                        // Expects the same "yyyy-MM-dd HH:mm:ss" form that GetTaskCargoDetail
                        // returns in AccidentDateTime.
                        cargo.AccidentDate = DateExtension.ConvertStringToDateTime(request.AccidentDateTime, "yyyy-MM-dd HH:mm:ss");
                        cargo.Latitude = request.Latitude;
                        cargo.Longitude = request.Longitude;
                        cargo.AccidentPlace = request.AccidentPlace;
                        cargo.AccidentProvinceCode = request.AccidentProvice;
                        cargo.AccidentDesc = request.AccidentDesc;
                        cargo.DriverFirstName = request.DriverFirstName;
                        cargo.DriverLastName = request.DriverLastName;
                        cargo.DriverPhoneNumber = request.DriverNumber;
                        // New tasks always start in the WAIT_FOR_JOB process state.
                        cargo.TaskProcessId = (int)TaskProcessStatus.WAIT_FOR_JOB;
                        cargo.PolicyCode = request.PolicyCode;
                        cargo.CarRegisTruck = request.CarRegisTruck;
                        cargo.InformerFirstName = request.InformerFirstName;
                        cargo.InformerLastName = request.InformerLastName;
                        cargo.InformerPhoneNumber = request.InformerPhoneNumber;
                        cargo.AccidentAmphurCode = request.AccidentAmphurCode;
                        cargo.AccidentDistrictCode = request.AccidentDistrictCode;
                        cargo.AccidentDamage = request.AccidentDamage;
                        cargo.Note = request.Note;
                        cargo.CarryProduct = request.CarryProduct;
                        // AppId is optional; a non-null value must parse as a Guid, or the
                        // exception is caught and reported as a system error.
                        if (request.AppId != null)
                        {
                            cargo.AppId = Guid.Parse(request.AppId);
                        }
                        // The TaskId has to be generated before the claim rows are built, because
                        // each row copies cargo.TaskId.
                        cargo.TaskId = genID.GetNewID(1, "", cargo.TaskTypeId);

                        //add ClaimCauseOfLoss
                        if (request.ClaimCauseOfLosses != null)
                        {
                            // Each requested cause becomes a new row; the request's Id values are
                            // ignored on add, and repeated CauseIds are not filtered.
                            cargo.CargoClaimCauseOfLosses = new List<CargoClaimCauseOfLoss>();
                            foreach (APIClaimCauseOfLoss item in request.ClaimCauseOfLosses)
                            {
                                cargo.CargoClaimCauseOfLosses.Add(new CargoClaimCauseOfLoss()
                                {
                                    CauseId = item.CauseId,
                                    TaskId = cargo.TaskId,
                                    CreateDate = DateTime.Now,
                                    CreateBy = accName,
                                    UpdateDate = DateTime.Now,
                                    UpdateBy = accName,
                                });
                            }
                        }

                        cargo.CreateDate = DateTime.Now;
                        cargo.CreateBy = accName;
                        cargo.UpdateDate = DateTime.Now;
                        cargo.UpdateBy = accName;
                        // Adding the task with its child collection lets the single SaveChanges
                        // below insert the task and its claim rows together.
                        repoTask.Add(cargo);

                        repoTask.SaveChanges();
                        transaction.Commit();

                        // The response is only filled after the commit succeeds, so a failed save
                        // leaves Result unset.
                        result.Result = new APIAddTaskNaResponse();
                        result.Result.TaskId = cargo.TaskId;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        result.SystemError(ex);
                    }
                }
            }
            return result;
        }
        public BaseResult<APIAddTaskNaResponse> UpdateTaskCargo(APIUpdateTaskCargoInsurerRequest request)
        {
            BaseResult<APIAddTaskNaResponse> result = new BaseResult<APIAddTaskNaResponse>();
            var valResult = MideFen.Library.DataAnnotation.ValidateEntity(request);
            if (valResult.HasError)
            {
                result.StatusCode = "405";
                result.Message = valResult.HasErrorMessage;
            }
            else
            {
                using (var transaction = _context.Database.BeginTransaction())
                {
                    try
                    {
                        AccountProfileLogic accLogic = new AccountProfileLogic(_context);
                        var account = accLogic.GetAccountProfileById(request.AccId);
                        var accName = account.FirstName + " " + account.LastName;
                        Repository<TaskCargo> repoTask = new Repository<TaskCargo>(_context);
                        Guid accId = Guid.Parse(request.AccId);
                        // The lookup is scoped to the account, so a task belonging to another
                        // account ends in DataNotFound.
                        TaskCargo cargo = repoTask.GetQuery().Where(t => t.TaskId == request.TaskId && t.AccId == accId).SingleOrDefault();
                        if (cargo != null)
                        {
                            cargo.AccidentDate = DateExtension.ConvertStringToDateTime(request.AccidentDateTime, "yyyy-MM-dd HH:mm:ss");
                            cargo.Latitude = request.Latitude;
                            cargo.Longitude = request.Longitude;
                            cargo.AccidentPlace = request.AccidentPlace;
                            cargo.AccidentProvinceCode = request.AccidentProvice;
                            cargo.AccidentDesc = request.AccidentDesc;
                            cargo.DriverFirstName = request.DriverFirstName;
                            cargo.DriverLastName = request.DriverLastName;
                            cargo.DriverPhoneNumber = request.DriverNumber;
                            // An update also puts the task back into WAIT_FOR_JOB, whatever state
                            // it was in.
                            cargo.TaskProcessId = (int)TaskProcessStatus.WAIT_FOR_JOB;
                            cargo.PolicyCode = request.PolicyCode;
                            cargo.CarRegisTruck = request.CarRegisTruck;
                            cargo.InformerFirstName = request.InformerFirstName;
                            cargo.InformerLastName = request.InformerLastName;
                            cargo.InformerPhoneNumber = request.InformerPhoneNumber;
                            cargo.AccidentAmphurCode = request.AccidentAmphurCode;
                            cargo.AccidentDistrictCode = request.AccidentDistrictCode;
                            cargo.AccidentDamage = request.AccidentDamage;
                            cargo.Note = request.Note;
                            cargo.CarryProduct = request.CarryProduct;

                            //add ClaimCauseOfLoss
                            //---remove remaining ClaimCauseOfLoss
                            if (cargo.CargoClaimCauseOfLosses != null)
                            {
                                // Copied to a list so that removing rows inside the loop does not
                                // change the collection being enumerated.
                                var claimCauseOfLoss = cargo.CargoClaimCauseOfLosses.ToList();
                                foreach (CargoClaimCauseOfLoss item in claimCauseOfLoss)
                                {
                                    // When the request sends no list, every existing claim row is
                                    // removed; otherwise a row is removed only if its Id is
                                    // missing from the request. For example, with existing Ids 5
                                    // and 7 and request Ids 5 and 0, row 7 is removed, row 5
                                    // stays, and Id 0 is added below.
                                    if (request.ClaimCauseOfLosses == null)
                                    {
                                        RemoveCargoClaimCauseOfLosses(item);
                                    }
                                    else if (request.ClaimCauseOfLosses.Where(t => t.Id == item.Id).Count() == 0)
                                    {
                                        RemoveCargoClaimCauseOfLosses(item);
                                    }
                                }
                            }
                            //----------------
                            if (request.ClaimCauseOfLosses != null)
                            {
                                if (cargo.CargoClaimCauseOfLosses == null)
                                {
                                    cargo.CargoClaimCauseOfLosses = new List<CargoClaimCauseOfLoss>();
                                }
                                foreach (APIClaimCauseOfLoss item in request.ClaimCauseOfLosses)
                                {
                                    // Only Id 0 marks a new row; rows with a non-zero Id are kept
                                    // as they are, so a changed CauseId on them is not applied.
                                    if (item.Id == 0)
                                    {
                                        cargo.CargoClaimCauseOfLosses.Add(new CargoClaimCauseOfLoss()
                                        {
                                            CauseId = item.CauseId,
                                            TaskId = cargo.TaskId,
                                            CreateDate = DateTime.Now,
                                            CreateBy = accName,
                                            UpdateDate = DateTime.Now,
                                            UpdateBy = accName,
                                        });
                                    }
                                }
                            }

                            // Only UpdateDate is refreshed on the task itself; UpdateBy keeps its
                            // earlier value.
                            cargo.UpdateDate = DateTime.Now;
                            // Removed claim rows were already saved by each
                            // RemoveCargoClaimCauseOfLosses call; this save writes the field
                            // changes and the new rows, and all of it commits or rolls back
                            // together.
                            repoTask.SaveChanges();
                            transaction.Commit();

                            result.Result = new APIAddTaskNaResponse();
                            result.Result.TaskId = cargo.TaskId;
                        }
                        else
                        {
                            // Nothing has been written in this branch, and the transaction is not
                            // committed.
                            result.DataNotFound("");
                        }
                    }
                    catch (System.Data.Entity.Validation.DbEntityValidationException dbEx)
                    {
                        // Logs each entity that failed validation, with its type name and state,
                        // and then each property error under it; Rollback is not called here, so
                        // the transaction is left to the using block.
                        foreach (System.Data.Entity.Validation.DbEntityValidationResult validationErrors in dbEx.EntityValidationErrors)
                        {
                            logger.Error(string.Format("Entity of type \"{0}\" in state \"{1}\" has the following validation errors:",
                                validationErrors.Entry.Entity.GetType().Name, validationErrors.Entry.State));

                            foreach (System.Data.Entity.Validation.DbValidationError validationError in validationErrors.ValidationErrors)
                            {
                                logger.Error(string.Format("- Property: \"{0}\", Error: \"{1}\"",
                                    validationError.PropertyName, validationError.ErrorMessage));
                            }
                        }
                        logger.Error(string.Format("Method = {0}", "UpdateTaskNa"), dbEx);
                        result.SystemError(dbEx);
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        result.SystemError(ex);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Removes one claim row and saves at once. When called from UpdateTaskCargo, it runs
        /// inside that method's open transaction, so the removal commits or rolls back with the
        /// update.
        /// </summary>
        public void RemoveCargoClaimCauseOfLosses(CargoClaimCauseOfLoss model)
        {
            Repository<CargoClaimCauseOfLoss> repoTask = new Repository<CargoClaimCauseOfLoss>(_context);
            repoTask.Remove(model);
            repoTask.SaveChanges();
        }
    }
}
