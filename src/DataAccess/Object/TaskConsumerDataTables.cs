/*
 * Flattens a task into one table row of strings. Type, process and insurer each come as an id and
 * name pair, and the create and update dates are already text. TaskProcessId alone is a nullable
 * int, and IsSendInsurance is a string, not a bool.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object
{
    public class TaskConsumerDataTables
    {
        public string TaskId { get; set; }
        public string TaskTypeId { get; set; }
        public string TaskTypeName { get; set; }
        public int? TaskProcessId { get; set; }
        public string TaskProcessName { get; set; }
        public string InsId { get; set; }
        public string InsName { get; set; }
        public string CarRegisFront { get; set; }
        public string PolicyCode { get; set; }
        public string Ref1 { get; set; }
        public string Ref2 { get; set; }
        public string PrefixRef2 { get; set; }
        public string FirstName { get; set; }
        public string IsSendInsurance { get; set; }
        public string CreateDate { get; set; }
        public string UpdateDate { get; set; }
    }
}
