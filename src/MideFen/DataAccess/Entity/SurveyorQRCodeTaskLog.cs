/*
 * Maps a PK_SurveyorQRCodeTaskLog row linking a generated code and a task id to a customer account
 * and, optionally, a surveyor account.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MideFen.DataAccess.Entity
{
    [Table("PK_SurveyorQRCodeTaskLog")]
    public class SurveyorQRCodeTaskLog
    {
        [Key]
        public int Id { get; set; }

        public string TaskGenerateCode { get; set; }

        public string TaskId { get; set; }

        public Guid CustomerAccId { get; set; }

        /// <summary>
        /// Nullable, unlike CustomerAccId, so a row can be stored before any surveyor account is
        /// recorded.
        /// </summary>
        public Guid? SurveyorAccId { get; set; }
    }
}
