/*
 * Reads car type rows on the shared MyContext for two uses: a filtered, sorted entity list, and
 * SyncCarType projections for full or incremental sync. Each call builds a new Repository over the
 * same context. Sync rows carry a logo path made from the configured logo prefix and the stored
 * file name.
 */
using MideFen.Library;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelteDor.Business.Master
{
    public class CarTypeLogic
    {
        private MyContext _context = null;

        public CarTypeLogic()
        {
            _context = new MyContext();

        }

        public CarTypeLogic(MyContext context)
        {
            _context = context;

        }
        public List<CarType> GetCarTypeList(bool? isActive = null, SortingCriteria sorting = null)
        {
            Repository<CarType> repoCarType = new Repository<CarType>(_context);
            List<CarType> CarTypes = new List<CarType>();
            var query = repoCarType.GetQuery();
            // isActive is ANDed onto this predicate only when it is supplied. A null value returns
            // types regardless of their active flag.
            var predicate = ExpressionBuilder.True<CarType>();

            if (isActive != null)
            {
                predicate = ExpressionBuilder.And(predicate, t => t.IsActive == isActive.Value);
            }


            // The default order is Sort ascending, then CarTypeName. Any criteria object the
            // caller passes replaces this order entirely.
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
                    Name = "CarTypeName",
                    Direction = SortDirection.Ascending
                });
            }

            query = query.Where(predicate).OrderBy(sorting);
            CarTypes = query.ToList();
            return CarTypes;
        }

        public List<SyncCarType> GetCarTypes(DateTime? lastSyncedDateTime)
        {
            Repository<CarType> repoCarType = new Repository<CarType>(_context);
            // A null timestamp returns all active types. A timestamp returns every type, active or
            // not, whose UpdateDate (or CreateDate if never updated) is strictly after it, ordered
            // by that same time.
            if (lastSyncedDateTime == null)
            {
                return repoCarType.GetQuery().Where(t => t.IsActive == true).Select(t => new SyncCarType
                {
                    CarTypeID = t.CarTypeID,
                    CarTypeName = t.CarTypeName,
                    Sort = t.Sort,
                    isActive = t.IsActive,
                    Logo = DataAccess.Configurator.PathLogo + t.Logo
                }).ToList();
            }
            else
            {
                return repoCarType.GetQuery().Where(x => (x.UpdateDate ?? x.CreateDate) > lastSyncedDateTime.Value)
                    .OrderBy(x => x.UpdateDate ?? x.CreateDate).Select(t => new SyncCarType
                    {
                        CarTypeID = t.CarTypeID,
                        CarTypeName = t.CarTypeName,
                        Sort = t.Sort,
                        isActive = t.IsActive,
                        Logo = DataAccess.Configurator.PathLogo + t.Logo
                    }).ToList();
            }
        }
    }
}
