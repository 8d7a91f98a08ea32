/*
 * Shapes an inspection task for the API reply. Several related records appear twice: once as a raw
 * id or code (PolicyInsId, CarBrandId, CarModelId, CarRegisProvinceCode) and once as the matching
 * Sync object with its name and details. Ids, mileage and coordinates are all strings, and the
 * signature picture is kept apart from the Pictures list.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APITaskInspectionDetailResponse
    {
        public string TaskId { get; set; }
        public string AccId { get; set; }
        public APITaskProcess TaskProcess { get; set; }
        public string PolicyInsId { get; set; }
        public SyncInsurer PolicyInsurer { get; set; }
        public string PolicyFirstName { get; set; }
        public string PolicyLastName { get; set; }
        public string PolicyPhoneNumber { get; set; }
        public string CarBrandId { get; set; }
        public SyncCarBrand CarBrand { get; set; }
        public string CarModelId { get; set; }
        public SyncCarModel CarModel { get; set; }
        public string CarRegisFront { get; set; }
        public string CarRegisBack { get; set; }
        public string CarRegisProvinceCode { get; set; }
        public SyncProvince CarRegisProvince { get; set; }
        public string CarMile { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Ref1 { get; set; }
        public string Ref2 { get; set; }
        public APITaskPicture PictureSignature { get; set; }
        public List<APITaskPicture> Pictures { get; set; }
    }
}
