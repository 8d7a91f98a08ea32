/*
 * Stores a knock-for-knock request for one car of an account, keyed by a Guid token the
 * constructor creates. It holds driver, place, coordinates, party at fault and matching state.
 * Task.K4KOwnerRefId and K4KPartyRefId point at such rows.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("RequestK4KLog")]
    public class RequestK4KLog
    {
        public RequestK4KLog()
        {
            // The token is read back right after SaveChanges, so it is assigned here rather than by the database.
            TokenId = Guid.NewGuid();
        }

        /// <summary>
        /// DatabaseGeneratedOption.None makes EF insert the constructor's Guid unchanged.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid TokenId { get; set; }

        public Guid AccId { get; set; }
        public int CarId { get; set; }
        public string InsId { get; set; }
        public string DriverFirstName { get; set; }
        public string DriverLastName { get; set; }
        public string DriverNumber { get; set; }
        public string AccidentPlace { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public int? PartyFaultId { get; set; }
        /// <summary>
        /// MatchingToken, MatchingDate, IsK4K and IsAccept are nullable, so a new row has none of
        /// them set.
        /// </summary>
        public Guid? MatchingToken { get; set; }
        public DateTime? MatchingDate { get; set; }
        public bool? IsK4K { get; set; }
        public bool? IsAccept { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreateBy { get; set; }
        public DateTime UpdateDate { get; set; }
        public string UpdateBy { get; set; }

        /// <summary>
        /// The navigation reads CarId, which is required here, unlike the nullable CarId on Task.
        /// </summary>
        [ForeignKey("CarId")]
        public virtual CarInfo CarInfo { get; set; }
    }
}
