using System;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Object.API;
using Xunit;

// All tests share one database, GenerateID gives two callers outside a transaction that read its
// counter at the same time the same id, and a scan test renames a table for a moment, so the tests
// run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
