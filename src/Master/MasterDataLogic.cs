/*
 * Builds one sync payload of master data for a client, in the language and since the time given in
 * the request. GetMasterData turns the request into a language code and an optional last-update
 * time and hands them to one logic class per table, all sharing this class's single context. It
 * then adds gender and language lists built in memory. The returned Criteria is the server's
 * current time in the same format the request is parsed with, so a client can send it back to
 * receive only rows changed since.
 */
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using System;
using System.Collections.Generic;

namespace BelteDor.Business.Master
{
    public class MasterDataLogic
    {
        private MyContext _context = null;

        public MasterDataLogic()
        {
            this._context = new BelteDor.DataAccess.MyContext();
        }

        /// <summary>
        /// Built in code rather than read from storage, so it is returned whole on every call
        /// whatever the last-update time; "none" sorts at 100 and the other two at 99. Any language
        /// other than "TH", compared after upper-casing, gets the English names, and a null
        /// language throws.
        /// </summary>
        private List<SyncGender> GetGenders(string language)
        {
            var model = new List<SyncGender>();

            model.Add(new SyncGender()
            {
                GenderId = "none",
                GenderName = (language.ToUpper() == "TH" ? "ไม่ระบุ" : "Prefer not to disclose"),
                Sort = 100,
                IsActive = true
            });
            model.Add(new SyncGender()
            {
                GenderId = "male",
                GenderName = (language.ToUpper() == "TH" ? "ชาย" : "Male"),
                Sort = 99,
                IsActive = true
            });
            model.Add(new SyncGender()
            {
                GenderId = "female",
                GenderName = (language.ToUpper() == "TH" ? "หญิง" : "Female"),
                Sort = 99,
                IsActive = true
            });

            return model;
        }

        private List<SyncLanguage> GetLanguage(string language)
        {
            var model = new List<SyncLanguage>();

            model.Add(new SyncLanguage()
            {
                LanguageId = "TH",
                LanguageName = (language.ToUpper() == "TH" ? "ไทย" : "Thai"),
                Sort = 99,
                IsActive = true
            });
            model.Add(new SyncLanguage()
            {
                LanguageId = "EN",
                LanguageName = (language.ToUpper() == "TH" ? "อังกฤษ" : "English"),
                Sort = 99,
                IsActive = true
            });

            return model;
        }

        public SyncMasterDataResponse GetMasterData(SyncMasterDataRequest request)
        {
            // Stays TH when the request is null or its Language is null or empty.
            string language = "TH";
            if (request != null && !string.IsNullOrEmpty(request.Language))
            {
                language = request.Language;
            }

            DateTime? lastUpdate = null;
            DateTime parseDate = new DateTime();
            var comId = new Guid("13b00d32-d761-4eaa-9bb5-e6fe4905d04c");
            if (request != null)
            {
                // An empty, null or differently formatted Criteria leaves lastUpdate null, which
                // makes each table query return its full list rather than only changed rows.
                if (DateTime.TryParseExact(request.Criteria, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parseDate))
                {
                    lastUpdate = parseDate;
                }

                if (request.comid != null)
                {
                    // A comid that is not a valid Guid string makes the Guid constructor throw,
                    // and nothing in this method catches it.
                    comId = new Guid(request.comid);
                }
            }

            var resp = new SyncMasterDataResponse();
            var carBrandLogic = new CarBrandLogic(this._context);
            var carModelLogic = new CarModelLogic(this._context);
            var carTypeLogic = new CarTypeLogic(this._context);
            var causeOfLossLogic = new CauseOfLossLogic(this._context, language);
            var insurerLogic = new InsurerLogic(this._context, language);
            var provinceLogic = new ProvinceLogic(this._context);
            var pictureTypeLogic = new TaskConsumerLogic(this._context);
            var partyAtFault = new PartyAtFaultLogic(this._context);

            resp.CarBrands = carBrandLogic.GetCarBrands(lastUpdate);
            resp.CarModels = carModelLogic.GetCarModels(lastUpdate);
            resp.CarTypes = carTypeLogic.GetCarTypes(lastUpdate);
            resp.CauseOfLosses = causeOfLossLogic.GetCauseOfLosses(lastUpdate);
            resp.Insurers = insurerLogic.GetInsurers(lastUpdate);
            resp.Provinces = provinceLogic.GetProvinces(language, lastUpdate);
            resp.PictureType = pictureTypeLogic.GetPictureTypes(language, lastUpdate);
            resp.PartyAtFault = partyAtFault.GetPartyAtFaults(language, lastUpdate);
            resp.Genders = this.GetGenders(language);
            resp.Languages = this.GetLanguage(language);
            resp.IsDisplayUberPromotionCode = false;
            resp.Criteria = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            return resp;
        }
    }
}
