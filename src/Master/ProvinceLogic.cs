/*
 * Reads province records, either as entities for lookups and lists or as sync objects named in
 * Thai or English. GetProvinces switches on the last-sync time: with none it returns only active
 * provinces, with one it returns every changed row, active or not, ordered by change time.
 * GetProvinceList composes an optional active filter with a sort, using a default order when the
 * caller gives none.
 */
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Object.API;
using System;
using System.Collections.Generic;
using System.Linq;
using MideFen.Library;

namespace BelteDor.Business.Master
{
    public class ProvinceLogic
    {
        private MyContext _context = null;

        public ProvinceLogic()
        {
            this._context = new BelteDor.DataAccess.MyContext();
        }

        public ProvinceLogic(MyContext context)
        {
            this._context = context;
        }

        public Province GetProvinceByProvinceName(string provinceName)
        {
            var repo = new Repository<Province>(this._context);

            var query = repo.GetQuery();

            // Both sides are trimmed, so names with surrounding spaces still match; only active
            // rows count and the first match is returned, or null.
            return query.Where(t => t.IsActive == true && t.ProvinceName.Trim() == provinceName.Trim()).FirstOrDefault();
        }

        public List<SyncProvince> GetProvinces(string language, DateTime? lastSyncedDateTime)
        {
            var repo = new Repository<Province>(this._context);

            var query = repo.GetQuery();

            // A full load skips inactive rows, while the changed-rows branch keeps them, so a
            // province switched off after the last sync is still sent; changed means UpdateDate,
            // or CreateDate when never updated, later than the given time.
            if (lastSyncedDateTime == null)
                return query.Where(t => t.IsActive == true).Select(t => new SyncProvince()
                {
                    ProvinceCode = t.ProvinceCode,
                    ProvinceName = (language.ToUpper() == "TH" ? t.ProvinceName : t.ProvinceNameEn),
                    ProvinceTitle = t.ProvinceTitle,
                    GeoID = t.GeoID,
                    Sort = t.Sort,
                    isActive = t.IsActive,
                }).ToList();
            else
                return query.Where(x => (x.UpdateDate ?? x.CreateDate) > lastSyncedDateTime.Value)
                    .OrderBy(x => x.UpdateDate ?? x.CreateDate)
                    .Select(t => new SyncProvince()
                    {
                        ProvinceCode = t.ProvinceCode,
                        ProvinceName = (language.ToUpper() == "TH" ? t.ProvinceName : t.ProvinceNameEn),
                        ProvinceTitle = t.ProvinceTitle,
                        GeoID = t.GeoID,
                        Sort = t.Sort,
                        isActive = t.IsActive,
                    }).ToList();
        }

        public List<Province> GetProvinceList(bool? isActive = null, SortingCriteria sorting = null)
        {
            var repo = new Repository<Province>(this._context);
            
            var query = repo.GetQuery();
            var predicate = ExpressionBuilder.True<Province>();
            
            // Only true adds a filter; null and false both return every province.
            if (isActive != null && isActive == true)
            {
                predicate = predicate.And(t => t.IsActive == isActive);
            }

            // The default order is by Sort, then by ProvinceName for ties, both ascending, with
            // the columns given as property-name strings.
            if (sorting == null)
            {
                sorting = new SortingCriteria();
                sorting.Add(new SortBy() { Name = "Sort", Direction = SortDirection.Ascending });
                sorting.Add(new SortBy() { Name = "ProvinceName", Direction = SortDirection.Ascending });
            }
            
            query = query.Where(predicate).OrderBy(sorting);

            return query.ToList();
        }
    }
}
