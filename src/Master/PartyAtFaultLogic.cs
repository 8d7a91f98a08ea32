/*
 * Reads at-fault party records and shapes them into sync objects whose name comes from the Thai or
 * English column. GetPartyAtFaults returns every row, or only rows changed after a given last-sync
 * time. ConvertPartyAtFaultToSyncPartyAtFault does the same shaping for one entity already loaded,
 * such as one from GetPartyAtFaultById.
 */
using log4net;
using BelteDor.DataAccess;
using System;
using System.Collections.Generic;
using System.Linq;
using BelteDor.DataAccess.Entity;
using System.Reflection;
using BelteDor.DataAccess.Object.API;

namespace BelteDor.Business.Master
{
    public class PartyAtFaultLogic
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private MyContext _context = null;

        public PartyAtFaultLogic()
        {
            this._context = new BelteDor.DataAccess.MyContext();
        }

        public PartyAtFaultLogic(MyContext context)
        {
            this._context = context;
        }

        public PartyAtFault GetPartyAtFaultById(int partyAtFaultId)
        {
            var repo = new Repository<PartyAtFault>(_context);

            // SingleOrDefault throws if more than one row shares the id and returns null when none
            // does.
            return repo.GetQuery().Where(t => t.PartyFaultId == partyAtFaultId).SingleOrDefault();

        }

        public List<SyncPartyAtFault> GetPartyAtFaults(string language, DateTime? lastSyncedDateTime = null)
        {
            var model = new List<SyncPartyAtFault>();

            var repo = new Repository<PartyAtFault>(_context);

            var query = repo.GetQuery();
            // A row's change time is UpdateDate, or CreateDate when it was never updated, so a row
            // created before the last sync but updated after it is included. Inactive rows are not
            // filtered out.
            if (lastSyncedDateTime != null)
                query = query.Where(x => (x.UpdateDate ?? x.CreateDate) > lastSyncedDateTime.Value);

            model = query.Select(t => new SyncPartyAtFault() { isActive = t.IsActive.Value, PartyFaultId = t.PartyFaultId, PartyFaultName = (language.ToUpper() == "TH" ? t.PartyFaultName : t.PartyFaultNameEn), Sort = t.Sort })
                .ToList();

            return model;
        }

        public SyncPartyAtFault ConvertPartyAtFaultToSyncPartyAtFault(string language, PartyAtFault model)
        {
            SyncPartyAtFault result = null;
            // Null input gives null; a model whose IsActive has no value makes .Value throw.
            if (model != null)
            {
                result = new SyncPartyAtFault();
                result.isActive = model.IsActive.Value;
                result.PartyFaultId = model.PartyFaultId;
                result.PartyFaultName = (language.ToUpper() == "TH" ? model.PartyFaultName : model.PartyFaultNameEn);
                result.Sort = model.Sort;
            }

            return result;
        }
    }
}
