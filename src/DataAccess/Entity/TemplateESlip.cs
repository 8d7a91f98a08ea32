/*
 * Maps the text blocks of an e-slip template, each given in a default version and an English
 * version. Each row carries InsId and TaskTypeId, so templates can differ by insurer and task
 * type.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("TemplateESlip")]
    public class TemplateESlip
    {
        /// <summary>
        /// The identity key is the only declared unique value; this mapping declares no uniqueness
        /// for the pair of InsId and TaskTypeId.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public string InsId { get; set; }
        public string TaskTypeId { get; set; }
        public string NoticeTitle { get; set; }
        public string NoticeTitleEn { get; set; }
        public string DeDuctTitle { get; set; }
        public string DeDuctTitleEn { get; set; }
        public string DriverTitle { get; set; }
        public string DriverTitleEn { get; set; }
        public string InsuranceApprover { get; set; }
        public string InsuranceApproverEn { get; set; }
        public string MessageResponse { get; set; }
        public string MessageResponseEn { get; set; }
        public string Footer { get; set; }
        public string FooterEn { get; set; }
        /// <summary>
        /// The audit dates are not nullable and must be set before saving.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public string CreateBy { get; set; }
        public DateTime UpdateDate { get; set; }
        public string UpdateBy { get; set; }
    }
}
