/*
 * Tests the insurer master data logics: InsurerLogic add and edit, ConfigFeatureLogic's single
 * feature row per insurer, and the batch saves of EmailConfigLogic and TemplateESlipLogic. Each
 * test starts from its own insurer made by NewInsurer, so rows of other tests cannot match.
 * Results are read back through new logic instances. The batch tests first send a list containing
 * a null entry, to show that the whole batch is dropped, and then send a good list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelteDor.Business.Master;
using BelteDor.DataAccess.Entity;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class InsurerLogicTests
    {
        /// <summary>
        /// The insurer is created active by "admin", so later edits can show that the creator and
        /// creation date are kept.
        /// </summary>
        static string NewInsurer()
        {
            var id = TestData.Unique("IN");
            new InsurerLogic().AddEditInsurer(new Insurer { InsID = id, InsName = "ประกันภัย", IsActive = true }, "admin");
            return id;
        }

        [Fact]
        public void AddedInsurerIsFoundAndAnEditCopiesTheSentFields()
        {
            var id = NewInsurer();
            // The creation date is recorded here so the edit can be shown to leave it unchanged.
            var created = new InsurerLogic().GetInsurer(id).CreateDate;

            var edited = new InsurerLogic().AddEditInsurer(new Insurer { InsID = id, InsName = "Other", InsNameEn = "Other En", InsTel = "02-000", Logo = "other.png", Sort = 7, IsActive = false }, "editor");

            Assert.True(edited.Result, edited.Message);
            var insurer = new InsurerLogic().GetInsurerById(id, false);
            // The edit copies every sent field, including Sort and IsActive, keeps CreateBy and
            // CreateDate from the add, and records the editor in UpdateBy.
            Assert.Equal(new object[] { "Other", "Other En", "02-000", "other.png", 7, false, "admin", created, "editor" }, new object[] { insurer.InsName, insurer.InsNameEn, insurer.InsTel, insurer.Logo, insurer.Sort, insurer.IsActive, insurer.CreateBy, insurer.CreateDate, insurer.UpdateBy });
            // With true, GetInsurerById returns null for the insurer that the edit made inactive.
            Assert.Null(new InsurerLogic().GetInsurerById(id, true));
            // An unknown id makes GetInsurer throw InvalidOperationException instead of returning
            // null.
            Assert.Throws<InvalidOperationException>(() => new InsurerLogic().GetInsurer("missing"));
        }

        [Fact]
        public void SaveConfigFeatureUpdatesTheOneRowOfTheInsurerAndStampsTheInsurer()
        {
            var id = NewInsurer();
            // The insurer's update date from before the feature saves is compared later, to show
            // that saving a feature also stamps the insurer.
            var before = new InsurerLogic().GetInsurer(id).UpdateDate;

            var first = new ConfigFeatureLogic().SaveConfigFeature(new ConfigFeature { InsId = id, FeatureK4K = true, FeatureISP = true }, "admin");
            // The second save sends K4K false, leaves ISP unset and sets Lert, so the asserts can
            // tell whether fields are merged or overwritten.
            var second = new ConfigFeatureLogic().SaveConfigFeature(new ConfigFeature { InsId = id, FeatureK4K = false, FeatureLert = true }, "editor");

            Assert.True(first.Result != null && second.Result != null, first.Message + second.Message);
            var row = new ConfigFeatureLogic().GetConfigFeatureList().Single(t => t.InsId == id);
            // One row remains for the insurer. The second save overwrote every flag, including ISP
            // back to null, while CreateBy stays from the first save.
            Assert.Equal(new object[] { false, null, true, "admin", "editor" }, new object[] { row.FeatureK4K, row.FeatureISP, row.FeatureLert, row.CreateBy, row.UpdateBy });
            var insurer = new ConfigFeatureLogic().GetConfigFeatureById(id);
            // Saving the feature row also set the insurer's UpdateBy to the saver and moved its
            // UpdateDate forward.
            Assert.True(insurer.UpdateBy == "editor" && insurer.UpdateDate > before && insurer.ConfigFeature.FeatureLert == true);
            Assert.Contains(new ConfigFeatureLogic().GetInsureConfigFeatureList(), t => t.InsID == id);
            Assert.True(new InsurerLogic().GetInsurers().Single(t => t.InsurerId == id).ConfigFeature.FeatureLert);
        }

        [Fact]
        public void EmailConfigUpdateAndInsertCommitTogetherOrNotAtAll()
        {
            var id = NewInsurer();
            var logic = new EmailConfigLogic();
            logic.SaveEmailConfig(new List<EmailConfig> { new EmailConfig { InsId = id, TaskTypeId = "NA", Emailconfig = "old@ins.test", IsActive = true } }, "admin");
            var na = new EmailConfigLogic().GetEmailConfigByInsureIdAndTaskTypeId(id, "NA");
            // This builds an update of the existing NA row, identified by its Id, with a new
            // address.
            Func<string, EmailConfig> edit = mail => new EmailConfig { Id = na.Id, InsId = id, TaskTypeId = "NA", Emailconfig = mail, IsActive = true };
            Func<EmailConfig> isp = () => new EmailConfig { InsId = id, TaskTypeId = "ISP", Emailconfig = "isp@ins.test", IsActive = false };

            // Because the batch holds a null entry, it fails, and neither the edit nor the ISP
            // insert before that entry is kept.
            var failed = new EmailConfigLogic().SaveEmailConfig(new List<EmailConfig> { edit("lost@ins.test"), isp(), null }, "admin");
            Assert.Equal(new[] { "old@ins.test" }, new EmailConfigLogic().GetEmailConfigByInsureId(id).Select(t => t.Emailconfig));

            // The third entry belongs to another new insurer, so it must not appear among this
            // insurer's configs.
            var saved = new EmailConfigLogic().SaveEmailConfig(new List<EmailConfig> { edit("new@ins.test"), isp(), new EmailConfig { InsId = NewInsurer(), TaskTypeId = "NA", Emailconfig = "other@ins.test" } }, "editor");
            Assert.True(!failed.Result && saved.Result, saved.Message);
            Assert.Equal(new[] { "isp@ins.test", "new@ins.test" }, new EmailConfigLogic().GetEmailConfigByInsureId(id).Select(t => t.Emailconfig).OrderBy(m => m));
            var row = new EmailConfigLogic().GetEmailConfigById(na.Id);
            Assert.Equal(new[] { "new@ins.test", "admin", "editor" }, new[] { row.Emailconfig, row.CreateBy, row.UpdateBy });
            // The by-task-type lookup returns null for ISP, whose row was saved inactive.
            Assert.Null(new EmailConfigLogic().GetEmailConfigByInsureIdAndTaskTypeId(id, "ISP"));
            Assert.Equal(id, new EmailConfigLogic().GetEmailConfigByInsurer(id).InsID);
            // GetEmailConfigList still includes the inactive ISP row.
            Assert.Equal(new[] { "isp@ins.test", "new@ins.test" }, new EmailConfigLogic().GetEmailConfigList(id).Select(t => t.Emailconfig).OrderBy(m => m));
        }

        [Fact]
        public void ESlipOfTheInsurerElseOfIN0066AndSavedInOneTransaction()
        {
            var id = NewInsurer();
            var logic = new TemplateESlipLogic();
            logic.SaveTemplateESlip(new List<TemplateESlip> { new TemplateESlip { InsId = id, TaskTypeId = "NA", NoticeTitle = "old" } }, "admin");
            // The insurer has its own NA template, so the lookup returns that template rather than
            // a default.
            var own = logic.GetTemplateESlipByInsIdIfNullDefaultInsurerBeltedor(id, "NA");
            Func<string, TemplateESlip> edit = title => new TemplateESlip { Id = own.Id, InsId = id, TaskTypeId = "NA", NoticeTitle = title };

            // Where the insurer has no K4K template of its own, the lookup falls back to IN0066's
            // template. CARGO has a template under neither, so the lookup gives null.
            Assert.Equal(new[] { id, "IN0066" }, new[] { own.InsId, logic.GetTemplateESlipByInsIdIfNullDefaultInsurerBeltedor(id, "K4K").InsId });
            Assert.Null(logic.GetTemplateESlipByInsIdIfNullDefaultInsurerBeltedor(id, "CARGO"));

            // The null entry makes the whole batch fail, so the title stays "old" and no K4K row
            // is inserted.
            var failed = new TemplateESlipLogic().SaveTemplateESlip(new List<TemplateESlip> { edit("lost"), new TemplateESlip { InsId = id, TaskTypeId = "K4K" }, null }, "admin");
            Assert.Equal("old", new TemplateESlipLogic().GetTemplateESlipById(own.Id).NoticeTitle);

            var saved = new TemplateESlipLogic().SaveTemplateESlip(new List<TemplateESlip> { edit("new"), new TemplateESlip { InsId = id, TaskTypeId = "K4K", NoticeTitle = "k4k" } }, "editor");
            Assert.True(!failed.Result && saved.Result, saved.Message);
            Assert.Equal("new", new TemplateESlipLogic().GetTemplateESlipById(own.Id).NoticeTitle);
            Assert.Equal("k4k", new TemplateESlipLogic().GetTemplateESlipByInsIdIfNullDefaultInsurerBeltedor(id, "K4K").NoticeTitle);
            Assert.Contains(new TemplateESlipLogic().GetTemplateESlipList(), t => t.Id == own.Id);
        }
    }
}
