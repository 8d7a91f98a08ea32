/*
 * Holds the text blocks of a slip template: notice, driver and deduct titles, the insurance
 * approver and a footer.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APITemplateESlip
    {
        public string NoticeTitle { get; set; }
        public string DriverTitle { get; set; }
        public string DeductTitle { get; set; }
        public string InsuranceApprover { get; set; }
        public string Footer { get; set; }
    }
}
