/*
 * Returns only the id of a K4K task, as a string.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APITaskK4KInfoResponse
    {
        public string TaskId { get; set; }
    }
}
