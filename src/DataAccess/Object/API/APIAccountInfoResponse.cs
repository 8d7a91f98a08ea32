/*
 * Wraps one APIAccountInfo as the response body.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APIAccountInfoResponse
    {
        public APIAccountInfo AccountInfo { get; set; }
    }
}
