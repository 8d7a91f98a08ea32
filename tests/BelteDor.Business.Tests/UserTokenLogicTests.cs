/*
 * Tests how AccountProfileLogic judges tokens expired, and how UserTokenLogic retires
 * forgot-password tokens. The theory builds UserToken objects in memory and passes a null
 * MyContext, so both expiry checks run without a database. The fact uses the shared database
 * through a fresh account.
 */
using System;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class UserTokenLogicTests
    {
        /// <summary>
        /// A token counts as expired for the other token type, once used, when its expiry has
        /// passed, or when it has no expiry at all.
        /// </summary>
        [Theory]
        [InlineData("VerifyEmail", 60, null, false, true)]
        [InlineData("ForgotPassword", 60, null, true, false)]
        [InlineData("ForgotPassword", 60, true, true, true)]
        [InlineData("ForgotPassword", -1, null, true, true)]
        [InlineData("ForgotPassword", null, null, true, true)]
        public void ATokenIsValidOnlyForItsTypeUnusedAndBeforeItsExpiry(string type, int? minutesLeft, bool? isUsed, bool verifyExpired, bool forgotExpired)
        {
            var token = new UserToken { TokenType = type, IsUsed = isUsed, ExpireDate = minutesLeft.HasValue ? DateTime.Now.AddMinutes(minutesLeft.Value) : (DateTime?)null };
            var logic = new AccountProfileLogic((MyContext)null);

            Assert.Equal(verifyExpired, logic.IsExpireTokenVerifyEmail(token));
            Assert.Equal(forgotExpired, logic.IsExpireTokenForgotPassword(token));
        }

        [Fact]
        public void ANewForgotPasswordTokenExpiresTheOldOneAndAUsedTokenStaysRefused()
        {
            var account = new AccountProfileLogic(new MyContext()).GetAccountProfileById(TestData.NewAccount());

            var old = new UserTokenLogic(new MyContext()).AddUserForgotPassword(account).Result;
            // Adding a second forgot-password token for the same account makes the first one
            // expired.
            var fresh = new UserTokenLogic(new MyContext()).AddUserForgotPassword(account).Result;
            var logic = new AccountProfileLogic(new MyContext());
            var freshValid = !logic.IsExpireTokenForgotPassword(new UserTokenLogic(new MyContext()).GetUserTokenByTokenId(fresh.ToString()));
            // Marking the fresh token used makes it expired from then on, so a reset token works
            // only once.
            new UserTokenLogic(new MyContext()).UpdateUserTokenIsUsedByTokenId(fresh);

            Assert.True(freshValid);
            Assert.True(logic.IsExpireTokenForgotPassword(new UserTokenLogic(new MyContext()).GetUserTokenByTokenId(old.ToString())));
            Assert.True(logic.IsExpireTokenForgotPassword(new UserTokenLogic(new MyContext()).GetUserTokenByTokenId(fresh.ToString())));
        }
    }
}
