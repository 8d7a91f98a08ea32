/*
 * One item of a claim, with name and description, tied to its task by the TaskId column that
 * Task.ClaimItems uses. The database generates Id, and both dates are non-nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("ClaimItem")]
    public class ClaimItem
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public string TaskId { get; set; }
        public string ItemName { get; set; }
        public string ItemDesc { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreateBy { get; set; }
        public DateTime UpdateDate { get; set; }
        public string UpdateBy { get; set; }
    }
}
