/*
 * Car as sent to clients: the registration in two parts, province, brand and model as sync
 * objects, and its policy.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APICarInfo
    {
        public int CarId { get; set; }
        public string CarRegisFront { get; set; }
        public string CarRegisBack { get; set; }
        public SyncProvince CarProvince { get; set; }
        public SyncCarBrand CarBrand { get; set; }
        public SyncCarModel CarModel { get; set; }
        public APICarPolicy CarPolicy { get; set; }
    }
}
