/*
 * Reads and saves per-insurer email configuration rows, and looks up insurer records, through one
 * MyContext that is either created by the parameterless constructor or passed in by the caller.
 * Each method builds a new Repository over that same context, so reads and the save transaction
 * share one unit of work. SaveEmailConfig inserts or updates a list of rows by Id inside one
 * database transaction. It reports success, or the exception message, through a BaseResult instead
 * of throwing.
 */
using BelteDor.DataAccess;
using BelteDor.DataAccess.Object.API;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using BelteDor.DataAccess.Entity;
using System.Data.Entity;

namespace BelteDor.Business.Master
{
    public class EmailConfigLogic
    {
        /// <summary>
        /// Shared by every method in this class; passing a context into the second constructor lets
        /// this class work inside the caller's existing context.
        /// </summary>
        private MyContext _context = null;
        public EmailConfigLogic()
        {
            _context = new MyContext();
        }
        public EmailConfigLogic(MyContext context)
        {
            _context = context;
        }
        public List<EmailConfig> GetEmailConfigList(string insId)
        {
            var r_EmailConfig = new Repository<EmailConfig>(_context);
            IQueryable<EmailConfig> query = r_EmailConfig.GetQuery();
            // Both null and empty insId skip the insurer filter and return the rows of every insurer.
            if (!String.IsNullOrEmpty(insId))
            {
                query = query.Where(t => t.InsId == insId);
            }
            return query.ToList();
        }
        public EmailConfig GetEmailConfigById(int id)
        {
            var r_EmailConfig = new Repository<EmailConfig>(_context);
            IQueryable<EmailConfig> query = r_EmailConfig.GetQuery();
            // SingleOrDefault returns null when no row has this Id and throws if more than one
            // does.
            var obj = query.Where(t => t.Id == id).SingleOrDefault();
            return obj;
        }
        public List<EmailConfig> GetEmailConfigByInsureId(string insId)
        {
            var r_EmailConfig = new Repository<EmailConfig>(_context);
            IQueryable<EmailConfig> query = r_EmailConfig.GetQuery();

            // There is no empty check here, so unlike GetEmailConfigList an empty insId still
            // filters, matching only rows whose InsId is the empty string.
            List<EmailConfig> ret = query.Where(t => t.InsId == insId).ToList();
            return ret;
        }

        public Insurer GetEmailConfigByInsurer(string insId)
        {
            var r_Insurer = new Repository<Insurer>(_context);
            IQueryable<Insurer> query = r_Insurer.GetQuery();

            // Returns the Insurer row rather than email settings; SingleOrDefault gives null when
            // none matches and throws when two insurers share the InsID.
            Insurer ret = query.Where(t => t.InsID == insId).SingleOrDefault();
            return ret;
        }

        public Insurer GetTemplateESlipByInsureId(string insId)
        {
            var r_Insurer = new Repository<Insurer>(_context);
            IQueryable<Insurer> query = r_Insurer.GetQuery();

            // ToList loads every matching row before SingleOrDefault runs in memory; the result
            // and the throw on duplicates are the same as a database-side SingleOrDefault.
            Insurer ret = query.Where(t => t.InsID == insId).ToList().SingleOrDefault();
            return ret;
        }

        public EmailConfig GetEmailConfigByInsureIdAndTaskTypeId(string insId,string taskTypeId)
        {
            var r_EmailConfig = new Repository<EmailConfig>(_context);
            IQueryable<EmailConfig> query = r_EmailConfig.GetQuery();

            // A null IsActive counts as inactive. When several active rows share insurer and task
            // type, FirstOrDefault returns one of them with no ordering applied, and null when
            // none match.
            EmailConfig ret = query.Where(t => t.InsId == insId && t.TaskTypeId == taskTypeId && t.IsActive.HasValue && t.IsActive.Value == true).FirstOrDefault();
            return ret;
        }

        public BaseResult<bool> SaveEmailConfig(List<EmailConfig> obj,string user)
        {
            BaseResult<bool> ret = new BaseResult<bool>();
            // Every row in the list is saved under this one transaction, so the batch succeeds or
            // fails as a whole.
            using (DbContextTransaction transaction = _context.Database.BeginTransaction())
            {
                try
                {
                    EmailConfig temp;
                    var r_Group = new Repository<EmailConfig>(_context);
                    foreach (EmailConfig c in obj)
                    {
                        // The row is matched on Id only. For example, an incoming config with Id 0
                        // that has no stored row takes the insert branch below.
                        temp = r_Group.Find(t => t.Id == c.Id).FirstOrDefault();
                        if (temp != null)
                        {
                            temp.InsId = c.InsId;
                            temp.TaskTypeId = c.TaskTypeId;
                            temp.Emailconfig = c.Emailconfig;
                            temp.IsActive = c.IsActive;
                            temp.UpdateBy = user;
                            temp.UpdateDate = DateTime.Now;
                            // SaveChanges runs once per item, but inside the open transaction. If
                            // the third item fails, the rollback below also undoes the first two.
                            r_Group.SaveChanges();
                        }
                        else {
                            // New rows get both the create and the update stamps, with the same
                            // user and the current local time.
                            c.UpdateBy = user;
                            c.UpdateDate = DateTime.Now;
                            c.CreateBy = user;
                            c.CreateDate = DateTime.Now;
                            r_Group.Add(c);
                            r_Group.SaveChanges();
                        }
                    }

                    ret.Result = true;
                    transaction.Commit();

                }
                catch (Exception e)
                {
                    ret.Result = false;
                    ret.Message = e.Message;
                    // Rolling back leaves the database as it was before the call; the caller sees
                    // Result false with the exception message, and the full exception goes to the
                    // log.
                    transaction.Rollback();
                    logger.Error(string.Format("Method = {0},User = {1}", "SaveEmailConfig", user), e);
                }

            }
            return ret;
        }
        /// <summary>
        /// The logger is keyed on the EmailConfig entity type and is shared by all instances.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(EmailConfig));
    }
}
