using System;
using System.Linq;
using System.Text.RegularExpressions;
using AspNetStandIn;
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

        [Fact]
        public void VerifyEmailMailsATokenLinkThatMarksTheAccountVerified()
        {
            var accId = TestData.NewAccount();
            var email = Guid.NewGuid().ToString("N") + "@mail.test";

            var sent = AspNetHost.Run((context, args) => new AccountProfileLogic(new MyContext()).VerifyEmail(new APIVerifyEmailRequest { AccId = args[0], Email = args[1] }, context), accId, email);

            Assert.Contains("\"StatusCode\":\"200\"", sent);
            var mail = Mailbox.MessagesTo(email).Single();
            var token = Regex.Match(mail, @"verify-email/([0-9a-f-]{36})").Groups[1].Value;
            var verified = new AccountProfileLogic(new MyContext()).UpdateVerifyEmail(token);
            Assert.True(verified.StatusCode == "200", verified.SystemErrorMessage);
            Assert.True(new AccountProfileLogic(new MyContext()).GetAccountProfileById(accId).IsVerify == true);
            Assert.Equal("408", new AccountProfileLogic(new MyContext()).UpdateVerifyEmail(token).StatusCode);
        }
    }
}
