/*
 * Describes one task picture: a long id with an optional parent id, its type, name, path,
 * description and token, an approval flag with a not-approved text, an optional sequence, and
 * latitude and longitude as strings.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APITaskPicture
    {
        public long PictureId { get; set; }
        public long? PictureParentId { get; set; }
        public APIPictureType PictureType { get; set; }
        public string PictureName { get; set; }
        public string PicturePath { get; set; }
        public string PictureDesc { get; set; }
        public string PictureToken { get; set; }
        /// <summary>
        /// Has three states: true, false or null.
        /// </summary>
        public bool? PictureApprove { get; set; }
        public string PictureNotApprove { get; set; }
        public string DamageLevelCode { get; set; }
        public int? Sequence { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }
}
