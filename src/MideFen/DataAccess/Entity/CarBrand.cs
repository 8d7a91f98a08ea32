/*
 * Maps a row of the PK_CarBrand table: a brand keyed by a string id, with its display name and
 * logo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MideFen.DataAccess.Entity
{
    [Table("PK_CarBrand")]
    public class CarBrand
    {
        [Key]
        public string carBrandId { get; set; }

        public string carBrandName { get; set; }

        public string logo { get; set; }
    }
}
