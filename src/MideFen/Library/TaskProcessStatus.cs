using System;

namespace MideFen.Library
{
    // Values are TaskProcess ids (stored as Task/TaskCargo.TaskProcessId).
    public enum TaskProcessStatus
    {
        // First state of a cargo task: a draft, kept out of every list (they drop process 0)
        // until it is submitted.
        WAIT_FOR_JOB = 0
    }
}
