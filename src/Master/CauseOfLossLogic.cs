/*
 * Reads cause-of-loss rows on the shared MyContext. It returns them either as raw entities,
 * optionally narrowed to one CauseId, or as SyncCauseOfLoss projections for full or incremental
 * sync. The language given at construction picks, for every projected row, between the Thai and
 * the English name column.
 */
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelteDor.Business.Master
{
    public class CauseOfLossLogic
    {
        private MyContext _context = null;
        /// <summary>
        /// Compared as "TH" after ToUpper, so "th" and "Th" both select CauseName. Any other value,
        /// including "en", selects CauseNameEn.
        /// </summary>
        private string _language = "th";
        private static readonly ILog logger = LogManager.GetLogger(typeof(CauseOfLossLogic));
        public CauseOfLossLogic(string language = "th")
        {
            _context = new MyContext();
            _language = language;

        }

        public CauseOfLossLogic(MyContext context, string language = "th")
        {
            _context = context;
            _language = language;
        }

        public List<CauseOfLoss> GetCauseOfLoss(string causeId = "")
        {
            Repository<CauseOfLoss> repo = new Repository<CauseOfLoss>(_context);
            List<CauseOfLoss> cause = new List<CauseOfLoss>();
            // Only the empty string skips the filter. A null causeId is not equal to "" and goes
            // to the CauseId filter. Neither branch checks IsActive, so inactive causes are
            // returned too.
            if (!(causeId == ""))
            {
                cause = repo.GetQuery().Where(t => t.CauseId == causeId).ToList();
            }
            else
            {
                cause = repo.GetQuery().ToList();
            }
            return cause;
        }

        public List<SyncCauseOfLoss> GetCauseOfLosses(DateTime? lastSyncedDateTime)
        {
            Repository<CauseOfLoss> repo = new Repository<CauseOfLoss>(_context);
            // A null timestamp gives all active causes. Otherwise the result is rows changed
            // strictly after the timestamp, inactive ones included, with the oldest change first.
            if (lastSyncedDateTime == null)
            {
                return repo.GetQuery().Where(t => t.IsActive == true).Select(t => new SyncCauseOfLoss
                {
                    CauseId = t.CauseId,
                    CauseName = _language.ToUpper() == "TH" ? t.CauseName : t.CauseNameEn,
                    CauseGroup = t.CauseGroup,
                    Sort = t.Sort,
                    isActive = t.IsActive
                }).ToList();
            }
            else
            {
                return repo.GetQuery().Where(x => (x.UpdateDate ?? x.CreateDate) > lastSyncedDateTime.Value)
                    .OrderBy(x => x.UpdateDate ?? x.CreateDate).Select(t => new SyncCauseOfLoss
                    {
                        CauseId = t.CauseId,
                        CauseName = _language.ToUpper() == "TH" ? t.CauseName : t.CauseNameEn,
                        CauseGroup = t.CauseGroup,
                        Sort = t.Sort,
                        isActive = t.IsActive
                    }).ToList();
            }
        }
    }
}
