/*
 * Maps a PK_Company row with an integer key and the insurer id it belongs to; departments point
 * back to it through comId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MideFen.DataAccess.Entity
{
    [Table("PK_Company")]
    public class Company
    {
        [Key]
        public int comId { get; set; }

        // Insurer (Insurer.InsID) this company belongs to.
        public string insId { get; set; }
    }
}
