using System;
using System.Collections.Generic;
using System.Linq;
using MideFen.DataAccess;
using MideFen.DataAccess.Entity;

namespace MideFen.Business.Master
{
    public class CompanyLogic
    {
        private SurveyorContext _context = null;

        public CompanyLogic()
        {
            _context = new SurveyorContext();
        }

        /// <summary>
        /// Companies linked to the insurer, lowest comId first; an empty list when there are none.
        /// </summary>
        public List<Company> GetCompanyInsureByInsId(string insId)
        {
            if (string.IsNullOrEmpty(insId))
            {
                return new List<Company>();
            }

            return _context.Companies
                .Where(t => t.insId == insId)
                .OrderBy(t => t.comId)
                .ToList();
        }
    }
}
