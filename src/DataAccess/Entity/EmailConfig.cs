/*
 * An e-mail setting for an insurer and task type, as the example seeds for InsId "IN0066" and
 * TaskTypeId "NA". The database generates Id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("EmailConfig")]
    public class EmailConfig
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// InsId and TaskTypeId are plain text columns; no navigation to Insurer or TaskType is
        /// mapped here.
        /// </summary>
        public string InsId { get; set; }
        public string TaskTypeId { get; set; }
        public string Emailconfig { get; set; }
        public bool? IsActive { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreateBy { get; set; }
        public DateTime UpdateDate { get; set; }
        public string UpdateBy { get; set; }
    }
}
