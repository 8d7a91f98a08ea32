/*
 * Identifies an account and a task by Required string ids for the upload-picture update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APIUpdateIsUploadPicture
    {
        [Required]
        public string AccId { get; set; }
        [Required]
        public string TaskId { get; set; }
    }
}
