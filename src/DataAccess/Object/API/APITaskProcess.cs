/*
 * Names a task process; the id is a string here, unlike the nullable int used elsewhere.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APITaskProcess
    {
        public string TaskProcessId { get; set; }
        public string TaskProcessName { get; set; }
    }
}
