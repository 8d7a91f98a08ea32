using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APITaskBikeInfoResponse
    {
        public string TaskID { get; set; }
        public APITaskType TaskType { get; set; }
        public APITaskProcess TaskProcess { get; set; }
        public string CreateDate { get; set; }
        public string CarRegis { get; set; }
        public APIProvince CarRegisProvice { get; set; }
        public SyncCarBrand CarBrand { get; set; }
        public SyncCarModel CarModel { get; set; }
        public string CarYear { get; set; }
        public SyncInsurer PolicyInsurer { get; set; }
        public string PolicyNo { get; set; }
        public string PolicyOwner { get; set; }
        public APIClaimInfo ClaimInfo { get; set; }
        public string ScheduleDate { get; set; }
        public string ScheduleDateText { get; set; }
        public string ScheduleTimeText { get; set; }
        public string ScheduleLatitude { get; set; }
        public string ScheduleLongitude { get; set; }
        public string SchedulePlance { get; set; }
        public string SurveyorName { get; set; }
        public List<APITaskPicture> TaskPictures { get; set; }
    }
}
