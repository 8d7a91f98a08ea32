/*
 * Wraps a list of APICarInfo as the response body.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APICarsResponse
    {
        public List<APICarInfo> Cars { get; set; }
    }
}
