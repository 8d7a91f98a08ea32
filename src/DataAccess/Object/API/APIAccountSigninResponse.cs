/*
 * Returns the signed-in account's id as a string.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APIAccountSigninResponse
    {
        public string AccId { get; set; }
    }
}
