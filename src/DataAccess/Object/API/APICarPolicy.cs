/*
 * Policy details of a car. PolicyInsId holds the insurer id while PolicyInsurer holds the insurer
 * object, and the start and end dates travel as strings.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APICarPolicy
    {
        public string PolicyInsId { get; set; }
        public SyncInsurer PolicyInsurer { get; set; }
        public string PolicyType { get; set; }
        public string PolicyCode { get; set; }
        public string PolicyStartDate { get; set; }
        public string PolicyEndDate { get; set; }
        public string OwnerFirstName { get; set; }
        public string OwnerLastName { get; set; }
        public string OwnerPhoneNumber { get; set; }
    }
}
