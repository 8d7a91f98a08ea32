/*
 * Carries one task row whose related records come as entity objects (TaskProcess, Insurer,
 * CarBrand, CarModel, Province) rather than ids, next to plain string keys. The account id, dates
 * and process id are nullable, so a row that lacks any of them still fits the shape.
 */
using BelteDor.DataAccess.Entity;
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    // Common row shape of car tasks and cargo tasks, so both can be queried as one union.
    public class APITaskInfoPool
    {
        public string TaskId { get; set; }
        public string TaskTypeId { get; set; }
        public Guid? AccId { get; set; }
        public DateTime? CreateDateSort { get; set; }
        public DateTime? UpdateDate { get; set; }
        public DateTime? AccidentDateFilter { get; set; }
        /// <summary>
        /// Nullable, so a row with no process id keeps null rather than 0.
        /// </summary>
        public int? TaskProcessIdFilter { get; set; }
        public TaskProcess TaskProcess { get; set; }
        public Insurer Insurer { get; set; }
        public string PolicyCode { get; set; }
        public CarBrand CarBrand { get; set; }
        public CarModel CarModel { get; set; }
        public string CarRegisFront { get; set; }
        public string CarRegisBack { get; set; }
        public Province CarRegisProvince { get; set; }
        public string CarRegisTruck { get; set; }
    }
}
