/*
 * Maps a PK_Province row keyed by a string code, with name and optional geoID;
 * CarInfo.carRegisProvinceCode refers to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MideFen.DataAccess.Entity
{
    [Table("PK_Province")]
    public class Province
    {
        [Key]
        public string provinceCode { get; set; }

        public string provinceName { get; set; }

        public int? geoID { get; set; }
    }
}
