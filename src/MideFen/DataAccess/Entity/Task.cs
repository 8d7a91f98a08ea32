/*
 * Maps a PK_Task row, the central record that ties a string-keyed task to its type, process state,
 * insurer, assigned account, and car, Na and inspection details. Each foreign-key column backs a
 * virtual navigation property named in its ForeignKey attribute. TaskPicture rows are joined
 * through their own TaskId column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MideFen.DataAccess.Entity
{
    [Table("PK_Task")]
    public class Task
    {
        [Key]
        public string taskId { get; set; }

        public string taskTypeId { get; set; }

        /// <summary>
        /// Holds a TaskProcess id; TaskProcessStatus gives named values for it, such as 0.
        /// </summary>
        public int? taskProcessId { get; set; }

        public string insId { get; set; }

        /// <summary>
        /// A nullable Guid, so a task can exist with no assigned account.
        /// </summary>
        public Guid? assignAccId { get; set; }

        public int? carId { get; set; }

        public int? naId { get; set; }

        public int? ispId { get; set; }

        public DateTime? AccidentDate { get; set; }

        public DateTime? createDate { get; set; }

        public DateTime? scheduleDate { get; set; }

        public string scheduleLatitude { get; set; }

        public string scheduleLongitude { get; set; }

        public string schedulePlance { get; set; }

        [ForeignKey("taskTypeId")]
        public virtual TaskType taskType { get; set; }

        [ForeignKey("taskProcessId")]
        public virtual TaskProcess taskProcess { get; set; }

        [ForeignKey("insId")]
        public virtual Insurer Insurers { get; set; }

        [ForeignKey("assignAccId")]
        public virtual Account assignAcc { get; set; }

        [ForeignKey("carId")]
        public virtual CarInfo CarInfo { get; set; }

        [ForeignKey("naId")]
        public virtual Na Na { get; set; }

        [ForeignKey("ispId")]
        public virtual Inspection Inspection { get; set; }

        /// <summary>
        /// On a collection the attribute names the column on TaskPicture, so the list holds the
        /// pictures whose TaskId equals this taskId.
        /// </summary>
        [ForeignKey("TaskId")]
        public virtual List<TaskPicture> TaskPicture { get; set; }
    }
}
