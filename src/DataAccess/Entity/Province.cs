/*
 * A province lookup row keyed by caller-chosen text ProvinceCode, as "10" in the seeded data.
 * CarInfo and Task point to it for the plate's province, and Task also for the accident place.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("Province")]
    public class Province
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string ProvinceCode { get; set; }

        public string ProvinceName { get; set; }
        public string ProvinceNameEn { get; set; }
        public string ProvinceTitle { get; set; }
        public int? GeoID { get; set; }
        public int? Sort { get; set; }
        public bool? IsActive { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? UpdateDate { get; set; }
    }
}
