using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("UserToken")]
    public class UserToken
    {
        public UserToken()
        {
            // The token is read back right after SaveChanges, so it is assigned here rather than by the database.
            TokenId = Guid.NewGuid();
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid TokenId { get; set; }

        public Guid AccId { get; set; }
        public string TokenType { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? ExpireDate { get; set; }
        public bool? IsUsed { get; set; }
    }
}
