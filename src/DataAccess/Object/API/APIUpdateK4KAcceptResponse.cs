/*
 * Returns the id of the task the accept step worked on.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APIUpdateK4KAcceptResponse
    {
        public string TaskId { get; set; }
    }
}
