using System;

namespace MideFen.Library
{
    public class AuthenticationRole
    {
        // 1 is the role that sees every insurer.
        public int roleId { get; set; }
    }
}
