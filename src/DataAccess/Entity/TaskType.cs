/*
 * Maps the lookup of task types; the string key TaskTypeId is set by the caller, Sort gives an
 * order and IsActive gives a flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("TaskType")]
    public class TaskType
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string TaskTypeId { get; set; }

        public string TaskTypeName { get; set; }
        public int? Sort { get; set; }
        public bool? IsActive { get; set; }
    }
}
