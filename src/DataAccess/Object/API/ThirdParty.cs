/*
 * Describes the other side of a K4K case: case number, insurer code and name, policy number, whole
 * car plate with a long and a short province, and owner and driver names and phone numbers. Unlike
 * PolicyOwner, it has an insurer name but no split plate fields and no case time.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class ThirdParty
    {
        public string caseNumber { get; set; }
        public string insurerCode { get; set; }
        public string insurerName { get; set; }
        public string policyNo { get; set; }
        public string carLicenseNo { get; set; }
        public string carLicenseProvince { get; set; }
        public string carLicenseProvinceShort { get; set; }
        public string ownerFirstName { get; set; }
        public string ownerLastName { get; set; }
        public string ownerMobileNo { get; set; }
        public string driverFirstName { get; set; }
        public string driverLastName { get; set; }
        public string driverMobileNo { get; set; }
    }
}
