/*
 * Exercises AccountProfileLogic against MyContext: password, partner, Facebook and Line sign-up
 * and sign-in, email verification and forgot-password mails, password changes, profile saving and
 * device-token subscriptions. Each call gets a new logic object over a new context, so each
 * assertion depends on what a separate context reads back after the previous call. Usernames, ids
 * and emails come from Guids or TestData.Unique, so the tests can share one database and be rerun
 * without colliding. Outcomes are read from string StatusCode values such as "200", "404", "405",
 * "408" and "409", with Message carrying the specific reason. The mail-based flows run inside
 * AspNetHost.Run and take their token back out of the message that Mailbox captured.
 */
using System;
using System.Linq;
using BelteDor.DataAccess.Entity;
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
            // The "N" format gives 32 hex digits with no hyphens, so each run signs up a username
            // that no earlier run has taken.
            var username = "user-" + Guid.NewGuid().ToString("N");
            var logic = new AccountProfileLogic(new MyContext());

            var signUp = logic.SingUp(new APIAccountSignupRequest { Username = username, Password = "secret-1" });
            // Signing in through a second logic over its own context only succeeds if SingUp saved
            // the account, not just tracked it.
            var signIn = new AccountProfileLogic(new MyContext()).SingIn(new APIAccountSigninRequest { Username = username, Password = "secret-1" });

            Assert.Equal("200", signUp.StatusCode);
            Assert.Equal("200", signIn.StatusCode);
            // Matching AccId values show that sign-in resolved the very row sign-up created.
            Assert.Equal(signUp.Result.AccId, signIn.Result.AccId);
        }

        [Fact]
        public void VerifyEmailMailsATokenLinkThatMarksTheAccountVerifiedUntilTheEmailChanges()
        {
            var accId = TestData.NewAccount();
            var email = Guid.NewGuid().ToString("N") + "@mail.test";

            // AspNetHost.Run hands VerifyEmail a context plus the trailing values as args, here
            // args[0] = accId and args[1] = email, and returns the response as a serialized
            // string, hence the substring match on the JSON status.
            var sent = AspNetHost.Run((context, args) => new AccountProfileLogic(new MyContext()).VerifyEmail(new APIVerifyEmailRequest { AccId = args[0], Email = args[1] }, context), accId, email);

            Assert.Contains("\"StatusCode\":\"200\"", sent);
            var mail = Mailbox.MessagesTo(email).Single();
            // The pattern takes the 36 hex-and-hyphen characters after "verify-email/", the length
            // of a hyphenated Guid string; without a match Value is empty and UpdateVerifyEmail
            // gets "".
            var token = Regex.Match(mail, @"verify-email/([0-9a-f-]{36})").Groups[1].Value;
            var verified = new AccountProfileLogic(new MyContext()).UpdateVerifyEmail(token);
            Assert.True(verified.StatusCode == "200", verified.SystemErrorMessage);
            Assert.True(new AccountProfileLogic(new MyContext()).GetAccountProfileById(accId).IsVerify == true);
            // Reusing a token that has already verified answers 408, so each link works once.
            Assert.Equal("408", new AccountProfileLogic(new MyContext()).UpdateVerifyEmail(token).StatusCode);
            // Re-saving the unchanged email keeps IsVerify, while saving a different one clears
            // it; the "== true" comparison also treats a null IsVerify as unverified.
            Logic().SaveUserInfoForAPI(new APIAccountInfo { AccId = accId, Email = Logic().GetAccountProfileById(accId).Email });
            Assert.True(Logic().GetAccountProfileById(accId).IsVerify == true);
            Logic().SaveUserInfoForAPI(new APIAccountInfo { AccId = accId, Email = "new-" + email });
            Assert.False(Logic().GetAccountProfileById(accId).IsVerify == true);
        }

        /// <summary>
        /// Fresh logic and context per call, so no test step reads entities tracked by an earlier
        /// step.
        /// </summary>
        private static AccountProfileLogic Logic()
        {
            return new AccountProfileLogic(new MyContext());
        }

        /// <summary>
        /// Returns the raw serialized response of ForgotPassword, run with a request context as
        /// VerifyEmail is.
        /// </summary>
        private static string ForgotPassword(string email)
        {
            return AspNetHost.Run((context, args) => new AccountProfileLogic(new MyContext()).ForgotPassword(new APIForgotPasswordRequest { Email = args[0] }, context), email);
        }

        [Fact]
        public void PartnerSignUpsKeepTheirInsurer()
        {
            // Each partner sign-up writes its own fixed InsId on the new profile, and
            // SingUpCyvatia also stores the first and last names given.
            var fenrifen = Logic().SingUpFenrifen(new APIAccountSignupFenrifenRequest { Username = TestData.Unique("fen-"), Password = "pw", Firstname = "Fen", Lastname = "Rifen" });
            var cyvatia = Logic().SingUpCyvatia(new APIAccountSignupCyvatiaRequest { Username = TestData.Unique("cyv-"), Password = "pw", Firstname = "Cy", Lastname = "Vatia" });

            Assert.Equal("IN0025", Logic().GetAccountProfileById(fenrifen.Result.AccId).InsId);
            var profile = Logic().GetAccountProfileById(cyvatia.Result.AccId);
            Assert.Equal(new[] { "IN0050", "Cy", "Vatia" }, new[] { profile.InsId, profile.FirstName, profile.LastName });
        }

        [Fact]
        public void EverySignUpRefusesATakenUsername()
        {
            var username = TestData.Unique("user-");
            Logic().SingUp(new APIAccountSignupRequest { Username = username, Password = "pw" });

            // A username taken by a plain sign-up is refused by all three sign-up methods: SingUp
            // reports it in Message and the partner ones as 409.
            Assert.Equal("Duplicate username", Logic().SingUp(new APIAccountSignupRequest { Username = username, Password = "pw" }).Message);
            Assert.Equal("409", Logic().SingUpFenrifen(new APIAccountSignupFenrifenRequest { Username = username, Password = "pw" }).StatusCode);
            Assert.Equal("409", Logic().SingUpCyvatia(new APIAccountSignupCyvatiaRequest { Username = username, Password = "pw" }).StatusCode);
        }

        [Fact]
        public void AFailedValidationAnswers405WithTheFieldMessage()
        {
            // With no Password, validation fails before anything is saved and the field's
            // validation message is returned with status 405.
            var signUp = Logic().SingUp(new APIAccountSignupRequest { Username = TestData.Unique("user-") });

            Assert.Equal(new[] { "405", "The Password field is required." }, new[] { signUp.StatusCode, signUp.Message });
        }

        [Fact]
        public void ThePasswordIsStoredEncryptedAndOnlyItSignsIn()
        {
            var username = TestData.Unique("user-");
            var accId = Logic().SingUp(new APIAccountSignupRequest { Username = username, Password = "secret-1" }).Result.AccId;

            // The stored value differs from the plain password yet decryptString turns it back, so
            // storage is reversible encryption; a wrong password then answers 404.
            var stored = Logic().GetAccountProfileById(accId).Password;
            Assert.NotEqual("secret-1", stored);
            Assert.Equal("secret-1", Logic().decryptString(stored));
            Assert.Equal("404", Logic().SingIn(new APIAccountSigninRequest { Username = username, Password = "secret-2" }).StatusCode);
        }

        [Fact]
        public void FacebookAndLineSignInSignUpOnceThenFindTheSameAccount()
        {
            var facebookId = TestData.Unique("fb-");
            var lineId = TestData.Unique("line-");

            // A first sign-in with an unknown Facebook or Line id creates the account and keeps
            // the extra fields, with BirthDay stored as a DateTime; a second call with only the id
            // finds the same account.
            var fbFirst = Logic().SingInByFacebook(new APIAccountSigninByFacebookRequest { FacebookId = facebookId, FirstName = "Fa", BirthDay = "1990-02-03" });
            var fbAgain = Logic().SingInByFacebook(new APIAccountSigninByFacebookRequest { FacebookId = facebookId });
            var lineFirst = Logic().SingInByLine(new APIAccountSigninByLineRequest { LineId = lineId, FirstName = "Li" });
            var lineAgain = Logic().SingInByLine(new APIAccountSigninByLineRequest { LineId = lineId });

            Assert.Equal(fbFirst.Result.AccId, fbAgain.Result.AccId);
            Assert.Equal(new DateTime(1990, 2, 3), Logic().GetAccountProfileById(fbFirst.Result.AccId).Birthday);
            Assert.Equal(lineFirst.Result.AccId, lineAgain.Result.AccId);
            // Read after the repeat sign-in that carried no FirstName, so that call leaves the
            // stored name in place.
            Assert.Equal("Li", Logic().GetAccountProfileById(lineAgain.Result.AccId).FirstName);
        }

        [Fact]
        public void SignUpByFacebookOrLineRefusesATakenId()
        {
            var facebookId = TestData.Unique("fb-");
            var lineId = TestData.Unique("line-");
            // Unlike sign-in, the explicit sign-up methods refuse an id that already belongs to an
            // account, with 409.
            Logic().SingUpByFacebook(new APIAccountSignupByFacebookRequest { FacebookId = facebookId });
            Logic().SingUpByLine(new APIAccountSignupByLineRequest { LineId = lineId });

            Assert.Equal("409", Logic().SingUpByFacebook(new APIAccountSignupByFacebookRequest { FacebookId = facebookId }).StatusCode);
            Assert.Equal("409", Logic().SingUpByLine(new APIAccountSignupByLineRequest { LineId = lineId }).StatusCode);
        }

        [Fact]
        public void ForgotPasswordMailsATokenLinkThatLetsTheNewPasswordBeSet()
        {
            var username = TestData.Unique("user-");
            var accId = Logic().SingUp(new APIAccountSignupRequest { Username = username, Password = "old-pw" }).Result.AccId;
            var email = TestData.Unique("forgot-") + "@mail.test";
            // SingUp takes no email, so the address the reset mail goes to is saved afterwards.
            Logic().SaveUserInfoForAPI(new APIAccountInfo { AccId = accId, Email = email });

            var sent = ForgotPassword(email);

            Assert.Contains("\"StatusCode\":\"200\"", sent);
            var token = Regex.Match(Mailbox.MessagesTo(email).Single(), @"forgot-password/([0-9a-f-]{36})").Groups[1].Value;
            var logic = Logic();
            // The token from the link is the id of a stored user token, which carries the AccId
            // and is not yet expired.
            var userToken = new UserTokenLogic(new MyContext()).GetUserTokenByTokenId(token);
            Assert.False(logic.IsExpireTokenForgotPassword(userToken));
            // This overload takes only the account id and new password, with no current password,
            // as the reset path needs.
            Assert.Equal("200", logic.ChangePassword(userToken.AccId.ToString(), "new-pw").StatusCode);
            Assert.Equal(accId, Logic().SingIn(new APIAccountSigninRequest { Username = username, Password = "new-pw" }).Result.AccId);
        }

        [Fact]
        public void ForgotPasswordRefusesAnUnknownEmailAndAnAccountWithoutUsername()
        {
            var email = TestData.Unique("fb-") + "@mail.test";
            // A Facebook account has an email but no username, so forgot-password answers 405 for
            // it and sends nothing, while an unknown email answers 404.
            Logic().SingUpByFacebook(new APIAccountSignupByFacebookRequest { FacebookId = TestData.Unique("fb-"), Email = email });

            Assert.Contains("\"StatusCode\":\"404\"", ForgotPassword(TestData.Unique("nobody-") + "@mail.test"));
            Assert.Contains("\"StatusCode\":\"405\"", ForgotPassword(email));
            Assert.Empty(Mailbox.MessagesTo(email));
        }

        [Fact]
        public void ChangePasswordWithTheCurrentOneReplacesIt()
        {
            var username = TestData.Unique("user-");
            var accId = Logic().SingUp(new APIAccountSignupRequest { Username = username, Password = "old-pw" }).Result.AccId;

            // This overload checks CurrentPassword before storing NewPassword.
            var changed = Logic().ChangePassword(new APIAccountChangePasswordRequest { AccId = accId, CurrentPassword = "old-pw", NewPassword = "new-pw" });

            Assert.Equal("200", changed.StatusCode);
            Assert.Equal("200", Logic().SingIn(new APIAccountSigninRequest { Username = username, Password = "new-pw" }).StatusCode);
        }

        [Fact]
        public void ChangePasswordRefusesAWrongCurrentPasswordOrUnknownAccount()
        {
            var accId = TestData.NewAccount();

            var wrong = Logic().ChangePassword(new APIAccountChangePasswordRequest { AccId = accId, CurrentPassword = "not-it", NewPassword = "new-pw" });
            // A random Guid matches no account, which answers 404 even though its password is
            // right for the other one.
            var unknown = Logic().ChangePassword(new APIAccountChangePasswordRequest { AccId = Guid.NewGuid().ToString(), CurrentPassword = "secret-1", NewPassword = "new-pw" });

            // A wrong current password is refused with 405 and its message, and the stored
            // password still decrypts to the one TestData.NewAccount set.
            Assert.Equal(new[] { "405", "Current password is invalid" }, new[] { wrong.StatusCode, wrong.Message });
            Assert.Equal("secret-1", Logic().decryptString(Logic().GetAccountProfileById(accId).Password));
            Assert.Equal("404", unknown.StatusCode);
        }

        [Fact]
        public void ProfileIsSavedAndReadBackWithItsImage()
        {
            var accId = TestData.NewAccount();
            var email = TestData.Unique("me-") + "@mail.test";

            // SaveUserImageAccountProfile stores a relative path and returns it prefixed with
            // Configurator.HostPicture, the same URL GetUserInfo reports as UserImage.
            var saved = Logic().SaveUserInfoForAPI(new APIAccountInfo { AccId = accId, FirstName = "Som", LastName = "Chai", Gender = "M", Email = email, MobileNo = "0812345678", LineId = TestData.Unique("line-") });
            var image = Logic().SaveUserImageAccountProfile(accId, "profile/me.jpg");
            var info = Logic().GetUserInfo(accId).Result.AccountInfo;

            Assert.Equal("200", saved.StatusCode);
            Assert.Equal(Configurator.HostPicture + "profile/me.jpg", image.Result.UserImg);
            Assert.Equal(new[] { "Som", "Chai", "M", email, "0812345678", image.Result.UserImg }, new[] { info.FirstName, info.LastName, info.Gender, info.Email, info.MobileNo, info.UserImage });
            // Setting an email through the profile leaves the account unverified.
            Assert.False(info.IsVerify);
        }

        [Fact]
        public void SaveUserInfoRefusesTheFacebookLineOrVerifiedEmailOfAnotherAccount()
        {
            // The other account is written directly with a verified email so that each of its
            // three values can be claimed in turn.
            var other = new AccountProfile { FacebookId = TestData.Unique("fb-"), LineId = TestData.Unique("line-"), Email = TestData.Unique("v-") + "@mail.test", IsVerify = true, IsActive = true, AccountTypeId = 1 };
            Logic().AddAccountProfile(other);
            var accId = TestData.NewAccount();

            var facebook = Logic().SaveUserInfoForAPI(new APIAccountInfo { AccId = accId, FacebookId = other.FacebookId });
            var line = Logic().SaveUserInfoForAPI(new APIAccountInfo { AccId = accId, LineId = other.LineId });
            var email = Logic().SaveUserInfoForAPI(new APIAccountInfo { AccId = accId, Email = other.Email });

            // A Facebook or Line id of another account is refused with 409, and its verified email
            // with "Duplicate email"; the refused save leaves FacebookId unset.
            Assert.Equal(new[] { "409", "409", "Duplicate email" }, new[] { facebook.StatusCode, line.StatusCode, email.Message });
            Assert.Null(Logic().GetAccountProfileById(accId).FacebookId);
        }

        [Fact]
        public void SubscribeMovesADeviceTokenToTheLatestAccountAndSignOutRemovesIt()
        {
            var first = TestData.NewAccount();
            var second = TestData.NewAccount();
            var token = TestData.Unique("device-");

            // Subscribing a token already held by another account moves it: one row remains, with
            // the second account and its device type.
            Logic().Subscribe(new APIDevice { accId = first, token = token, deviceType = "android" });
            var moved = Logic().Subscribe(new APIDevice { accId = second, token = token, deviceType = "ios" });
            // ToList captures the rows before SignOutByToken deletes the token's row.
            var devices = new Repository<AccountDevice>(new MyContext()).GetQuery().Where(t => t.Token == token).ToList();
            var signedOut = Logic().SignOutByToken(second, token);
            // After the second SubscribeLog only the "A2" entry remains for the token, so a later
            // log for the same token takes the earlier one's place.
            Logic().SubscribeLog(new APIDevice { accId = first, token = token, model = "A1" });
            var logged = Logic().SubscribeLog(new APIDevice { accId = second, token = token, model = "A2" });

            Assert.Equal(new[] { "200", "200", "200" }, new[] { moved.StatusCode, signedOut.StatusCode, logged.StatusCode });
            Assert.Equal(new[] { second + "/ios" }, devices.Select(t => t.AccId + "/" + t.DeviceType));
            Assert.False(new Repository<AccountDevice>(new MyContext()).GetQuery().Any(t => t.Token == token));
            Assert.Equal(new[] { "A2" }, new Repository<AccountDeviceLog>(new MyContext()).GetQuery().Where(t => t.Token == token).Select(t => t.Model));
        }
    }
}
