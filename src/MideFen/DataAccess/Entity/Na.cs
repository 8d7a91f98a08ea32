/*
 * Maps a PK_Na row holding accident detail text and an optional link to a ResultCase; Task.naId
 * links a task here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MideFen.DataAccess.Entity
{
    [Table("PK_Na")]
    public class Na
    {
        [Key]
        public int naId { get; set; }

        public string naAccidentDetail { get; set; }

        /// <summary>
        /// Nullable, so a row can exist without a result case.
        /// </summary>
        public int? resultCaseId { get; set; }

        [ForeignKey("resultCaseId")]
        public virtual ResultCase resultCase { get; set; }
    }
}
