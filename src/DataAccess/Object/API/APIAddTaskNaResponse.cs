/*
 * Returns a task id as a string.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APIAddTaskNaResponse
    {
        public string TaskId { get; set; }
    }
}
