/*
 * Returns the new account's id as a string.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APIAccountSignupResponse
    {
        public string AccId { get; set; }
    }
}
