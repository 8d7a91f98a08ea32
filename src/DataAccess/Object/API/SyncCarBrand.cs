/*
 * One car brand for master data sync; Sort and isActive are non-nullable here, unlike in
 * SyncCarModel.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class SyncCarBrand
    {
        public string CarBrandId { get; set; }
        public string CarBrandName { get; set; }
        public string Logo { get; set; }
        public int Sort { get; set; }
        public bool isActive { get; set; }
    }
}
