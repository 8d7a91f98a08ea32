/*
 * Asks for a policy by insurer, policy number, car plate (whole or split into front and back, with
 * a long or short province) and driver details, using snake_case field names.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class PolicyRequest
    {
        public string insurer_id { get; set; }
        public string policy_no { get; set; }
        public string car_license_no { get; set; }
        public string car_license_no_front { get; set; }
        public string car_license_no_back { get; set; }
        public string car_license_province { get; set; }
        public string car_license_province_short { get; set; }
        public string driver_first_name { get; set; }
        public string driver_last_name { get; set; }
        public string driver_mobile_no { get; set; }
    }
}
