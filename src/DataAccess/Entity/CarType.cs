/*
 * A car type lookup row keyed by a caller-chosen text CarTypeID. It holds a name, logo, sort
 * order, a nullable IsActive flag, and create and update dates.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("CarType")]
    public class CarType
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string CarTypeID { get; set; }

        public string CarTypeName { get; set; }
        public string Logo { get; set; }
        public int? Sort { get; set; }
        public bool? IsActive { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? UpdateDate { get; set; }
    }
}
