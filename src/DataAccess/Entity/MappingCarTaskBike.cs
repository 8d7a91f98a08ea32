using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("MappingCarTaskBike")]
    public class MappingCarTaskBike
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public Guid AccId { get; set; }

        // Id of a task in the bike-task system, not of a Task row here.
        public string TaskId { get; set; }

        public int CarId { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreateBy { get; set; }

        [ForeignKey("CarId")]
        public virtual CarInfo CarInfo { get; set; }
    }
}
