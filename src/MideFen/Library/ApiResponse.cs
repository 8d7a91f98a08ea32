using System;
using System.Collections.Generic;
using System.Net;

namespace MideFen.Library
{
    public class ApiResponse
    {
        public HttpStatusCode StatusCode { get; set; }
        // The response body; empty when there is none.
        public string ResponseContent { get; set; }
    }
}
