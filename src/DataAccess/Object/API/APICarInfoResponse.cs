/*
 * Wraps a single APICarInfo as the response body.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APICarInfoResponse
    {
        public APICarInfo Car { get; set; }
    }
}
