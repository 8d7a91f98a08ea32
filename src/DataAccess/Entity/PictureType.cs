/*
 * A picture type lookup row keyed by caller-chosen text PictureTypeId. It holds names in two
 * columns, a PictureGroup, sort order, a nullable IsActive flag, and create and update dates.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("PictureType")]
    public class PictureType
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string PictureTypeId { get; set; }

        public string PictureTypeName { get; set; }
        public string PictureTypeNameEn { get; set; }
        public string PictureGroup { get; set; }
        public int? Sort { get; set; }
        public bool? IsActive { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? UpdateDate { get; set; }
    }
}
