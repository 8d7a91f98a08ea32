/*
 * Maps a PK_TaskProcess row: an integer process id, as used by Task.taskProcessId and
 * TaskProcessStatus, with its name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MideFen.DataAccess.Entity
{
    [Table("PK_TaskProcess")]
    public class TaskProcess
    {
        [Key]
        public int taskProcessId { get; set; }

        public string taskProcessName { get; set; }
    }
}
