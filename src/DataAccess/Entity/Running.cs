/*
 * Holds the settings and current counter of a numbering sequence: type, format, prefix, RunningNo,
 * number length and a year flag. The database generates Id, and every column except the strings is
 * non-nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("Running")]
    public class Running
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public int Running_type { get; set; }
        public string Running_format { get; set; }
        public string Prefix { get; set; }
        public int RunningNo { get; set; }
        public int LengthNumber { get; set; }
        public bool IsYear { get; set; }
        public bool IsActive { get; set; }
        public DateTime UpdateDate { get; set; }
        public string UpdateBy { get; set; }
    }
}
