/*
 * Maps a PK_TaskPicture row: one picture of a task, with its type, storage path, approval state,
 * damage level, order and location. PictureParentId lets a picture point at the one it replaces,
 * and isActive and PictureApprove are nullable flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MideFen.DataAccess.Entity
{
    [Table("PK_TaskPicture")]
    public class TaskPicture
    {
        [Key]
        public long PictureId { get; set; }

        public string TaskId { get; set; }

        // Id of the picture this one replaces; 0 or null when it has no parent.
        public long? PictureParentId { get; set; }

        public string PictureTypeId { get; set; }

        public string PictureName { get; set; }

        public string PicturePath { get; set; }

        public string PictureDesc { get; set; }

        public string PictureToken { get; set; }

        /// <summary>
        /// Nullable, so three states can be stored: true, false and not set. PictureNotApprove
        /// holds text beside it.
        /// </summary>
        public bool? PictureApprove { get; set; }

        public string PictureNotApprove { get; set; }

        public string DamageLevelCode { get; set; }

        public int? Sequence { get; set; }

        public string Latitude { get; set; }

        public string Longitude { get; set; }

        public bool? isActive { get; set; }

        /// <summary>
        /// Loads the PictureType whose key equals PictureTypeId.
        /// </summary>
        [ForeignKey("PictureTypeId")]
        public virtual PictureType PictureType { get; set; }
    }
}
