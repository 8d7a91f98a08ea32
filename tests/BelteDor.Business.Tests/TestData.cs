using System;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Object.API;

namespace BelteDor.Business.Tests
{
    /// <summary>
    /// Rows that several tests need, made through the library's own calls.
    /// </summary>
    public static class TestData
    {
        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        public static string NewAccount()
        {
            return new AccountProfileLogic(new MyContext()).SingUp(new APIAccountSignupRequest { Username = Unique("user-"), Password = "secret-1" }).Result.AccId;
        }
    }
}
