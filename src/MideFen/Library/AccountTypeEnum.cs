using System;

namespace MideFen.Library
{
    // Values are AccountProfile.AccountTypeId; 1 is a user who registered in the app.
    public enum AccountTypeEnum
    {
        // Account created for a partner driver by the integration.
        Taludtid = 2
    }
}
