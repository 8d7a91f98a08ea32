/*
 * A cause-of-loss lookup row that CargoClaimCauseOfLoss refers to by CauseId. It holds names in
 * two columns, a group and a sort order; unlike CauseOfLoss it has no date columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("CargoCauseOfLoss")]
    public class CargoCauseOfLoss
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string CauseId { get; set; }

        public string CauseName { get; set; }
        public string CauseNameEn { get; set; }
        public string CauseGroup { get; set; }
        public int? Sort { get; set; }
        public bool? IsActive { get; set; }
    }
}
