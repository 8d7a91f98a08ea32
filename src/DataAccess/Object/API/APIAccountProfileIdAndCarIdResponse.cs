/*
 * Response pairing a string account id with an integer CarId.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APIAccountProfileIdAndCarIdResponse
    {
        public string AccId { get; set; }
        public int CarId { get; set; }
    }
}
