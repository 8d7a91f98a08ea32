using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using MideFen.DataAccess;

namespace MideFen.Business.Master
{
    public class TaskLogic
    {
        // Separates the task id from the rest of a task generate code: "<taskId>|<suffix>".
        private const char TaskGenerateCodeSeparator = '|';

        private SurveyorContext _context = null;

        public TaskLogic()
        {
            _context = new SurveyorContext();
        }

        /// <summary>
        /// Returns the task with its car, pictures and the lookups the callers read, or null when
        /// no task has this id.
        /// </summary>
        public DataAccess.Entity.Task GetTaskById(string taskId)
        {
            if (string.IsNullOrEmpty(taskId))
            {
                return null;
            }

            return _context.Tasks
                .Include(t => t.CarInfo.carRegisProvince)
                .Include(t => t.CarInfo.carBrand)
                .Include(t => t.CarInfo.carModel)
                .Include(t => t.TaskPicture.Select(p => p.PictureType))
                .Include(t => t.Na.resultCase)
                .Include(t => t.Insurers)
                .Include(t => t.Inspection)
                .Include(t => t.assignAcc)
                .Include(t => t.taskProcess)
                .Include(t => t.taskType)
                .Where(t => t.taskId == taskId)
                .FirstOrDefault();
        }

        /// <summary>
        /// A task generate code is the task id, optionally followed by "|" and a suffix that makes
        /// each generated QR code distinct. The task id is the text before the first "|", or the
        /// whole code when it has none. A null or blank code gives null.
        /// </summary>
        public static string GetTaskIdFromTaskGenerateCode(string taskGenerateCode)
        {
            if (string.IsNullOrWhiteSpace(taskGenerateCode))
            {
                return null;
            }

            var code = taskGenerateCode.Trim();
            var index = code.IndexOf(TaskGenerateCodeSeparator);
            var taskId = (index >= 0 ? code.Substring(0, index) : code).Trim();
            return taskId.Length == 0 ? null : taskId;
        }
    }
}
