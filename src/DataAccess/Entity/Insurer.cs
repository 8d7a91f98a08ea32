/*
 * An insurer row keyed by caller-chosen text InsID, such as "IN0066". CarPolicy.PolicyInsId and
 * Task.InsId refer to it, and its feature switches sit in the ConfigFeature row with the same key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("Insurer")]
    public class Insurer
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string InsID { get; set; }

        public string InsName { get; set; }
        public string InsNameEn { get; set; }
        public string InsTel { get; set; }
        public string Logo { get; set; }
        /// <summary>
        /// Sort, IsActive and UpdateDate are nullable, while CreateDate is required.
        /// </summary>
        public int? Sort { get; set; }
        public bool? IsActive { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreateBy { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string UpdateBy { get; set; }

        // One optional settings row per insurer, sharing its key (configured in MyContext).
        public virtual ConfigFeature ConfigFeature { get; set; }
    }
}
