/*
 * Maps a PK_Inspection row, keyed by ispId, with two text fields; Task.ispId links a task to one
 * such row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MideFen.DataAccess.Entity
{
    [Table("PK_Inspection")]
    public class Inspection
    {
        [Key]
        public int ispId { get; set; }

        public string ispPolicyPerson { get; set; }

        public string ispVPolicyNo { get; set; }
    }
}
