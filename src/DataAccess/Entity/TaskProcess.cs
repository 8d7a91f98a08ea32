/*
 * Maps the lookup of process steps with a name and an English name, tied to a task type through
 * TaskTypeId and ordered by Sort.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("TaskProcess")]
    public class TaskProcess
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int TaskProcessId { get; set; }

        public string TaskProcessName { get; set; }
        public string TaskProcessNameEn { get; set; }
        public string TaskTypeId { get; set; }
        public int? Sort { get; set; }
        public bool? IsActive { get; set; }
    }
}
