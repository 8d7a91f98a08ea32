/*
 * A car of an account: the plate in two parts with its province code, plus brand and model codes.
 * Each code is mapped to a navigation property by its ForeignKey attribute.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("CarInfo")]
    public class CarInfo
    {
        /// <summary>
        /// Generated by the database, so it is known only after SaveChanges; CarPolicy.CarId takes
        /// this same value.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int CarId { get; set; }

        public Guid AccId { get; set; }
        public string CarRegisFront { get; set; }
        public string CarRegisBack { get; set; }
        public string CarRegisProvinceCode { get; set; }
        public string CarBrandId { get; set; }
        public string CarModelId { get; set; }
        public bool? IsActive { get; set; }
        public DateTime? CreateDate { get; set; }
        public string CreateBy { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string UpdateBy { get; set; }

        /// <summary>
        /// Each ForeignKey attribute names the column on this class that the navigation reads; for
        /// example, CarRegisProvinceCode "10" loads the Province row with that code.
        /// </summary>
        [ForeignKey("CarRegisProvinceCode")]
        public virtual Province CarRegisProvince { get; set; }

        [ForeignKey("CarBrandId")]
        public virtual CarBrand CarBrand { get; set; }

        [ForeignKey("CarModelId")]
        public virtual CarModel CarModel { get; set; }

        // One optional policy row per car, sharing the car's key (configured in MyContext).
        public virtual CarPolicy CarPolicy { get; set; }
    }
}
