/*
 * An at-fault-party lookup row with an integer key that the caller supplies, since the database
 * does not generate it. It holds names in two columns, sort order and a nullable IsActive flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("PartyAtFault")]
    public class PartyAtFault
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int PartyFaultId { get; set; }

        public string PartyFaultName { get; set; }
        public string PartyFaultNameEn { get; set; }
        public int? Sort { get; set; }
        public bool? IsActive { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? UpdateDate { get; set; }
    }
}
