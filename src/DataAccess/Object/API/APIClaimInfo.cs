/*
 * Claim summary in text form; the accident date appears once as AccidentDate and again split into
 * separate date and time texts.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APIClaimInfo
    {
        public string AccidentDetail { get; set; }
        public string PolicyClaimNo { get; set; }
        public string ResultCaseDescription { get; set; }
        public string AccidentDate { get; set; }
        public string AccidentDateText { get; set; }
        public string AccidentTimeText { get; set; }
    }
}
