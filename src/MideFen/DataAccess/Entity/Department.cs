using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MideFen.DataAccess.Entity
{
    [Table("PK_Department")]
    public class Department
    {
        [Key]
        public int depId { get; set; }

        // Company (Company.comId) this department belongs to.
        public int comId { get; set; }

        // Matched against the prefix of a task's Ref2; "999" marks the company's fallback department.
        public string prefixCode { get; set; }

        // One address or several separated by ';'.
        public string Email { get; set; }
    }
}
