/*
 * Stores a car's insurance policy and policy holder in a row keyed by the car's CarId, and names
 * the insurer through PolicyInsId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("CarPolicy")]
    public class CarPolicy
    {
        // Shares the car's key: at most one policy row per car (configured in MyContext).
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CarId { get; set; }

        /// <summary>
        /// Holds an Insurer.InsID, such as "IN0066", which the Insurer navigation loads.
        /// </summary>
        public string PolicyInsId { get; set; }
        public string PolicyType { get; set; }
        public string PolicyCode { get; set; }
        /// <summary>
        /// Both dates are nullable, so a policy row can exist without a term.
        /// </summary>
        public DateTime? PolicyStartdate { get; set; }
        public DateTime? PolicyEnddate { get; set; }
        /// <summary>
        /// The owner's name and phone are kept here, apart from the account's own profile columns.
        /// </summary>
        public string OwnerFirstName { get; set; }
        public string OwnerLastName { get; set; }
        public string OwnerPhoneNumber { get; set; }
        public DateTime? CreateDate { get; set; }
        public string CreateBy { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string UpdateBy { get; set; }

        [ForeignKey("PolicyInsId")]
        public virtual Insurer Insurer { get; set; }
    }
}
