/*
 * Maps a PK_ResultCase row: an integer-keyed name that Na.resultCaseId refers to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MideFen.DataAccess.Entity
{
    [Table("PK_ResultCase")]
    public class ResultCase
    {
        [Key]
        public int ResultCaseId { get; set; }

        public string ResultCaseName { get; set; }
    }
}
