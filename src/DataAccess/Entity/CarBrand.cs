/*
 * A car brand lookup row whose text key BrandId is chosen by the caller, as "B01" in the seeded
 * data. CarModel and CarInfo point to it through CarBrandId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("CarBrand")]
    public class CarBrand
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string BrandId { get; set; }

        public string BrandName { get; set; }
        public string Logo { get; set; }
        public int? Sort { get; set; }
        public bool? IsActive { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? UpdateDate { get; set; }
    }
}
