using System;
using System.Collections.Generic;
using System.Linq;
using MideFen.DataAccess;
using MideFen.DataAccess.Entity;

namespace MideFen.Business.Master
{
    public class DepartmentLogic
    {
        private SurveyorContext _context = null;

        public DepartmentLogic()
        {
            _context = new SurveyorContext();
        }

        /// <summary>
        /// The department of the company with this prefix code, or null when the company id is
        /// not a number, the prefix is empty or nothing matches.
        /// </summary>
        public Department GetDepartmentByCompIdAndPrefixCode(string compId, string prefixCode)
        {
            int comId;
            if (!int.TryParse(compId, out comId) || string.IsNullOrEmpty(prefixCode))
            {
                return null;
            }

            return _context.Departments
                .Where(t => t.comId == comId && t.prefixCode == prefixCode)
                .OrderBy(t => t.depId)
                .FirstOrDefault();
        }
    }
}
