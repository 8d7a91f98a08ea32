/*
 * Maps a PK_PictureType row: a string-keyed type referenced by TaskPicture.PictureTypeId, with a
 * name and an optional sort value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MideFen.DataAccess.Entity
{
    [Table("PK_PictureType")]
    public class PictureType
    {
        [Key]
        public string pictureTypeId { get; set; }

        public string pictureType { get; set; }

        public int? sort { get; set; }
    }
}
