/*
 * Maps a car row of PK_CarInfo with registration, brand, model, year and policy fields. Three
 * string key columns each back a virtual navigation property, to Province, CarBrand and CarModel,
 * linked by the column named in its ForeignKey attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MideFen.DataAccess.Entity
{
    [Table("PK_CarInfo")]
    public class CarInfo
    {
        [Key]
        public int carId { get; set; }

        public string carRegis { get; set; }

        public string carRegisProvinceCode { get; set; }

        public string carBrandId { get; set; }

        public string carModelId { get; set; }

        /// <summary>
        /// Nullable, so a car can be stored without a year; the policy dates are nullable the same
        /// way.
        /// </summary>
        public int? carYear { get; set; }

        public string policyNo { get; set; }

        public string policyOwner { get; set; }

        public string policyClaimNo { get; set; }

        public string policyInsurerId { get; set; }

        public DateTime? policyStartDate { get; set; }

        public DateTime? policyEndDate { get; set; }

        /// <summary>
        /// The attribute names the scalar column that holds the key, so carRegisProvinceCode and
        /// this property describe one relationship.
        /// </summary>
        [ForeignKey("carRegisProvinceCode")]
        public virtual Province carRegisProvince { get; set; }

        [ForeignKey("carBrandId")]
        public virtual CarBrand carBrand { get; set; }

        [ForeignKey("carModelId")]
        public virtual CarModel carModel { get; set; }
    }
}
