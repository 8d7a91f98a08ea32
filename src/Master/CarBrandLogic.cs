/*
 * Reads car brand records through a generic repository over one context: lookup by id or by
 * trimmed name, a filtered and sorted list, and a sync feed of brand transfer objects. Every
 * method builds a new repository on the same context field, so all queries share that context's
 * tracking and connection. The sync feed prefixes each logo with the configured logo path.
 */
using MideFen.Library;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object;
using BelteDor.DataAccess.Object.API;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelteDor.Business.Master
{
    public class CarBrandLogic
    {
        private MyContext _context = null;
         
        public CarBrandLogic()
        {
            _context = new MyContext();
        }

        /// <summary>
        /// Uses the caller's context, so queries here see its state and the caller controls its
        /// lifetime.
        /// </summary>
        public CarBrandLogic(MyContext context)
        {
            _context = context;
        }

        public CarBrand GetCarBrandById(string CarBrandId)
        {
            Repository<CarBrand> Repository = new Repository<CarBrand>(_context);

            // SingleOrDefault returns null when no active brand has the id and throws if more than
            // one does.
            return Repository.GetQuery()
                .Where(t => t.IsActive == true && t.BrandId == CarBrandId )
                .SingleOrDefault();
        }

        public CarBrand GetCarBrandByBrandName(string brandName)
        {
            Repository<CarBrand> Repository = new Repository<CarBrand>(_context);

            // Both sides are trimmed, so " Audi" matches "Audi". With several matches, the first
            // row the query returns is used, and no ordering is applied.
            return Repository.GetQuery()
                .Where(t => t.IsActive == true && t.BrandName.Trim() == brandName.Trim())
                .FirstOrDefault();
        }

        public List<CarBrand> GetCarBrandList(bool? isActive = null, SortingCriteria sorting = null)
        {
            Repository<CarBrand> Repository = new Repository<CarBrand>(_context);
            List<CarBrand> _data = new List<CarBrand>();

            var query = Repository.GetQuery();
            var filter = ExpressionBuilder.True<CarBrand>();
            // Only true narrows the list. False and null both return active and inactive brands.
            if (isActive.HasValue && isActive.Value)
            {
                filter = filter.And(t => t.IsActive.Value == isActive.Value);
            }
            // The default order is by Sort, then by BrandName, both ascending.
            if (sorting == null)
            {
                sorting = new SortingCriteria();
                sorting.Add(new SortBy() { Name = "Sort", Direction = SortDirection.Ascending});
                sorting.Add(new SortBy() { Name = "BrandName", Direction = SortDirection.Ascending });
            }
            query = query.Where(filter).OrderBy(sorting);
            _data = query.ToList(); 

            return _data;
        }

        public List<SyncCarBrand> GetCarBrands(DateTime? lastSyncedDateTime)
        {
            Repository<CarBrand> Repository = new Repository<CarBrand>(_context);

            // With no sync time, only active brands are returned, as a full snapshot.
            if (!lastSyncedDateTime.HasValue)
            {
                return Repository.GetQuery().Where(t => t.IsActive == true)
                                .Select(t => new SyncCarBrand
                                {
                                    CarBrandId = t.BrandId,
                                    CarBrandName = t.BrandName,
                                    Sort = t.Sort.Value,
                                    isActive = t.IsActive.Value,
                                    Logo = Configurator.PathLogo + t.Logo
                                })
                                .ToList();
            }
            else
            {
                // With a sync time, every brand changed after it is returned, inactive ones
                // included with isActive false. The change time is UpdateDate, or CreateDate when
                // UpdateDate is null, and results run from the oldest change first.
                return Repository.GetQuery().Where(x => (x.UpdateDate  ?? x.CreateDate) > lastSyncedDateTime.Value).OrderBy(x=>x.UpdateDate?? x.CreateDate)
                                .Select(t => new SyncCarBrand
                                {
                                    CarBrandId = t.BrandId,
                                    CarBrandName = t.BrandName,
                                    Sort = t.Sort.Value,
                                    isActive = t.IsActive.Value,
                                    Logo = Configurator.PathLogo + t.Logo
                                })
                                .ToList();
            }
        }
    }
}
