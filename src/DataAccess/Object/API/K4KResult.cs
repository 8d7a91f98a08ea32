/*
 * Pairs a Result status with the matched PolicyResult.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class K4KResult
    {
        public Result result { get; set; }
        public PolicyResult policy { get; set; }
    }
}
