/*
 * Maps the AppSecret table with its lower-case column names used as they are; the database
 * generates id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BelteDor.DataAccess.Entity
{
    [Table("AppSecret")]
    public class AppSecret
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int id { get; set; }

        public string app_id { get; set; }
        public string user_key { get; set; }
        public string password { get; set; }
        public string user_secret { get; set; }
        /// <summary>
        /// Not nullable, so a new row starts with isCreate false.
        /// </summary>
        public bool isCreate { get; set; }
    }
}
