/*
 * Returns every master data list in one reply, from car brands through languages, plus a display
 * flag and a Criteria string. Each list holds the matching Sync type.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class SyncMasterDataResponse
    {
        public List<SyncCarBrand> CarBrands { get; set; }
        public List<SyncCarModel> CarModels { get; set; }
        public List<SyncCarType> CarTypes { get; set; }
        public List<SyncCauseOfLoss> CauseOfLosses { get; set; }
        public List<SyncInsurer> Insurers { get; set; }
        public List<SyncProvince> Provinces { get; set; }
        public List<SyncPictureType> PictureType { get; set; }
        public List<SyncPartyAtFault> PartyAtFault { get; set; }
        public List<SyncGender> Genders { get; set; }
        public List<SyncLanguage> Languages { get; set; }
        public bool IsDisplayUberPromotionCode { get; set; }
        /// <summary>
        /// Same name and type as the Criteria field of SyncMasterDataRequest.
        /// </summary>
        public string Criteria { get; set; }
    }
}
