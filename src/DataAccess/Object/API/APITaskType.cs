/*
 * Names a task type, with an optional Sort value for ordering.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APITaskType
    {
        public string TaskTypeId { get; set; }
        public string TaskTypeName { get; set; }
        public int? Sort { get; set; }
    }
}
