/*
 * A plain property bag with no behaviour of its own: a success flag, a Task entity, an optional
 * earlier account id, push settings, a count and an id string, set and read by callers.
 */
using BelteDor.Business.Utility;
using BelteDor.DataAccess.Entity;
using System;

namespace BelteDor.Business.Master
{
    public class TaskActionModel
    {
        public bool Success { get; set; }
        public Task Task { get; set; }
        public Guid? OldAssignAccId { get; set; }
        public bool IsSendPush { get; set; }
        public int TotalAssign { get; set; }
        public string TaskId { get; set; }
        public FCMNotification.EPushType PushType { get; set; }
    }
}
