/*
 * Reads and stores car-task mappings keyed by an account Guid and a task id, each method building
 * a fresh Repository over the one shared context. The list and duplicate check also require the
 * linked CarInfo to be active, while the single lookup does not. Saving does no duplicate check of
 * its own, so a caller wanting uniqueness calls IsDuplicateMappingCarTaskBike first.
 */
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BelteDor.Business.Master
{
    public class MappingCarTaskBikeLogic
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private MyContext _context = null;

        private string _language = string.Empty;

        public MappingCarTaskBikeLogic(string language = "th")
        {
            this._context = new MyContext();
            this._language = language;
        }

        /// <summary>
        /// The passed context is kept and shared, so the caller owns its lifetime and other logic
        /// classes built on it see the same tracked entities.
        /// </summary>
        public MappingCarTaskBikeLogic(MyContext context)
        {
            this._context = context;
        }

        /// <summary>
        /// Matches on account and task only, so it can return a mapping whose car is inactive; null
        /// when none matches.
        /// </summary>
        public MappingCarTaskBike GetMappingCarTaskBike(Guid accId, string taskId)
        {
            var mapping = new Repository<MappingCarTaskBike>(this._context)
                                    .GetQuery()
                                    .Where(t => t.AccId == accId && t.TaskId == taskId)
                                    .FirstOrDefault();
            return mapping;
        }

        public List<MappingCarTaskBike> GetMappingCarTaskBikes(Guid accId)
        {
            var mappings = new Repository<MappingCarTaskBike>(this._context)
                                    .GetQuery()
                                    .Where(t => t.AccId == accId && t.CarInfo.IsActive.Value == true)
                                    .OrderBy(o => o.CreateDate)
                                    .ToList();
            return mappings;
        }

        /// <summary>
        /// A mapping whose CarInfo is inactive does not count, so such a pair reports false here
        /// yet is still found by GetMappingCarTaskBike.
        /// </summary>
        public bool IsDuplicateMappingCarTaskBike(Guid accId, string taskId)
        {
            bool result = false;
            var mappingCount = new Repository<MappingCarTaskBike>(this._context)
                               .GetQuery()
                               .Where(t => t.AccId == accId && t.TaskId == taskId && t.CarInfo.IsActive.Value == true)
                               .Count();

            if (mappingCount > 0)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// On any exception Result keeps its default false and Message carries the exception text;
        /// nothing is rethrown.
        /// </summary>
        public BaseResult<bool> SaveMappingCarTaskBike(MappingCarTaskBike obj)
        {
            var bresp = new BaseResult<bool>();
            try
            {
                var repo = new Repository<MappingCarTaskBike>(this._context);

                obj.CreateDate = DateTime.Now;
                obj.CreateBy = "system";
                repo.Add(obj);
                repo.SaveChanges();

                bresp.Result = true;
            }
            catch (Exception ex)
            {
                bresp.Message = ex.Message;
                logger.Error(string.Format("Method = {0}", "SaveMappingCarTaskBike"), ex);
            }

            return bresp;
        }
    }
}
