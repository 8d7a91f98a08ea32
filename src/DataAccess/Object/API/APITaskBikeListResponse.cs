/*
 * Wraps a list of APITaskBikesResponse items as the response body.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APITaskBikeListResponse
    {
        public List<APITaskBikesResponse> Tasks { get; set; }
    }
}
