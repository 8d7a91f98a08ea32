/*
 * Maps the PK_Account table, with acc_id as the Guid key and first and last name columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MideFen.DataAccess.Entity
{
    [Table("PK_Account")]
    public class Account
    {
        [Key]
        public Guid acc_id { get; set; }

        public string first_name { get; set; }

        public string last_name { get; set; }
    }
}
