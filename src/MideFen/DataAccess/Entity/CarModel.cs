/*
 * Maps a PK_CarModel row: a model keyed by a string id with its name, referenced by
 * CarInfo.carModelId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MideFen.DataAccess.Entity
{
    [Table("PK_CarModel")]
    public class CarModel
    {
        [Key]
        public string carModelId { get; set; }

        public string carModelName { get; set; }
    }
}
