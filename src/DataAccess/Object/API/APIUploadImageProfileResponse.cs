/*
 * Returns the user image value, UserImg, as a single string.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APIUploadImageProfileResponse
    {
        public string UserImg { get; set; }
    }
}
