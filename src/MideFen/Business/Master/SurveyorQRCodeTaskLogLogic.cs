using System;
using System.Collections.Generic;
using System.Linq;
using MideFen.DataAccess;
using MideFen.DataAccess.Entity;

namespace MideFen.Business.Master
{
    public class SurveyorQRCodeTaskLogLogic
    {
        private SurveyorContext _context = null;

        public SurveyorQRCodeTaskLogLogic()
        {
            _context = new SurveyorContext();
        }

        /// <summary>
        /// True when a scan of this generate code has already been logged.
        /// </summary>
        public bool IsDuplicateTaskGenerateCode(string taskGenerateCode)
        {
            return _context.SurveyorQRCodeTaskLogs.Any(t => t.TaskGenerateCode == taskGenerateCode);
        }

        /// <summary>
        /// Inserts the log row. Errors are not caught, so the caller sees them.
        /// </summary>
        public void SaveSurveyorQRCodeTaskLog(SurveyorQRCodeTaskLog obj)
        {
            _context.SurveyorQRCodeTaskLogs.Add(obj);
            _context.SaveChanges();
        }
    }
}
