using System;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Object.API;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class AccountProfileLogicTests
    {
        [Fact]
        public void SignUpThenSignInWithThePassword()
        {
            var username = "user-" + Guid.NewGuid().ToString("N");
            var logic = new AccountProfileLogic(new MyContext());

            var signUp = logic.SingUp(new APIAccountSignupRequest { Username = username, Password = "secret-1" });
            var signIn = new AccountProfileLogic(new MyContext()).SingIn(new APIAccountSigninRequest { Username = username, Password = "secret-1" });

            Assert.Equal("200", signUp.StatusCode);
            Assert.Equal("200", signIn.StatusCode);
            Assert.Equal(signUp.Result.AccId, signIn.Result.AccId);
        }
    }
}
