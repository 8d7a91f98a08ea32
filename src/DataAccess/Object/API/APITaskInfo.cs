/*
 * Flat task summary in which every field is a string, including TaskProcessId, which is an int in
 * the entity. The car and the insurer appear by name rather than by id. Both the accident moment
 * and the creation moment come as a date, a combined value and a time.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APITaskInfo
    {
        public string TaskId { get; set; }
        public string TaskTypeId { get; set; }
        public string TaskProcessId { get; set; }
        public string TaskProcessName { get; set; }
        public string InsurerName { get; set; }
        public string PolicyCode { get; set; }
        public string CarBrandName { get; set; }
        public string CarModelName { get; set; }
        public string CarRegisFront { get; set; }
        public string CarRegisBack { get; set; }
        public string CarRegisProvinceName { get; set; }
        public string CarRegisTruck { get; set; }
        public string AccidentDate { get; set; }
        public string AccidentDateTime { get; set; }
        public string AccidentTime { get; set; }
        public string CreateDate { get; set; }
        public string CreateDateTime { get; set; }
        public string CreateTime { get; set; }
    }
}
