/*
 * Reads and saves TemplateESlip rows through Repository objects built over one MyContext, which is
 * either created here or passed in by the caller. Lookups return a single row or null. The insurer
 * lookup falls back to a default insurer row for the same task type. Saving upserts a whole list
 * inside one database transaction, so either every item is stored or none is.
 */
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using BelteDor.DataAccess.Object.API;

namespace BelteDor.Business.Master
{
    public class TemplateESlipLogic
    {
        /// <summary>
        /// Insurer id used for the second lookup when no row exists for the requested insurer.
        /// </summary>
        public const string DefaultInsurerId = "IN0066";
        private MyContext _context = null;
        private static readonly ILog logger = LogManager.GetLogger(typeof(TemplateESlip));
        public TemplateESlipLogic()
        {
            _context = new MyContext();
        }
        /// <summary>
        /// Sharing the caller's context lets these queries and saves take part in the caller's
        /// change tracking.
        /// </summary>
        public TemplateESlipLogic(MyContext context)
        {
            _context = context;
        }

        public List<TemplateESlip> GetTemplateESlipList()
        {
            Repository<TemplateESlip> db = new Repository<TemplateESlip>(_context);
            var find = db.GetQuery();
            return find.ToList();
        }

        public TemplateESlip GetTemplateESlipById(int id)
        {
            Repository<TemplateESlip> db = new Repository<TemplateESlip>(_context);
            var find = db.GetQuery();
            // Returns null when no row has this id; SingleOrDefault throws if more than one row
            // matches.
            return find.Where(t => t.Id == id).SingleOrDefault();
        }
        
        /// <summary>
        /// Tries the exact insurer and task type first, then the default insurer with the same task
        /// type. For example, insId "A" and task type "T" with no matching row returns the
        /// DefaultInsurerId/"T" row, or null if that is missing too.
        /// </summary>
        public TemplateESlip GetTemplateESlipByInsIdIfNullDefaultInsurerBeltedor(string insId, string taskTypeId)
        {
            Repository<TemplateESlip> db = new Repository<TemplateESlip>(_context);
            var find = db.GetQuery();
            TemplateESlip result = find.Where(t => t.InsId == insId && t.TaskTypeId == taskTypeId).SingleOrDefault();
            if (result == null)
            {
                result = find.Where(t => t.InsId == DefaultInsurerId && t.TaskTypeId == taskTypeId).SingleOrDefault();
            }
            return result;
        }

        /// <summary>
        /// Upserts each item by Id. Errors are not rethrown: the transaction is rolled back, Result
        /// is false, Message holds the exception text and the error is logged with the user.
        /// </summary>
        public BaseResult<bool> SaveTemplateESlip(List<TemplateESlip> obj, string user)
        {
            BaseResult<bool> result = new BaseResult<bool>();
            using (var scope = _context.Database.BeginTransaction())
            {
                try
                {
                    Repository<TemplateESlip> entity = new Repository<TemplateESlip>(_context);
                    foreach (var item in obj)
                    {
                        // An Id with no stored row, such as a new item's unset Id, takes the
                        // insert branch.
                        var findTemplateEslip = entity.Find(t => t.Id == item.Id).FirstOrDefault();
                        if (findTemplateEslip != null)
                        {
                            // update
                            findTemplateEslip.InsId = item.InsId;
                            findTemplateEslip.TaskTypeId = item.TaskTypeId;
                            findTemplateEslip.NoticeTitle = item.NoticeTitle;
                            findTemplateEslip.DeDuctTitle = item.DeDuctTitle;
                            findTemplateEslip.DriverTitle = item.DriverTitle;
                            findTemplateEslip.Footer = item.Footer;
                            findTemplateEslip.NoticeTitleEn = item.NoticeTitleEn;
                            findTemplateEslip.DeDuctTitleEn = item.DeDuctTitleEn;
                            findTemplateEslip.DriverTitleEn = item.DriverTitleEn;
                            findTemplateEslip.InsuranceApprover = item.InsuranceApprover;
                            findTemplateEslip.InsuranceApproverEn = item.InsuranceApproverEn;
                            findTemplateEslip.MessageResponse = item.MessageResponse;
                            findTemplateEslip.MessageResponseEn = item.MessageResponseEn;
                            findTemplateEslip.FooterEn = item.FooterEn;
                            // CreateBy and CreateDate are left untouched on update; only the
                            // update stamp changes.
                            findTemplateEslip.UpdateBy = user;
                            findTemplateEslip.UpdateDate = DateTime.Now;
                            entity.SaveChanges();
                        }
                        else
                        {
                            // insert
                            item.UpdateBy = user;
                            // The caller's own object is stamped and added, so it becomes tracked
                            // by the context with both create and update fields set.
                            item.UpdateDate = DateTime.Now;
                            item.CreateBy = user;
                            item.CreateDate = DateTime.Now;
                            entity.Add(item);
                            entity.SaveChanges();
                        }
                    }
                    result.Result = true;
                    // Commits only after every item has been saved, so the per-item SaveChanges
                    // calls stay provisional until here.
                    scope.Commit();
                }
                catch (Exception ex)
                {
                    result.Result = false;
                    result.Message = ex.Message;
                    // Rollback also undoes rows saved in earlier loop iterations of this call.
                    scope.Rollback();
                    logger.Error(string.Format("Method = {0},User = {1}", "SaveTemplateESlip", user), ex);
                }
            }
            return result;
        }
    }
}
