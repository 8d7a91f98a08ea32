/*
 * Holds the signed-in user's id, names and role; Role.roleId decides whether every insurer is
 * visible.
 */
using System;
using System.Collections.Generic;

namespace MideFen.Library
{
    // The signed-in back-office user.
    public class Authentication
    {
        public string acc_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public AuthenticationRole Role { get; set; }
    }
}
