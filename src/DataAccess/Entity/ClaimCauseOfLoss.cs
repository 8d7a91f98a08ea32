/*
 * Pairs a task with one CauseOfLoss row; Task.ClaimCauseOfLosses collects every row whose TaskId
 * equals the task's key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("ClaimCauseOfLoss")]
    public class ClaimCauseOfLoss
    {
        /// <summary>
        /// Generated by the database, so several causes can be stored for the same task.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public string TaskId { get; set; }
        public string CauseId { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreateBy { get; set; }
        public DateTime UpdateDate { get; set; }
        public string UpdateBy { get; set; }

        [ForeignKey("CauseId")]
        public virtual CauseOfLoss CauseOfLoss { get; set; }
    }
}
