/*
 * Maps a PK_TaskType row: a string type id, as held by Task.taskTypeId and named in
 * EnumTaskTypeName, with a name and a sort value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MideFen.DataAccess.Entity
{
    [Table("PK_TaskType")]
    public class TaskType
    {
        [Key]
        public string taskTypeId { get; set; }

        public string taskTypeName { get; set; }

        public int? sort { get; set; }
    }
}
