/*
 * Holds an account, keyed by a Guid the constructor creates. Its devices are loaded through the
 * AccId column of AccountDevice rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("AccountProfile")]
    public class AccountProfile
    {
        public AccountProfile()
        {
            // The id is read back right after SaveChanges, so it is assigned here rather than by the database.
            AccId = Guid.NewGuid();
        }

        /// <summary>
        /// With DatabaseGeneratedOption.None, the constructor's Guid is inserted as is; assigning
        /// AccId before saving replaces it.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid AccId { get; set; }

        public string Username { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// IsVerify and IsActive are bool?, so null is a third state besides true and false.
        /// </summary>
        public bool? IsVerify { get; set; }
        public string Gender { get; set; }
        public DateTime? Birthday { get; set; }
        public string MobileNo { get; set; }
        public string Address { get; set; }
        public string FacebookId { get; set; }
        public string LineId { get; set; }
        public string UserImg { get; set; }
        public string InsId { get; set; }
        /// <summary>
        /// Not nullable, so a new profile has type 0 unless it is set.
        /// </summary>
        public int AccountTypeId { get; set; }
        public bool? IsActive { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreateBy { get; set; }
        public DateTime UpdateDate { get; set; }
        public string UpdateBy { get; set; }

        /// <summary>
        /// On a collection the attribute names the foreign key on the child type, here
        /// AccountDevice.AccId.
        /// </summary>
        [ForeignKey("AccId")]
        public virtual List<AccountDevice> AccountDevices { get; set; }
    }
}
