/*
 * Maps one cargo claim task row. Its key TaskId is supplied by the caller, not the database. The
 * row links to its current step in TaskProcess, to an Insurer, to the accident Province, and to
 * the cause-of-loss rows that carry the same TaskId. The navigation properties are virtual, so
 * Entity Framework can load them lazily when proxy creation is on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("TaskCargo")]
    public class TaskCargo
    {
        /// <summary>
        /// With DatabaseGeneratedOption.None the value must be set before the row is added, and a
        /// second insert with the same TaskId clashes on the key.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string TaskId { get; set; }

        public Guid AccId { get; set; }
        public string TaskTypeId { get; set; }
        /// <summary>
        /// This is not nullable, so every task row needs a TaskProcess step, and the TaskProcess
        /// navigation below resolves through it.
        /// </summary>
        public int TaskProcessId { get; set; }
        public string InsId { get; set; }
        public Guid? AppId { get; set; }
        public string PolicyCode { get; set; }
        public string CarRegisTruck { get; set; }
        public string CarryProduct { get; set; }
        public DateTime? AccidentDate { get; set; }
        public string AccidentPlace { get; set; }
        public string AccidentProvinceCode { get; set; }
        public string AccidentAmphurCode { get; set; }
        public string AccidentDistrictCode { get; set; }
        public string AccidentDesc { get; set; }
        public string AccidentDamage { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string DriverFirstName { get; set; }
        public string DriverLastName { get; set; }
        public string DriverPhoneNumber { get; set; }
        public string InformerFirstName { get; set; }
        public string InformerLastName { get; set; }
        public string InformerPhoneNumber { get; set; }
        public string Note { get; set; }
        public DateTime? CreateDate { get; set; }
        public string CreateBy { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string UpdateBy { get; set; }

        [ForeignKey("TaskProcessId")]
        public virtual TaskProcess TaskProcess { get; set; }

        [ForeignKey("InsId")]
        public virtual Insurer Insurer { get; set; }

        // Province of the accident (AccidentProvinceCode).
        [ForeignKey("AccidentProvinceCode")]
        public virtual Province Province { get; set; }

        /// <summary>
        /// The attribute names TaskId on CargoClaimCauseOfLoss as the column pointing back to this
        /// task, so the list holds the rows whose TaskId equals this one.
        /// </summary>
        [ForeignKey("TaskId")]
        public virtual List<CargoClaimCauseOfLoss> CargoClaimCauseOfLosses { get; set; }
    }
}
