/*
 * Tests GetMasterData, which returns every lookup list either in full or as the changes since
 * Criteria. Seed adds an "old", a "new" and an "off" row under a fresh tag to each of eight
 * tables. Mine reduces a response to this test's rows, sorted per list. Names picks the display
 * names of the "new" rows, plus fixed gender and language entries, to show which language was
 * used. A full sync, used when Criteria is absent or unparsable, sends active rows, and for
 * insurers and parties at fault inactive ones as well. A delta sends rows changed after Criteria,
 * inactive ones included.
 */
using System;
using System.Linq;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class MasterDataLogicTests
    {
        // Of each kind: "old" (made before 2030, never updated), "new" (updated after) and "off"
        // (updated after, inactive).
        static string Seed()
        {
            var tag = TestData.Unique("M");
            // PartyFaultId is an int taken from a random start, and the upper bound leaves room
            // for the three increments below.
            var party = new Random().Next(100000, int.MaxValue - 3);
            var db = new MyContext();
            var c = new DateTime(2029, 1, 1);
            foreach (var s in new[] { "old", "new", "off" })
            {
                bool on = s != "off";
                // The "old" row has no UpdateDate, while "new" and "off" are stamped after the
                // cut-off that the delta test sends.
                DateTime? u = s == "old" ? (DateTime?)null : new DateTime(2030, 1, 2);
                db.Set<CarBrand>().Add(new CarBrand { BrandId = tag + s, Sort = 1, IsActive = on, CreateDate = c, UpdateDate = u });
                db.Set<CarModel>().Add(new CarModel { CarModelId = tag + s, CarBrandId = tag + s, IsActive = on, CreateDate = c, UpdateDate = u });
                db.Set<CarType>().Add(new CarType { CarTypeID = tag + s, IsActive = on, CreateDate = c, UpdateDate = u });
                db.Set<CauseOfLoss>().Add(new CauseOfLoss { CauseId = tag + s, CauseName = "ชน", CauseNameEn = "Crash", IsActive = on, CreateDate = c, UpdateDate = u });
                db.Set<Insurer>().Add(new Insurer { InsID = tag + s, InsName = "ประกัน", InsNameEn = "Insurer", IsActive = on, CreateDate = c, UpdateDate = u });
                db.Set<Province>().Add(new Province { ProvinceCode = tag + s, ProvinceName = "ทดสอบ", ProvinceNameEn = "Testland", IsActive = on, CreateDate = c, UpdateDate = u });
                db.Set<PictureType>().Add(new PictureType { PictureTypeId = tag + s, PictureTypeName = "หน้ารถ", PictureTypeNameEn = "Front", IsActive = on, CreateDate = c, UpdateDate = u });
                // The id is numeric, so the tag is carried in both names, which Mine and the
                // full-sync test match on.
                db.Set<PartyAtFault>().Add(new PartyAtFault { PartyFaultId = party++, PartyFaultName = "ผิด" + tag + s, PartyFaultNameEn = "Fault" + tag + s, IsActive = on, CreateDate = c, UpdateDate = u });
            }
            db.SaveChanges();
            return tag;
        }

        // This test's rows of each list, e.g. "new,old|new,old|...".
        static string Mine(SyncMasterDataResponse r, string tag)
        {
            var lists = new[] { r.CarBrands.Select(t => t.CarBrandId), r.CarModels.Select(t => t.CarModelId), r.CarTypes.Select(t => t.CarTypeID),
                r.CauseOfLosses.Select(t => t.CauseId), r.PictureType.Select(t => t.PictureTypeId), r.Provinces.Select(t => t.ProvinceCode),
                r.Insurers.Select(t => t.InsurerId), r.PartyAtFault.Select(t => (t.PartyFaultName ?? "").Replace("Fault", "").Replace("ผิด", "")) };
            // Each list is sorted, so the rows always read as new, off, old in that order,
            // whatever order the service returns them in.
            return string.Join("|", lists.Select(l => string.Join(",", l.Where(i => i != null && i.StartsWith(tag)).Select(i => i.Substring(tag.Length)).OrderBy(i => i))));
        }

        static string Names(SyncMasterDataResponse r, string tag)
        {
            // Every lookup uses a "new" row, because only "new" rows are present in both a full
            // sync and a delta.
            return string.Join("|", r.CauseOfLosses.Single(t => t.CauseId == tag + "new").CauseName, r.PictureType.Single(t => t.PictureTypeId == tag + "new").PictureType,
                r.Provinces.Single(t => t.ProvinceCode == tag + "new").ProvinceName, r.Insurers.Single(t => t.InsurerId == tag + "new").InsurerName,
                r.Genders.Single(g => g.GenderId == "male").GenderName, r.Languages.Single(l => l.LanguageId == "TH").LanguageName);
        }

        [Fact]
        public void FullSyncSendsActiveRowsInTheLanguage()
        {
            var tag = Seed();

            var r = new MasterDataLogic().GetMasterData(new SyncMasterDataRequest { Language = "en" });

            // Insurers and parties at fault are sent inactive ones too on a full sync.
            Assert.Equal("new,old|new,old|new,old|new,old|new,old|new,old|new,off,old|new,off,old", Mine(r, tag));
            Assert.Equal("Crash|Front|Testland|Insurer|Male|Thai", Names(r, tag));
            Assert.Contains(r.PartyAtFault, t => t.PartyFaultName == "Fault" + tag + "new");
            // Criteria comes back as the service's current time in "yyyy-MM-dd HH:mm:ss", which a
            // later delta request can send.
            Assert.True(DateTime.Now - DateTime.ParseExact(r.Criteria, "yyyy-MM-dd HH:mm:ss", null) < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void DeltaSendsRowsChangedAfterCriteriaInactiveTooInThaiByDefault()
        {
            var tag = Seed();

            // No Language is given, so the names come back in the default language, the
            // Thai-script ones seeded in Seed.
            var r = new MasterDataLogic().GetMasterData(new SyncMasterDataRequest { Criteria = "2030-01-01 00:00:00" });

            // "old" is left out because it was never updated, while "off" is sent in every list
            // despite being inactive.
            Assert.Equal("new,off|new,off|new,off|new,off|new,off|new,off|new,off|new,off", Mine(r, tag));
            Assert.Equal("ชน|หน้ารถ|ทดสอบ|ประกัน|ชาย|ไทย", Names(r, tag));
            Assert.False(r.CarBrands.Single(t => t.CarBrandId == tag + "off").isActive);
        }

        [Fact]
        public void UnparsableCriteriaGivesAFullSync()
        {
            var tag = Seed();

            // The "T" separator does not match "yyyy-MM-dd HH:mm:ss", so the Criteria cannot be
            // parsed and the service falls back to a full sync. That is why "old" is present and
            // "off" missing in the first lists.
            var r = new MasterDataLogic().GetMasterData(new SyncMasterDataRequest { Language = "en", Criteria = "2030-01-01T00:00:00" });

            Assert.StartsWith("new,old|new,old|", Mine(r, tag));
        }
    }
}
