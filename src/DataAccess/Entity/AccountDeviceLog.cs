/*
 * Has the same columns as AccountDevice but its own table, with no navigation property to the
 * account; the database generates Id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("AccountDeviceLog")]
    public class AccountDeviceLog
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// A plain Guid column here; no relation to AccountProfile is mapped from this class.
        /// </summary>
        public Guid AccId { get; set; }
        public string AppId { get; set; }
        public string DeviceType { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string OSVersion { get; set; }
        public string Token { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime UpdateDate { get; set; }
    }
}
