/*
 * Tests the list methods of five lookup logics, plus the task type, task process, model-by-brand
 * and cause-of-loss lists. Seed adds four rows of one kind under a unique tag. List maps a kind to
 * its logic and returns the ids. The theory keeps only this test's ids with the tag stripped, so
 * rows from other tests do not affect the order it compares. The checks cover the default order by
 * Sort then name, the isActive filter, and a caller-given descending sort by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using MideFen.Library;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class LookupListTests
    {
        // a (Sort 2, "A"), b (1, "Z"), c (1, "B") and the inactive d (1, "C").
        static void Seed(string kind, string tag)
        {
            // All four rows are added to one context and saved together by a single SaveChanges.
            var db = new MyContext();
            foreach (var (key, sort, name, on) in new[] { ("a", 2, "A", true), ("b", 1, "Z", true), ("c", 1, "B", true), ("d", 1, "C", false) })
            {
                // Ids are the tag followed by a..d, so the theory can strip the tag back to the
                // bare key.
                string id = tag + key;
                var now = DateTime.Now;
                switch (kind)
                {
                    case "brand": db.Set<CarBrand>().Add(new CarBrand { BrandId = id, BrandName = name, Sort = sort, IsActive = on, CreateDate = now }); break;
                    case "model": db.Set<CarModel>().Add(new CarModel { CarModelId = id, CarModelName = name, Sort = sort, IsActive = on, CreateDate = now }); break;
                    case "type": db.Set<CarType>().Add(new CarType { CarTypeID = id, CarTypeName = name, Sort = sort, IsActive = on, CreateDate = now }); break;
                    case "insurer": db.Set<Insurer>().Add(new Insurer { InsID = id, InsName = name, Sort = sort, IsActive = on, CreateDate = now }); break;
                    // Every kind not named above, which here is only "province", is seeded as a
                    // Province.
                    default: db.Set<Province>().Add(new Province { ProvinceCode = id, ProvinceName = name, Sort = sort, IsActive = on, CreateDate = now }); break;
                }
            }
            db.SaveChanges();
        }

        static IEnumerable<string> List(string kind, bool? isActive, SortingCriteria sorting)
        {
            switch (kind)
            {
                case "brand": return new CarBrandLogic().GetCarBrandList(isActive, sorting).Select(t => t.BrandId);
                // The empty brand filter still returns the seeded models, which have no brand, so
                // "" does not narrow the list.
                case "model": return new CarModelLogic().GetCarModelList(isActive, "", sorting).Select(t => t.CarModelId);
                case "type": return new CarTypeLogic().GetCarTypeList(isActive, sorting).Select(t => t.CarTypeID);
                case "insurer": return new InsurerLogic().GetInsurerList(isActive, sorting).Select(t => t.InsID);
                default: return new ProvinceLogic().GetProvinceList(isActive, sorting).Select(t => t.ProvinceCode);
            }
        }

        [Theory]
        [InlineData("brand", "BrandName", "c,d,b,a")]
        [InlineData("insurer", "InsName", "c,d,b,a")]
        [InlineData("province", "ProvinceName", "c,d,b,a")]
        [InlineData("model", "CarModelName", "d")]
        [InlineData("type", "CarTypeName", "d")]
        public void ListsSortBySortThenNameAndOnlyActiveTrueOrFalseFilters(string kind, string nameField, string whenFalse)
        {
            var tag = TestData.Unique("L");
            Seed(kind, tag);
            Func<bool?, SortingCriteria, string> mine = (isActive, sorting) =>
                string.Join(",", List(kind, isActive, sorting).Where(i => i.StartsWith(tag)).Select(i => i.Substring(tag.Length)));

            // Worked example: the Sort 1 rows ordered by name are c (B), d (C) and b (Z), followed
            // by a with Sort 2, giving c,d,b,a.
            Assert.Equal("c,d,b,a", mine(null, null));
            // With true, the inactive d is dropped.
            Assert.Equal("c,b,a", mine(true, null));
            // The false filter differs by list. Brand, insurer and province return all four rows,
            // just as with null, while model and type return only the inactive d.
            Assert.Equal(whenFalse, mine(false, null));
            // A given sort replaces the default order. By name descending, Z, C, B, A gives
            // b,d,c,a, with Sort ignored.
            Assert.Equal("b,d,c,a", mine(null, new SortingCriteria { new SortBy { Name = nameField, Direction = SortDirection.Descending } }));
        }

        [Fact]
        public void TaskTypesAndProcessesComeInSortOrderConsumerTypesOnlyAndSharedProcessesForEveryType()
        {
            var seeded = new[] { "K4K", "NA", "ISP", "PROPERTY", "CARGO" };
            // The id is random and at least 100000 so it does not collide with the seeded process
            // ids.
            var ispOnly = new Random().Next(100000, int.MaxValue);
            var db = new MyContext();
            db.Set<TaskProcess>().Add(new TaskProcess { TaskProcessId = ispOnly, TaskProcessName = "ISP only", TaskTypeId = "ISP", Sort = 1, IsActive = true });
            db.SaveChanges();

            // The seeded types must come in this order, with any other types in the list ignored.
            Assert.Equal(seeded, new TaskConsumerLogic().GetTaskTypeList(true).Select(t => t.TaskTypeId).Where(seeded.Contains));
            Assert.Equal(new[] { "K4K", "NA", "ISP" }, new TaskConsumerLogic().GetTaskTypeListConsumer().Select(t => t.TaskTypeId));
            var na = new TaskConsumerLogic().GetTaskProcessList(true, "NA").Select(t => t.TaskProcessId).ToList();
            // These processes must appear in this order in the NA list, alongside any NA-specific
            // ones.
            var shared = new[] { 1005, 1006, 1009, 1010, 1011, 1014, 1015, 1020, 1021 };
            Assert.Equal(shared, na.Where(shared.Contains));
            // A process tied to ISP appears only in the ISP list.
            Assert.DoesNotContain(ispOnly, na);
            Assert.Contains(ispOnly, new TaskConsumerLogic().GetTaskProcessList(true, "ISP").Select(t => t.TaskProcessId));
        }

        [Fact]
        public void ModelsOfOneBrandAndCausesOfLossByIdOrAll()
        {
            var tag = TestData.Unique("L");
            var db = new MyContext();
            db.Set<CarBrand>().Add(new CarBrand { BrandId = tag, Sort = 1, IsActive = true, CreateDate = DateTime.Now });
            db.Set<CarModel>().Add(new CarModel { CarModelId = tag + "m", CarBrandId = tag, IsActive = true, CreateDate = DateTime.Now });
            db.Set<CarModel>().Add(new CarModel { CarModelId = tag + "n", CarBrandId = tag, IsActive = false, CreateDate = DateTime.Now });
            db.Set<CarModel>().Add(new CarModel { CarModelId = tag + "x", IsActive = true, CreateDate = DateTime.Now });
            db.Set<CauseOfLoss>().Add(new CauseOfLoss { CauseId = tag + "1", CreateDate = DateTime.Now });
            db.Set<CauseOfLoss>().Add(new CauseOfLoss { CauseId = tag + "2", CreateDate = DateTime.Now });
            db.SaveChanges();

            // The inactive model "n" and the brandless model "x" are left out of the brand's list.
            Assert.Equal(new[] { tag + "m" }, new CarModelLogic().GetCarModelList(true, tag).Select(t => t.CarModelId));
            Assert.Equal(tag, new CarModelLogic().getCarModelByBrandId(tag).CarBrandId);
            Assert.Equal(new[] { tag + "2" }, new CauseOfLossLogic().GetCauseOfLoss(tag + "2").Select(t => t.CauseId));
            // Without an id, every cause is returned, including both of this test's.
            Assert.Equal(2, new CauseOfLossLogic().GetCauseOfLoss().Count(t => t.CauseId.StartsWith(tag)));
        }
    }
}
