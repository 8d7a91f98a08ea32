/*
 * Reads feature configuration and insurer rows, and saves one feature configuration per insurer,
 * looked up by InsId. SaveConfigFeature is the outer entry point. It runs AddEditConfigFeature,
 * which updates the existing row for that InsId or inserts the passed object inside a transaction
 * on the shared context. It then asks InsurerLogic to stamp that insurer's update date. Both save
 * methods catch exceptions, log them, and report failure as a BaseResult with a null Result and
 * the exception text in Message.
 */
using MideFen.Library;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using log4net;
using log4net.Repository.Hierarchy;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Web;

namespace BelteDor.Business.Master
{
    public class ConfigFeatureLogic
    {
        private MyContext _context = null;
        private static readonly ILog logger = LogManager.GetLogger(typeof(ConfigFeature));
        public ConfigFeatureLogic()
        {
            _context = new MyContext();
        }

        public ConfigFeatureLogic(MyContext context)
        {
            _context = context;
        }

        public List<ConfigFeature> GetConfigFeatureList()
        {
            Repository<ConfigFeature> repoConfigFeature = new Repository<ConfigFeature>(_context);
            List<ConfigFeature> configFeatures = new List<ConfigFeature>();
            var query = repoConfigFeature.GetQuery();

            configFeatures = query.ToList();
            return configFeatures;
        }

        public List<Insurer> GetInsureConfigFeatureList()
        {
            Repository<Insurer> repoInsurer = new Repository<Insurer>(_context);
            List<Insurer> insurers = new List<Insurer>();
            var query = repoInsurer.GetQuery();

            insurers = query.ToList();
            return insurers;
        }

        public Insurer GetConfigFeatureById(string insId)
        {
            Repository<Insurer> repoInsurer = new Repository<Insurer>(_context);
            var query = repoInsurer.GetQuery();

            // SingleOrDefault returns null when no insurer matches and throws when more than one
            // shares the InsID.
            return query.Where(t => (t.InsID == insId)).SingleOrDefault();
        }

        public BaseResult<ConfigFeature> SaveConfigFeature(ConfigFeature obj,string user)
        {
            BaseResult<ConfigFeature> result = new BaseResult<ConfigFeature>();
            InsurerLogic insurerLogic = new InsurerLogic("th");
            try
            {
                result.Result = AddEditConfigFeature(obj, user).Result;
                // A failed add or edit comes back as a null Result, so the insurer stamp is
                // skipped. Only Result is copied here, so the inner Message is not carried over.
                if(result.Result != null)
                {
                    insurerLogic.SaveUpdateDate(result.Result.InsId,user);
                }
                

            }catch (Exception ex)
            {

                // Reached for exceptions raised outside AddEditConfigFeature's own handling, such
                // as one thrown by SaveUpdateDate. By then the configuration change has already
                // been committed.
                result.Result = null;
                result.Message = ex.Message;
                logger.Error($"Method = SaveConfigFeature,User = {user}", ex);

            }
            return result;
        }

        public BaseResult<ConfigFeature> AddEditConfigFeature(ConfigFeature obj,string user)
        {
            BaseResult<ConfigFeature> result = new BaseResult<ConfigFeature>();
            // This variable holds the transaction, not a context. Both SaveChanges calls below run
            // inside it, and only Commit makes them permanent.
            using (var context = _context.Database.BeginTransaction())
            {
                try
                {
                    Repository<ConfigFeature> repoConfigFeature = new Repository<ConfigFeature>(_context);
                    var configFeatureVM = repoConfigFeature.Find(t => (t.InsId == obj.InsId)).FirstOrDefault();
                    // An existing row keeps its CreateBy and CreateDate. Only the eight feature
                    // fields and the update stamp are copied from obj.
                    if (configFeatureVM != null)
                    {

                        configFeatureVM.FeatureDRY = obj.FeatureDRY;
                        configFeatureVM.FeatureISP = obj.FeatureISP;
                        configFeatureVM.FeatureK4K = obj.FeatureK4K;
                        configFeatureVM.FeatureLert = obj.FeatureLert;
                        configFeatureVM.FeatureRoadside = obj.FeatureRoadside;
                        configFeatureVM.FeatureLertK4K = obj.FeatureLertK4K;
                        configFeatureVM.FeatureLertToCall = obj.FeatureLertToCall;
                        configFeatureVM.LertToCallPhoneNumber = obj.LertToCallPhoneNumber;

                        configFeatureVM.UpdateBy = user;
                        configFeatureVM.UpdateDate = DateTime.Now;
                        repoConfigFeature.SaveChanges();

                    }
                    else
                    {
                        // A new row gets both its create and update stamps from the user and the
                        // current time.
                        obj.CreateDate = DateTime.Now;
                        obj.UpdateBy = user;
                        obj.UpdateDate = DateTime.Now;
                        obj.CreateBy = user;
                        repoConfigFeature.Add(obj);
                    }

                    repoConfigFeature.SaveChanges();
                    // On the update path this returns the caller's obj, not the tracked row, so
                    // its audit fields are not the ones that were saved.
                    result.Result = obj;
                    context.Commit();
                }
                catch (Exception ex)
                {
                    // Rollback undoes both saves. The caller gets a null Result and the exception
                    // message rather than the exception itself.
                    result.Result = null;
                    result.Message = ex.Message;
                    context.Rollback();
                    logger.Error($"Method = AddEditConfigFeature,User = {user}", ex);
                }
            }

            return result;
        }
    }
}
