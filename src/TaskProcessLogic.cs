/*
 * Keeps a log of the steps a task goes through, skipping any entry that repeats the step just
 * before it. CreateTaskProcessLog compares the new step with the newest earlier non-call step of
 * the same task, then saves it or answers 400. ConvertTaskToTaskProvessLog builds a TaskProcessLog
 * from a Task's location, step and updater, stamped with the current time. GetTaskProcessById
 * loads a step definition by its id.
 */
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object;
using BelteDor.DataAccess.Object.API;
using log4net;
using System;
using System.Linq;

namespace BelteDor.Business
{
    /// <summary>
    /// Task Process Logic
    /// </summary>
    public class TaskProcessLogic
    {
        #region constructor
        /// <summary>
        /// Repositories in every method wrap this single context, either created here or supplied
        /// by the caller.
        /// </summary>
        private MyContext _context = null;

        /// <summary>
        /// TaskProcessLogic
        /// </summary>
        public TaskProcessLogic()
        {
            _context = new MyContext();
        }
        /// <summary>
        /// TaskProcessLogic
        /// </summary>
        /// <param name="context">MyContext</param>
        public TaskProcessLogic(MyContext context)
        {
            _context = context;
        }
        #endregion constructor

        /// <summary>
        /// CreateTaskProcess
        /// </summary>
        /// <param name="taskProcess"></param>
        /// <returns></returns>
        public BaseResult<bool> CreateTaskProcessLog(TaskProcessLog taskProcess)
        {
            BaseResult<bool> baseResult = new BaseResult<bool>();
            try
            {
                //call customer
                int taskProcessIdCallCustomer = 1020;
                //call center
                int taskProcessIdCallCenter = 1021;

                Repository<TaskProcessLog> repTaskProcessLog = new Repository<TaskProcessLog>(_context);
                // Steps 1020 and 1021 are skipped, and the rest are ordered by CreateDate, newest
                // first, so only the most recent non-call step is compared.
                var lastTaskProcess = repTaskProcessLog.GetQuery()
                                    .Where(t => 
                                            t.TaskId == taskProcess.TaskId && 
                                            t.TaskProcessId != taskProcessIdCallCustomer && 
                                            t.TaskProcessId != taskProcessIdCallCenter
                                    )
                                    .OrderByDescending(t => t.CreateDate).FirstOrDefault();
                // A task with no earlier log always gets its first entry saved. For example,
                // previous step 3 and new step 3 gives a duplicate, while previous 3 and new 4
                // saves.
                if(lastTaskProcess == null || lastTaskProcess.TaskProcessId != taskProcess.TaskProcessId)
                {

                    if (taskProcessIdCallCenter == taskProcess.TaskProcessId)
                    {
                        // The TaskId of a call-center entry is cleared on the passed-in object
                        // before it is saved.
                        taskProcess.TaskId = "";
                    }
                    
                    repTaskProcessLog.Add(taskProcess);
                    // The add and the save run on the shared context, so any other pending changes
                    // in it are saved too.
                    repTaskProcessLog.SaveChanges();
                    baseResult.Result = true;
                }
                else
                {
                    // Duplicates are reported with Result false and status 400, without throwing.
                    baseResult.Result = false;
                    baseResult.StatusCode = "400";
                    baseResult.Message = "ข้อมูลซ้ำกรุณากรอกข้อมูลใหม่อีกครั้ง (Duplicate request. Please review the information then try again.)";
                }
                

            }
            catch (System.Data.Entity.Validation.DbEntityValidationException dbex)
            {
                // Validation failures are logged per entity and per property before the summary
                // error.
                foreach (var validationErrors in dbex.EntityValidationErrors)
                {
                    logger.Error(string.Format("Entity of type \"{0}\" in state \"{1}\" has the following validation errors:", validationErrors.Entry.Entity.GetType().Name, validationErrors.Entry.State));
                    foreach (var validationError in validationErrors.ValidationErrors)
                    {
                        logger.Error(string.Format("- Property: \"{0}\", Error: \"{1}\"", validationError.PropertyName, validationError.ErrorMessage));
                    }
                }
                // No StatusCode is set here, so callers see only Result false and the exception
                // message.
                baseResult.Result = false;
                baseResult.Message = dbex.Message;
                logger.Error(string.Format("Method = {0},User = {1}", "CreateTaskProcessLog", "System"), dbex);
            }
            catch (Exception ex)
            {
                baseResult.Result = false;
                baseResult.StatusCode = "500";
                baseResult.Message = "พบข้อผิดพลาด กรุณาติดต่อผู้ดูแลระบบ (System Error. Please contact system admin.)";
                // The caller gets a fixed message, with the exception text kept in
                // SystemErrorMessage.
                baseResult.SystemErrorMessage = ex.Message;
            }
            return baseResult;
        }

        /// <summary>
        /// GetTaskProcessById
        /// </summary>
        /// <param name="taskProcessId">taskProcessId</param>
        /// <returns></returns>
        public TaskProcess GetTaskProcessById(int taskProcessId)
        {
            Repository<TaskProcess> repObj = new Repository<TaskProcess>(_context);
            // This gives null for an unknown id. More than one match makes SingleOrDefault throw
            // to the caller.
            return repObj.GetQuery().Where(t => t.TaskProcessId ==  taskProcessId).SingleOrDefault();
        }

        /// <summary>
        /// ConvertTaskToTaskProvessLog
        /// </summary>
        /// <param name="request">request</param>
        /// <returns>TaskProcessLog</returns>
        public TaskProcessLog ConvertTaskToTaskProvessLog(Task request)
        {
            TaskProcessLog taskProcessLog = new TaskProcessLog();
            taskProcessLog.TaskId = request.TaskId;
            taskProcessLog.Latitude = request.Latitude;
            taskProcessLog.Longitude = request.Longitude;
            // This timestamp is what later duplicate checks sort on.
            taskProcessLog.CreateDate = DateTime.Now;
            // The log's creator is taken from the task's UpdateBy.
            taskProcessLog.CreateBy = request.UpdateBy;
            taskProcessLog.TaskProcessId = request.TaskProcessId;
            return taskProcessLog;
        }

        /// <summary>
        /// log4net ILog
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(TaskProcessLogic));
    }
}
