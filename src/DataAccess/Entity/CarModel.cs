/*
 * A car model lookup row keyed by a caller-chosen text id and tied to its brand by CarBrandId, as
 * model "M01" under brand "B01" in the seeded data. Sort and IsActive may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("CarModel")]
    public class CarModel
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string CarModelId { get; set; }

        public string CarModelName { get; set; }
        public string CarBrandId { get; set; }
        public int? Sort { get; set; }
        public bool? IsActive { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? UpdateDate { get; set; }

        [ForeignKey("CarBrandId")]
        public virtual CarBrand CarBrand { get; set; }
    }
}
