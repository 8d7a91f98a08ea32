/*
 * Reads car model rows on the shared MyContext and returns them in two shapes: entity lists and
 * single lookups for screens, and SyncCarModel projections for full or incremental sync. Each
 * method builds its own Repository over the same _context. That context comes from the caller or
 * is created by the parameterless constructor. No method here writes, and every query ends in
 * ToList or FirstOrDefault.
 */
using MideFen.Library;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object;
using BelteDor.DataAccess.Object.API;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Linq;

namespace BelteDor.Business.Master
{
    public class CarModelLogic
    {
        /// <summary>
        /// Shared by every method. Whether it is owned here or by the caller depends on which
        /// constructor was used.
        /// </summary>
        private MyContext _context = null;

        public CarModelLogic()
        {
            _context = new MyContext();
        }

        public CarModelLogic(MyContext context)
        {
            _context = context;
        }

        public List<CarModel> GetCarModelList(bool? isActive = null
            , string brandId = ""
            , SortingCriteria sorting = null)
        {
            Repository<CarModel> repoCarModel = new Repository<CarModel>(_context);
            List<CarModel> CarModels = new List<CarModel>();
            var query = repoCarModel.GetQuery();
            // Each filter below is ANDed onto this predicate only when its argument is supplied. A
            // null isActive or an empty brandId leaves that condition out.
            var predicate = ExpressionBuilder.True<CarModel>();

            if (isActive != null)
            {
                predicate = ExpressionBuilder.And(predicate, t => t.IsActive == isActive.Value);
            }

            if (!String.IsNullOrEmpty(brandId))
            {
                predicate = ExpressionBuilder.And(predicate, t => t.CarBrand.BrandId == brandId);
            }


            // The defaults apply only when no criteria object is passed: rows are ordered by Sort,
            // and rows with the same Sort are ordered by CarModelName. A caller-supplied criteria
            // object replaces both keys, even if it is empty.
            if (sorting == null)
            {
                sorting = new SortingCriteria();
                sorting.Add(new SortBy()
                {
                    Name = "Sort",
                    Direction = SortDirection.Ascending
                });

                sorting.Add(new SortBy()
                {
                    Name = "CarModelName",
                    Direction = SortDirection.Ascending
                });
            }

            query = query.Where(predicate).OrderBy(sorting);

            CarModels = query.ToList();

            return CarModels;
        }


        public CarModel getCarModelByBrandId(string Id)
        {
            Repository<CarModel> repoCarModel = new Repository<CarModel>(_context);
            var query = repoCarModel.GetQuery();

            // The first model of the brand, or null if it has none.
            return query.Where(t => (t.CarBrand.BrandId == Id)).FirstOrDefault();
        }

        public CarModel GetCarModelByModelName(string brandId, string modelName)
        {
            Repository<CarModel> repoCarModel = new Repository<CarModel>(_context);

            // Only active models match. Both sides of the brand and name comparisons are trimmed,
            // so a trailing space in either the stored value or the argument does not prevent a
            // match.
            return repoCarModel.GetQuery().Where(t => t.IsActive == true && t.CarBrand.BrandId.Trim() == brandId.Trim() && t.CarModelName.Trim() == modelName.Trim()).FirstOrDefault();
        }

        public List<SyncCarModel> GetCarModels(DateTime? lastSyncedDateTime)
        {
            Repository<CarModel> repoCarModel = new Repository<CarModel>(_context);
            // A null timestamp means a first sync and returns every active model, unordered.
            // Otherwise it returns a delta of rows whose UpdateDate, or CreateDate if the row was
            // never updated, is strictly later than the timestamp. Inactive rows are included with
            // their isActive flag, and the oldest change comes first. For example, a row created
            // at 10:00 and never updated is sent for a last sync of 09:59 but not for one of
            // 10:00.
            if (lastSyncedDateTime == null)
            {
                return repoCarModel.GetQuery().Where(t => t.IsActive == true).Select(t => new SyncCarModel
                {
                    CarModelId = t.CarModelId,
                    CarModelName = t.CarModelName,
                    CarBrandId = t.CarBrand.BrandId,
                    Sort = t.Sort,
                    isActive = t.IsActive
                }).ToList();
            }
            else
            {
                return repoCarModel.GetQuery().Where(x => (x.UpdateDate ?? x.CreateDate) > lastSyncedDateTime.Value)
                    .OrderBy(x => x.UpdateDate ?? x.CreateDate).Select(t => new SyncCarModel
                    {
                        CarModelId = t.CarModelId,
                        CarModelName = t.CarModelName,
                        CarBrandId = t.CarBrand.BrandId,
                        Sort = t.Sort,
                        isActive = t.IsActive
                    }).ToList();
            }
        }
    }


}
