/*
 * Maps one row for each process step recorded for a cargo task, with position and creator; the
 * database numbers each row through the identity key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("TaskCargoProcessLog")]
    public class TaskCargoProcessLog
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        // Not a foreign key: call-center rows are stored with an empty TaskId.
        public string TaskId { get; set; }

        /// <summary>
        /// Matches TaskProcess.TaskProcessId by value only, since no navigation is mapped for it.
        /// </summary>
        public int TaskProcessId { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreateBy { get; set; }
    }
}
