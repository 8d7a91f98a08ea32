/*
 * Maps a PK_Insurer row keyed by the string InsID, with name and logo; Task.insId and
 * Company.insId refer to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MideFen.DataAccess.Entity
{
    [Table("PK_Insurer")]
    public class Insurer
    {
        [Key]
        public string InsID { get; set; }

        public string InsName { get; set; }

        public string logo { get; set; }
    }
}
