/*
 * Reads, converts and saves insurer records through a MyContext and a display language chosen at
 * construction, "th" by default. The list and lookup methods query Repository<Insurer>.
 * GetInsurers passes each changed row through ConvertInsurerToSyncInsurer, which picks the Thai or
 * English name according to that language. Writes run in a database transaction, roll back and log
 * on any exception, and report the outcome through BaseResult.
 */
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object;
using BelteDor.DataAccess.Object.API;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using MideFen.Library;

namespace BelteDor.Business.Master
{
    public class InsurerLogic
    {
         private MyContext _context = null;
        /// <summary>
        /// Compared in upper case against "TH", so "th" and "Th" both select the Thai name; any
        /// other value, such as "en", selects InsNameEn.
        /// </summary>
        string _language = "th";
        public InsurerLogic(string language="th") {
            _context = new MyContext();
            _language = language;
        }
        public InsurerLogic(MyContext context, string language = "th") {
            _context = context;
            _language = language;
        }


        /// <summary>
        /// get insurer
        /// </summary>
        /// <returns></returns>
        public List<Insurer> GetInsurerList(bool? isActive = null, SortingCriteria sorting = null)
        {
            var r_insurer = new Repository<Insurer>(_context);
            IQueryable<Insurer> query = r_insurer.GetQuery();

            var condition = ExpressionBuilder.True<Insurer>();
            // Only isActive == true narrows the list; false and null both return every insurer,
            // active or not.
            if (isActive.HasValue && isActive.Value)
            {
                condition = condition.And(t => t.IsActive == isActive.Value);
            }
            // The default order is Sort and then InsName, both ascending. A sorting passed by the
            // caller replaces this order entirely.
            if (sorting == null)
            {
                sorting = new SortingCriteria();
                sorting.Add(new SortBy { Name = "Sort", Direction = SortDirection.Ascending });
                sorting.Add(new SortBy { Name = "InsName", Direction = SortDirection.Ascending });
            }
            query = query.Where(condition).OrderBy(sorting);

            return query.ToList();
        }

        public Insurer GetInsurer(string insurerId)
        {
            var r_insurer = new Repository<Insurer>(_context);

            var insurer = r_insurer.First(i => i.InsID == insurerId);

            return insurer;
        }

        public List<SyncInsurer> GetInsurers(DateTime? lastSyncedDateTime = null)
        {
            var list = new List<SyncInsurer>();

            var r_insurer = new Repository<Insurer>(_context);
            IQueryable<Insurer> query = r_insurer.GetQuery();
            if (lastSyncedDateTime.HasValue)
                query = query.Where(x => (x.UpdateDate ?? x.CreateDate) > lastSyncedDateTime.Value);
            // Rows are ordered oldest change first, so the last item carries the latest change
            // time in the batch.
            var insurers = query.OrderBy(x => x.UpdateDate ?? x.CreateDate).ToList();
            foreach (var insurer in insurers)
            {
                list.Add(ConvertInsurerToSyncInsurer(insurer));
            }

            return list;
        }

        public Insurer GetInsurerById(string insId,bool? isActive = null)
        {
            var r_insurer = new Repository<Insurer>(_context);
            var query = r_insurer.GetQuery()
                .Where(t => t.InsID == insId);
            // Unlike GetInsurerList, isActive false filters here, returning the insurer only if it
            // is inactive.
            if (isActive.HasValue)
                query = query.Where(t => t.IsActive == isActive.Value);
            return query.FirstOrDefault();
        }

        public SyncInsurer ConvertInsurerToSyncInsurer(Insurer insurer)
        {
            SyncInsurer obj = new SyncInsurer();
            obj.InsurerId = insurer.InsID;
            obj.InsurerName = (_language.ToUpper() == "TH") ? insurer.InsName : insurer.InsNameEn;
            obj.Tel = insurer.InsTel;

            obj.Sort = insurer.Sort;
            obj.IsActive = insurer.IsActive;

            // Plain concatenation of the configured prefix and the stored file name; a null Logo
            // yields just the prefix.
            obj.Logo = Configurator.PathLogo+insurer.Logo;
            // Null feature flags become false, and a missing ConfigFeature still yields an empty
            // SyncConfigFeature, so the result's ConfigFeature is never null.
            if (insurer.ConfigFeature != null)
            {
                obj.ConfigFeature = new SyncConfigFeature();
                obj.ConfigFeature.FeatureDry = (insurer.ConfigFeature.FeatureDRY.HasValue) ? insurer.ConfigFeature.FeatureDRY.Value : false;
                obj.ConfigFeature.FeatureIsp = (insurer.ConfigFeature.FeatureISP.HasValue) ? insurer.ConfigFeature.FeatureISP.Value : false;
                obj.ConfigFeature.FeatureK4k = (insurer.ConfigFeature.FeatureK4K.HasValue) ? insurer.ConfigFeature.FeatureK4K.Value : false;
                obj.ConfigFeature.FeatureLert = (insurer.ConfigFeature.FeatureLert.HasValue) ? insurer.ConfigFeature.FeatureLert.Value : false;
                obj.ConfigFeature.FeatureRoadside = (insurer.ConfigFeature.FeatureRoadside.HasValue) ? insurer.ConfigFeature.FeatureRoadside.Value : false;
            }
            else
            {
                obj.ConfigFeature = new SyncConfigFeature();
            }
            return obj;
        }

        public BaseResult<bool> AddEditInsurer(Insurer obj,string user)
        {
            BaseResult<bool> ret = new BaseResult<bool>();
            using (DbContextTransaction transaction = _context.Database.BeginTransaction())
            {
                try
                {

                    var r_insurer = new Repository<Insurer>(_context);
                    // This is an upsert keyed on InsID. The update branch copies only the fields
                    // listed, so ConfigFeature, CreateBy and CreateDate keep their stored values.
                    var insurer = r_insurer.Find(t => t.InsID == obj.InsID).FirstOrDefault();
                    if (insurer != null)
                    {
                        insurer.InsName = obj.InsName;
                        insurer.InsNameEn = obj.InsNameEn;
                        insurer.InsTel = obj.InsTel;
                        insurer.Logo = obj.Logo;
                        insurer.Sort = obj.Sort;
                        insurer.IsActive = obj.IsActive;
                        insurer.UpdateBy = user;
                        insurer.UpdateDate =  DateTime.Now; 
                        r_insurer.SaveChanges();
                    }
                    else {
                        // A new insurer is added as passed in, with create and update stamps set
                        // to the current user and time.
                        obj.CreateDate = DateTime.Now;
                        obj.UpdateBy = user;
                        obj.UpdateDate = DateTime.Now;
                        obj.CreateBy = user;
                        r_insurer.Add(obj);
                        r_insurer.SaveChanges();
                    }
                    ret.Result = true;
                    transaction.Commit();

                }
                catch (Exception e)
                {
                    ret.Result = false;
                    ret.Message = e.Message;
                    // On failure nothing is written; the caller gets Result false and the
                    // exception message, and the log records the method name and user.
                    transaction.Rollback();
                    logger.Error(string.Format("Method = {0},User = {1}", "AddEditInsurer", user), e);
                }

            }
            return ret;
        }

        public BaseResult<bool> SaveUpdateDate(string insId, string user)
        {
            BaseResult<bool> ret = new BaseResult<bool>();
            using (DbContextTransaction transaction = _context.Database.BeginTransaction())
            {
                try
                {

                    var r_insurer = new Repository<Insurer>(_context);
                    var insurer = r_insurer.Find(t => t.InsID == insId).FirstOrDefault();
                    // An unknown insId changes nothing, yet the transaction still commits and
                    // Result is true.
                    if (insurer != null)
                    {
                        insurer.UpdateBy = user;
                        // Moving UpdateDate forward makes this insurer appear again in GetInsurers
                        // for any lastSyncedDateTime earlier than now.
                        insurer.UpdateDate = DateTime.Now;
                        r_insurer.SaveChanges();
                    }
                    ret.Result = true;
                    transaction.Commit();

                }
                catch (Exception e)
                {
                    ret.Result = false;
                    ret.Message = e.Message;
                    transaction.Rollback();
                    logger.Error(string.Format("Method = {0},User = {1}", "SaveUpdateDate", user), e);
                }

            }
            return ret;
        }

        /// <summary>
        /// The logger is static and shared by every InsurerLogic instance.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(InsurerLogic));
    }

    
}
