using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class Result
    {
        public string success { get; set; }
        public string message { get; set; }

        // "true" or "false" (any letter case) gives the value; anything else, including null, gives null.
        public bool? GetSuccessBool()
        {
            bool value;
            if (bool.TryParse(success, out value))
            {
                return value;
            }
            return null;
        }
    }
}
