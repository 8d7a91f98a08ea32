/*
 * Maps a picture attached to a task, with its storage path, type, damage level, approval state and
 * position. Through PictureParentId a picture can hang under another picture, so the pictures form
 * a tree inside this one table.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("TaskPicture")]
    public class TaskPicture
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long PictureId { get; set; }

        public string TaskId { get; set; }
        /// <summary>
        /// Null for a top-level picture. Otherwise it is the PictureId of the row this one sits
        /// under, resolved by the PictureParent navigation.
        /// </summary>
        public long? PictureParentId { get; set; }
        public string PictureTypeId { get; set; }
        public string PictureName { get; set; }
        public string PicturePath { get; set; }
        public string PictureDesc { get; set; }
        public string DamageLevelCode { get; set; }
        public bool? PictureApprove { get; set; }
        public string PictureNotApprove { get; set; }
        public string PictureToken { get; set; }
        public int? Sequence { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public bool? IsActive { get; set; }
        /// <summary>
        /// CreateDate and UpdateDate are not nullable, so they must be set before saving; otherwise
        /// the default DateTime value is sent.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public string CreateBy { get; set; }
        public DateTime UpdateDate { get; set; }
        public string UpdateBy { get; set; }

        [ForeignKey("PictureParentId")]
        public virtual TaskPicture PictureParent { get; set; }

        [ForeignKey("PictureTypeId")]
        public virtual PictureType PictureType { get; set; }
    }
}
