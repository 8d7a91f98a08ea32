/*
 * Manages account profiles: lookups, sign-in and sign-up by username and password, Facebook id or
 * Line id, password and profile changes, email verification and password reset through emailed
 * tokens, and device token registration. Request-facing methods validate with DataAnnotation,
 * query through Repository<T> objects built on one shared MyContext, and report outcomes through
 * BaseResult helpers, most of them catching exceptions into SystemError. New rows go through
 * AddAccountProfile. SaveAccountProfile only commits an entity already loaded through the same
 * context, so updates fetch the account first. Passwords are stored and compared only in the form
 * encryptString produces.
 */
using MideFen.Library;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Text;
using System.Web;
using System.Web.UI;

namespace BelteDor.Business.Master
{
    public class AccountProfileLogic
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(AccountProfileLogic));
        /// <summary>
        /// Every Repository and UserTokenLogic this class creates gets this context, so lookups,
        /// edits and token writes made in one call sequence are tracked and saved together.
        /// </summary>
        private MyContext _context = null;

        /// <summary>
        /// Every account created by the sign-up methods here gets this account type;
        /// AddAccountProfile itself does not set it.
        /// </summary>
        public const int AccountTypeConsumer = 1;
        /// <summary>
        /// SingUpFenrifen stores this as InsId and SingUpCyvatia stores the next constant the same
        /// way; nothing here reads either value back.
        /// </summary>
        private const string _ins_id_fenrifen = "IN0025";
        private const string _ins_id_cyvatia = "IN0050";
        /// <summary>
        /// Creates a private MyContext, so nothing done here shares tracked entities with a
        /// caller's context.
        /// </summary>
        public AccountProfileLogic()
        {
            _context = new MyContext();
        }

        /// <summary>
        /// Uses the caller's context, so entities this class loads and saves are the same tracked
        /// objects the caller sees.
        /// </summary>
        public AccountProfileLogic(MyContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Runs the password through HashHelper with Configurator.SecurityKey. Stored passwords and
        /// login comparisons both use this output, so a match depends on it giving the same text
        /// for the same input and key.
        /// </summary>
        public string encryptString(string plainText)
        {

            HashHelper helper = new HashHelper();
            return helper.EncryptTokenUsingMd5(plainText, Configurator.SecurityKey);
        }

        /// <summary>
        /// Runs the helper's decrypt counterpart with the same SecurityKey that encryptString uses.
        /// </summary>
        public string decryptString(string plainText)
        {

            HashHelper helper = new HashHelper();
            return helper.DecryptTokenUsingMd5(plainText, Configurator.SecurityKey);
        }

        /// <summary>
        /// new Guid throws on null or malformed text. The request methods catch that as
        /// SystemError, while GetUserInfo lets it reach its caller. There is no IsActive filter, so
        /// inactive accounts are returned too.
        /// </summary>
        public AccountProfile GetAccountProfileById(string accId)
        {
            var repo = new Repository<AccountProfile>(_context);
            var data = repo.GetQuery().Where(t => t.AccId.Equals(new Guid(accId))).SingleOrDefault();
            return data;
        }

        /// <summary>
        /// Only rows whose IsActive is exactly true match, so a null flag counts as inactive. The
        /// password is encrypted first and compared with the stored form. SingleOrDefault throws if
        /// two active rows share username and encrypted password.
        /// </summary>
        public AccountProfile GetAccountProfileByUsernamePassword(string username, string password)
        {
            var repo = new Repository<AccountProfile>(_context);
            string passEncrypt = encryptString(password);
            var data = repo.GetQuery().Where(t => t.Username.Equals(username) && t.Password.Equals(passEncrypt) && t.IsActive == true).SingleOrDefault();
            return data;
        }

        /// <summary>
        /// The sign-up methods also use this as their uniqueness check, so a username held only by
        /// an inactive account is treated as free. More than one active match throws from
        /// SingleOrDefault.
        /// </summary>
        public AccountProfile GetAccountProfileByUsername(string username)
        {
            var repo = new Repository<AccountProfile>(_context);
            var data = repo.GetQuery().Where(t => t.Username.Equals(username) && t.IsActive == true).SingleOrDefault();
            return data;
        }

        /// <summary>
        /// An inactive account with this Facebook id is ignored, so SingUpByFacebook will create a
        /// fresh account beside it.
        /// </summary>
        public AccountProfile GetAccountProfileByFacebookId(string facebookId)
        {
            var repo = new Repository<AccountProfile>(_context);
            var data = repo.GetQuery().Where(t => t.FacebookId == facebookId && t.IsActive == true).SingleOrDefault();
            return data;
        }
        /// <summary>
        /// Same rule as the Facebook lookup: only active accounts with this Line id are considered.
        /// </summary>
        public AccountProfile GetAccountProfileByLineId(string lineId)
        {
            var repo = new Repository<AccountProfile>(_context);
            var data = repo.GetQuery().Where(t => t.LineId == lineId && t.IsActive == true).SingleOrDefault();
            return data;
        }
        /// <summary>
        /// Unlike the id lookups this uses FirstOrDefault, so several active accounts may share an
        /// email without an exception. Which one comes back is not ordered here, and ForgotPassword
        /// depends on that choice.
        /// </summary>
        public AccountProfile GetAccountProfileByEmail(string email)
        {
            var repo = new Repository<AccountProfile>(_context);
            var data = repo.GetQuery().Where(t => t.Email == email && t.IsActive == true).FirstOrDefault();
            return data;
        }
        /// <summary>
        /// Returns every active account with this email; the list is empty when none match.
        /// </summary>
        public List<AccountProfile> GetAccountProfilesByEmail(string email)
        {
            var repo = new Repository<AccountProfile>(_context);
            var data = repo.GetQuery().Where(t => t.Email == email && t.IsActive == true).ToList();
            return data;
        }
        /// <summary>
        /// Same as GetAccountProfileByEmail but skips accounts with no username, such as those
        /// created by the Facebook and Line sign-ups.
        /// </summary>
        public AccountProfile GetAccountProfileByEmailAndUsernameIsNotNull(string email)
        {
            var repo = new Repository<AccountProfile>(_context);
            var data = repo.GetQuery().Where(t => t.Email == email && t.IsActive == true && !string.IsNullOrEmpty(t.Username)).FirstOrDefault();
            return data;
        }
        /// <summary>
        /// Only verified active accounts count. SingleOrDefault makes two verified active accounts
        /// with the same email throw, and the duplicate checks below pass that exception on to
        /// their callers.
        /// </summary>
        public AccountProfile GetAccountProfileByEmailIsVerify(string email)
        {
            var repo = new Repository<AccountProfile>(_context);
            var data = repo.GetQuery().Where(t => t.Email == email && t.IsActive == true && t.IsVerify == true).SingleOrDefault();
            return data;
        }

        /// <summary>
        /// A validation failure returns StatusCode "405" with the validator's message before any
        /// lookup; the other validated methods here follow the same pattern. A match returns only
        /// the account id. A wrong password and an unknown or inactive username both produce
        /// DataNotFound.
        /// </summary>
        public BaseResult<APIAccountSigninResponse> SingIn(APIAccountSigninRequest request)
        {
            var result = new BaseResult<APIAccountSigninResponse>();
            try
            {
                var validateEntity = DataAnnotation.ValidateEntity(request);
                if (validateEntity.HasError)
                {
                    result.StatusCode = "405";
                    result.Message = validateEntity.HasErrorMessage;
                    return result;
                }

                var accProfile = GetAccountProfileByUsernamePassword(request.Username, request.Password);
                if (accProfile != null)
                {
                    result.Result = new APIAccountSigninResponse() { AccId = accProfile.AccId.ToString() };
                }
                else
                {
                    result.DataNotFound("");
                }

            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }

        /// <summary>
        /// Attaches a new email to an account and mails a verification link. The steps run in
        /// order: the account must exist, the address must not be verified on an active account,
        /// then the email is saved before the token is created. A failure while building or sending
        /// the mail therefore still leaves the new address stored and reports SystemError. Nothing
        /// is assigned to Result on success.
        /// </summary>
        public BaseResult<bool?> VerifyEmail(APIVerifyEmailRequest request, HttpContext httpContext)
        {
            var result = new BaseResult<bool?>();
            try
            {
                var validateEntity = DataAnnotation.ValidateEntity(request);
                if (validateEntity.HasError)
                {
                    result.StatusCode = "405";
                    result.Message = validateEntity.HasErrorMessage;
                    return result;
                }

                var acc = GetAccountProfileById(request.AccId);
                if (acc == null)
                {
                    result.DataNotFound("");
                    return result;
                }
                // IsDuplicateEmail does not exclude this account, so asking again for an address
                // this account has already verified returns DuplicateEmail. Addresses held only by
                // unverified accounts do not block.
                if (IsDuplicateEmail(request.Email))
                {
                    result.DuplicateEmail();
                    return result;
                }

                acc.Email = request.Email;
                SaveAccountProfile(acc);

                // Built on the same _context, so the token is written through the context that
                // holds the account change.
                var userTokenLogic = new UserTokenLogic(_context);
                var retTokenId = userTokenLogic.AddUserTokenVerifyEmail(acc);

                SendMail sendMail = new SendMail(Configurator.MailHost, Configurator.MailUser, Configurator.MailPass, Convert.ToInt32(Configurator.MailPort), Convert.ToBoolean(Configurator.MailSSL));
                // The link is the configured base, then "/", then the token id; a base B and an id
                // T give "B/T". UpdateVerifyEmail later receives T.
                string verifyLink = Configurator.UriUpdateVerifyEmail + "/" + retTokenId.Result;
                StringBuilder sbBody = new StringBuilder();
                sbBody.Append(EmailTemplateLogic.GetEmailTemplateVerifyEmail(acc, verifyLink, httpContext));

                sendMail.SenderName = "BelteDor Service";
                sendMail.Subject = "[BelteDor] : Please confirm your email address";
                sendMail.MailToHTML = true;
                sendMail.Body = sbBody.ToString();
                sendMail.mailSendFrom = Configurator.MailUser;
                sendMail.ToUser = request.Email;
                sendMail.Sending();

            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }
        /// <summary>
        /// Sends a reset link to the account found by email. When several active accounts share the
        /// address, FirstOrDefault picks one, and that account alone decides which branch runs.
        /// </summary>
        public BaseResult<bool?> ForgotPassword(APIForgotPasswordRequest request, HttpContext httpContext)
        {
            var result = new BaseResult<bool?>();
            try
            {
                var validateEntity = DataAnnotation.ValidateEntity(request);
                if (validateEntity.HasError)
                {
                    result.StatusCode = "405";
                    result.Message = validateEntity.HasErrorMessage;
                    return result;
                }

                var acc = GetAccountProfileByEmail(request.Email);
                if (acc == null)
                {
                    result.EmailNotFound();
                    return result;
                }

                // Accounts with no username, as created by the Facebook and Line sign-ups, get
                // EmailSigninFacebook instead of a token.
                if (string.IsNullOrEmpty(acc.Username))
                {
                    result.EmailSigninFacebook();
                    return result;
                }
                var userTokenLogic = new UserTokenLogic(_context);
                // The token is stored before the mail is sent, so a send failure leaves an
                // unmailed token behind and reports SystemError.
                var retTokenId = userTokenLogic.AddUserForgotPassword(acc);

                SendMail sendMail = new SendMail(Configurator.MailHost, Configurator.MailUser, Configurator.MailPass, Convert.ToInt32(Configurator.MailPort), Convert.ToBoolean(Configurator.MailSSL));
                string verifyLink = Configurator.UriForgotPassword + "/" + retTokenId.Result;
                StringBuilder sbBody = new StringBuilder();
                sbBody.Append(EmailTemplateLogic.GetEmailTemplateForgotPassword(acc, verifyLink, httpContext));

                sendMail.SenderName = "BelteDor Service";
                sendMail.Subject = "[BelteDor] : Please Reset Your Password";
                sendMail.MailToHTML = true;
                sendMail.Body = sbBody.ToString();
                sendMail.mailSendFrom = Configurator.MailUser;
                sendMail.ToUser = request.Email;
                sendMail.Sending();

            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }
        /// <summary>
        /// Completes email verification from the emailed token id. A missing token gives
        /// DataNotFound, and a used, undated, expired or wrong-type token gives TokenTimeOut.
        /// Otherwise the account is marked verified and saved, then the token is marked used, so a
        /// second use reports TokenTimeOut.
        /// </summary>
        public BaseResult<bool?> UpdateVerifyEmail(string tokenId)
        {
            var result = new BaseResult<bool?>();
            try
            {
                var userTokenLogic = new UserTokenLogic(_context);

                var userToken = userTokenLogic.GetUserTokenByTokenId(tokenId);
                if (userToken == null)
                {
                    result.DataNotFound("");
                }
                else if (IsExpireTokenVerifyEmail(userToken))
                {

                    result.TokenTimeOut();
                }
                else
                {
                    // There is no null check here. If the token's AccId has no account row, the
                    // next line throws NullReferenceException, which becomes SystemError.
                    var acc = GetAccountProfileById(userToken.AccId.ToString());
                    acc.IsVerify = true;
                    SaveAccountProfile(acc);

                    userTokenLogic.UpdateUserTokenIsUsedByTokenId(userToken.TokenId);
                }


            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }

        /// <summary>
        /// Returns false, meaning usable, only when the token exists, IsUsed is not true (null
        /// counts as unused), ExpireDate is set and later than local DateTime.Now, and the type is
        /// verify-email. Example: an ExpireDate of 10:00 checked at 09:59 gives false. At exactly
        /// 10:00 the strict comparison gives true, and so does a forgot-password token at any time.
        /// </summary>
        public bool IsExpireTokenVerifyEmail(UserToken request)
        {
            if (request == null)
            {
                return true;
            }
            else if (request.IsUsed == true)
            {
                return true;
            }
            else if (request.ExpireDate == null)
            {
                return true;
            }
            else if (DateTime.Now < request.ExpireDate && request.TokenType == UserTokenLogic.TokenTypeVerifyEmail)
            {
                return false;
            }
            else
            {
                return true;
            }

        }
        /// <summary>
        /// Same checks as IsExpireTokenVerifyEmail, but only forgot-password tokens are accepted,
        /// so a verify-email token always counts as expired here.
        /// </summary>
        public bool IsExpireTokenForgotPassword(UserToken request)
        {
            if (request == null)
            {
                return true;
            }
            else if (request.IsUsed == true)
            {
                return true;
            }
            else if (request.ExpireDate == null)
            {
                return true;
            }
            else if (DateTime.Now < request.ExpireDate && request.TokenType == UserTokenLogic.TokenTypeForgotPassword)
            {
                return false;
            }
            else
            {
                return true;
            }

        }

        /// <summary>
        /// Removes the device row matching this account and push token. An unknown account leaves
        /// the result untouched rather than reporting DataNotFound, and a missing device also
        /// counts as success. SaveChanges runs even when nothing was removed.
        /// </summary>
        public BaseResult<bool?> SignOutByToken(string accId, string token)
        {
            var result = new BaseResult<bool?>();

            try
            {
                var user = GetAccountProfileById(accId);
                if (user != null)
                {
                    var repo = new Repository<AccountDevice>(_context);
                    // SingleOrDefault throws if this account has two rows for the token, and that
                    // becomes SystemError. Subscribe clears every row for a token before adding
                    // one, which normally leaves a single row.
                    var accDevice = repo.GetQuery().Where(t => t.AccId.Equals(new Guid(accId)) && t.Token == token).SingleOrDefault();
                    if (accDevice != null)
                    {
                        repo.Remove(accDevice);
                    }
                    repo.SaveChanges();
                }

            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }

        /// <summary>
        /// Registers a push token for an account. Every AccountDevice with the same token is
        /// removed first, whichever account owns it, so the token ends up attached to the latest
        /// subscriber. The removals and the new row commit together in one SaveChanges.
        /// </summary>
        public BaseResult<string> Subscribe(APIDevice obj)
        {
            var result = new BaseResult<string>();

            try
            {
                var validateEntity = DataAnnotation.ValidateEntity(obj);
                if (validateEntity.HasError)
                {
                    result.StatusCode = "405";
                    result.Message = validateEntity.HasErrorMessage;
                    return result;
                }

                //------------- Check exist old device -----------//
                var repoDevice = new Repository<AccountDevice>(_context);
                var query = repoDevice.GetQuery().Where(t => t.Token == obj.token);
                foreach (var item in query)
                {
                    repoDevice.Remove(item);
                }

                //------------ New Register device --------------//
                var accDevice = new AccountDevice();
                // new Guid throws on a malformed accId. That becomes SystemError with nothing
                // saved, since SaveChanges has not run yet.
                accDevice.AccId = new Guid(obj.accId);
                accDevice.AppId = obj.appId;
                accDevice.DeviceType = obj.deviceType;
                accDevice.Manufacturer = obj.manufaturer;
                accDevice.Model = obj.model;
                accDevice.OSVersion = obj.os_version;
                accDevice.Token = obj.token;
                // Both dates get the registration time because the row is always freshly created.
                accDevice.CreateDate = DateTime.Now;
                accDevice.UpdateDate = DateTime.Now;
                repoDevice.Add(accDevice);

                repoDevice.SaveChanges();

            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }


        /// <summary>
        /// Same remove-then-insert as Subscribe but against AccountDeviceLog, so a successful call
        /// leaves one log row for this token.
        /// </summary>
        public BaseResult<string> SubscribeLog(APIDevice obj)
        {
            var result = new BaseResult<string>();

            try
            {
                var validateEntity = DataAnnotation.ValidateEntity(obj);
                if (validateEntity.HasError)
                {
                    result.StatusCode = "405";
                    result.Message = validateEntity.HasErrorMessage;
                    return result;
                }

                //------------- Check exist old device -----------//
                var repoDevice = new Repository<AccountDeviceLog>(_context);
                var query = repoDevice.GetQuery().Where(t => t.Token == obj.token);
                foreach (var item in query)
                {
                    repoDevice.Remove(item);
                }

                //------------ New Register device --------------//
                var accDevice = new AccountDeviceLog();
                accDevice.AccId = new Guid(obj.accId);
                accDevice.AppId = obj.appId;
                accDevice.DeviceType = obj.deviceType;
                accDevice.Manufacturer = obj.manufaturer;
                accDevice.Model = obj.model;
                accDevice.OSVersion = obj.os_version;
                accDevice.Token = obj.token;
                accDevice.CreateDate = DateTime.Now;
                accDevice.UpdateDate = DateTime.Now;
                repoDevice.Add(accDevice);

                repoDevice.SaveChanges();

            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }

        /// <summary>
        /// Signs in by Facebook id, or signs up when no active account has it.
        /// </summary>
        public BaseResult<APIAccountSigninResponse> SingInByFacebook(APIAccountSigninByFacebookRequest request)
        {
            var result = new BaseResult<APIAccountSigninResponse>();
            try
            {
                var validateEntity = DataAnnotation.ValidateEntity(request);
                if (validateEntity.HasError)
                {
                    result.StatusCode = "405";
                    result.Message = validateEntity.HasErrorMessage;
                    return result;
                }

                // On the sign-up path the whole result is replaced by SingUpByFacebook's. That
                // method validates its own request again and re-checks the id, so its status and
                // account id are what the caller receives.
                var accProfile = GetAccountProfileByFacebookId(request.FacebookId);
                if (accProfile != null)
                {
                    result.Result = new APIAccountSigninResponse() { AccId = accProfile.AccId.ToString() };
                }
                else
                {
                    //-- Sign up by Facebook --//
                    result = SingUpByFacebook(new APIAccountSignupByFacebookRequest()
                    {
                        Address = request.Address,
                        BirthDay = request.BirthDay,
                        Email = request.Email,
                        FacebookId = request.FacebookId,
                        FirstName = request.FirstName,
                        LastName = request.LastName,
                        MobileNo = request.MobileNo
                    });
                }

            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }

        /// <summary>
        /// Line counterpart of SingInByFacebook; the Line sign-up request has no birthday, so none
        /// is passed on.
        /// </summary>
        public BaseResult<APIAccountSigninResponse> SingInByLine(APIAccountSigninByLineRequest request)
        {
            var result = new BaseResult<APIAccountSigninResponse>();
            try
            {
                var validateEntity = DataAnnotation.ValidateEntity(request);
                if (validateEntity.HasError)
                {
                    result.StatusCode = "405";
                    result.Message = validateEntity.HasErrorMessage;
                    return result;
                }

                var accProfile = GetAccountProfileByLineId(request.LineId);
                if (accProfile != null)
                {
                    result.Result = new APIAccountSigninResponse() { AccId = accProfile.AccId.ToString() };
                }
                else
                {
                    //-- Sign up by Line --//
                    result = SingUpByLine(new APIAccountSignupByLineRequest()
                    {
                        Address = request.Address,
                        Email = request.Email,
                        LineId = request.LineId,
                        FirstName = request.FirstName,
                        LastName = request.LastName,
                        MobileNo = request.MobileNo
                    });
                }

            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }

        /// <summary>
        /// Creates a username and password account, with uniqueness checked against active accounts
        /// only. AccId is never set here, so the returned id is whatever the entity or the save has
        /// given it by the time AddAccountProfile returns.
        /// </summary>
        public BaseResult<APIAccountSignupResponse> SingUp(APIAccountSignupRequest request)
        {
            var result = new BaseResult<APIAccountSignupResponse>();
            try
            {
                var validateEntity = DataAnnotation.ValidateEntity(request);
                if (validateEntity.HasError)
                {
                    result.StatusCode = "405";
                    result.Message = validateEntity.HasErrorMessage;
                    return result;
                }

                var accProfile = GetAccountProfileByUsername(request.Username);
                if (accProfile == null)
                {
                    var data = new AccountProfile();
                    data.Username = request.Username;
                    // Stored only in encrypted form, the same form
                    // GetAccountProfileByUsernamePassword compares against.
                    data.Password = encryptString(request.Password);
                    data.CreateBy = request.Username;
                    data.UpdateBy = request.Username;
                    data.IsActive = true;
                    data.AccountTypeId = AccountTypeConsumer;//เป็น User ที่มาจาก Register
                    AddAccountProfile(data);
                    result.Result = new APIAccountSignupResponse() { AccId = data.AccId.ToString() };
                }
                else
                {
                    result.DuplicateUsername();
                }

            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }

        /// <summary>
        /// Creates an account from Facebook data with no username or password, so ForgotPassword
        /// later answers EmailSigninFacebook for it. An active account with the same Facebook id
        /// gives DuplicateData.
        /// </summary>
        public BaseResult<APIAccountSigninResponse> SingUpByFacebook(APIAccountSignupByFacebookRequest request)
        {
            var result = new BaseResult<APIAccountSigninResponse>();
            try
            {
                var validateEntity = DataAnnotation.ValidateEntity(request);
                if (validateEntity.HasError)
                {
                    result.StatusCode = "405";
                    result.Message = validateEntity.HasErrorMessage;
                    return result;
                }

                var accProfileByFbId = GetAccountProfileByFacebookId(request.FacebookId);
                if (accProfileByFbId == null)
                {
                    var data = new AccountProfile();
                    data.FacebookId = request.FacebookId;
                    data.FirstName = request.FirstName;
                    data.LastName = request.LastName;
                    // Parsed with the fixed "yyyy-MM-dd" pattern, so the client must send year,
                    // month and day joined by dashes.
                    data.Birthday = request.BirthDay.ConvertStringToDateTime("yyyy-MM-dd");
                    data.MobileNo = request.MobileNo;
                    data.Address = request.Address;
                    data.Email = request.Email;
                    // These accounts have no username, so the first name stands in as creator and
                    // updater.
                    data.CreateBy = request.FirstName;
                    data.UpdateBy = request.FirstName;
                    data.IsActive = true;
                    data.AccountTypeId = AccountTypeConsumer;//เป็น User ที่มาจาก Register
                    AddAccountProfile(data);
                    result.Result = new APIAccountSigninResponse() { AccId = data.AccId.ToString() };
                }
                else
                {
                    result.DuplicateData();
                }

            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }

        /// <summary>
        /// Line counterpart of SingUpByFacebook with no birthday; an active account with the same
        /// Line id gives DuplicateData.
        /// </summary>
        public BaseResult<APIAccountSigninResponse> SingUpByLine(APIAccountSignupByLineRequest request)
        {
            var result = new BaseResult<APIAccountSigninResponse>();
            try
            {
                var validateEntity = DataAnnotation.ValidateEntity(request);
                if (validateEntity.HasError)
                {
                    result.StatusCode = "405";
                    result.Message = validateEntity.HasErrorMessage;
                    return result;
                }

                var accProfileByLineId = GetAccountProfileByLineId(request.LineId);
                if (accProfileByLineId == null)
                {
                    var data = new AccountProfile();
                    data.LineId = request.LineId;
                    data.FirstName = request.FirstName;
                    data.LastName = request.LastName;
                    data.MobileNo = request.MobileNo;
                    data.Address = request.Address;
                    data.Email = request.Email;
                    data.CreateBy = request.FirstName;
                    data.UpdateBy = request.FirstName;
                    data.IsActive = true;
                    data.AccountTypeId = AccountTypeConsumer;//เป็น User ที่มาจาก Register
                    AddAccountProfile(data);
                    result.Result = new APIAccountSigninResponse() { AccId = data.AccId.ToString() };
                }
                else
                {
                    result.DuplicateData();
                }

            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }

        /// <summary>
        /// Sets a new password with no current-password check and no request validation; the
        /// overload below is the one that checks the current password.
        /// </summary>
        public BaseResult<bool?> ChangePassword(string accId, string newPassword)
        {
            var result = new BaseResult<bool?>();
            try
            {
                var acc = GetAccountProfileById(accId);
                if (acc != null)
                {
                    acc.Password = encryptString(newPassword);
                    // C# treats a null operand of string + as empty. FirstName "X" with no
                    // LastName gives "X ", and an account with neither gives a single space.
                    acc.UpdateBy = acc.FirstName + " " + acc.LastName;
                    SaveAccountProfile(acc);
                }
                else
                {
                    result.DataNotFound("");
                }
            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }

        /// <summary>
        /// The password changes only when CurrentPassword, after encryptString, equals the stored
        /// value; otherwise the method reports CurrentPasswordInvalid and saves nothing.
        /// </summary>
        public BaseResult<bool?> ChangePassword(APIAccountChangePasswordRequest request)
        {
            var result = new BaseResult<bool?>();
            try
            {
                var validateEntity = DataAnnotation.ValidateEntity(request);
                if (validateEntity.HasError)
                {
                    result.StatusCode = "405";
                    result.Message = validateEntity.HasErrorMessage;
                    return result;
                }

                var acc = GetAccountProfileById(request.AccId);
                if (acc != null)
                {
                    if (acc.Password == encryptString(request.CurrentPassword))
                    {
                        acc.Password = encryptString(request.NewPassword);
                        acc.UpdateBy = acc.FirstName + " " + acc.LastName;
                        SaveAccountProfile(acc);
                    }
                    else
                    {
                        result.CurrentPasswordInvalid();
                    }
                }
                else
                {
                    result.DataNotFound("");
                }
            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }



        /// <summary>
        /// Builds the profile view for an account. There is no try/catch, so a malformed accId or a
        /// lookup exception reaches the caller instead of becoming SystemError.
        /// </summary>
        public BaseResult<APIAccountInfoResponse> GetUserInfo(string accId)
        {
            var result = new BaseResult<APIAccountInfoResponse>();

            var currUser = GetAccountProfileById(accId);
            if (currUser != null)
            {
                result.Result = new APIAccountInfoResponse();
                var accountInfo = new APIAccountInfo();
                accountInfo.AccId = currUser.AccId.ToString();
                accountInfo.Email = currUser.Email;
                accountInfo.FacebookId = currUser.FacebookId;
                accountInfo.LineId = currUser.LineId;
                accountInfo.FirstName = currUser.FirstName;
                accountInfo.Gender = currUser.Gender;
                // A null IsVerify is reported as false.
                accountInfo.IsVerify = (currUser.IsVerify == null) ? false : (bool)currUser.IsVerify;
                accountInfo.LastName = currUser.LastName;
                accountInfo.MobileNo = currUser.MobileNo;
                accountInfo.Username = currUser.Username;
                if (!string.IsNullOrEmpty(currUser.UserImg))
                {
                    // Path.Combine inserts a directory separator when HostPicture lacks a trailing
                    // one, and returns UserImg alone if UserImg is rooted. An account with no
                    // image leaves UserImage unset.
                    var fullFileName = System.IO.Path.Combine(Configurator.HostPicture, currUser.UserImg);
                    accountInfo.UserImage = fullFileName;
                }

                result.Result.AccountInfo = accountInfo;
            }
            else
            {
                result.DataNotFound("");
            }
            return result;
        }

        /// <summary>
        /// True when another active account already holds the request's Facebook id; the
        /// requester's own row is excluded by AccId. An empty id never counts as a duplicate.
        /// Guid.Parse throws on a malformed AccId.
        /// </summary>
        public bool IsDuplicateFacebookId(APIAccountInfo request)
        {
            bool ret = false;
            if (String.IsNullOrEmpty(request.FacebookId))
            {
                return false;
            }
            var guidAccId = Guid.Parse(request.AccId);
            var repo = new Repository<AccountProfile>(_context);
            var countSearch = repo.GetQuery().Where(t => t.FacebookId == request.FacebookId && t.AccId != guidAccId && t.IsActive.Value).Count();
            if (countSearch > 0)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Line id counterpart of IsDuplicateFacebookId with the same exclusions.
        /// </summary>
        public bool IsDuplicateLineId(APIAccountInfo request)
        {
            bool ret = false;
            if (String.IsNullOrEmpty(request.LineId))
            {
                return false;
            }
            var guidAccId = Guid.Parse(request.AccId);
            var repo = new Repository<AccountProfile>(_context);
            var countSearch = repo.GetQuery().Where(t => t.LineId == request.LineId && t.AccId != guidAccId && t.IsActive.Value).Count();
            if (countSearch > 0)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Only verified active accounts count, and the asking account is not excluded; an empty
        /// email is never a duplicate.
        /// </summary>
        public bool IsDuplicateEmail(string email)
        {
            bool ret = false;
            if (String.IsNullOrEmpty(email))
            {
                return false;
            }

            var accProfile = GetAccountProfileByEmailIsVerify(email);
            if (accProfile != null)
            {
                ret = true;
            }

            return ret;
        }
        /// <summary>
        /// Like IsDuplicateEmail, but the verified holder is ignored when it is accId itself, so an
        /// account may keep its own verified address. Example: for an address verified on account
        /// A, passing A gives false and passing B gives true.
        /// </summary>
        public bool IsDuplicateEmailWithAccId(string email, Guid accId)
        {
            bool ret = false;
            if (String.IsNullOrEmpty(email))
            {
                return false;
            }

            var accProfile = GetAccountProfileByEmailIsVerify(email);
            if (accProfile != null)
            {
                if (accProfile.AccId != accId)
                {
                    ret = true;
                }
            }


            return ret;
        }

        /// <summary>
        /// Overwrites the editable profile fields after three uniqueness checks in order: Facebook
        /// id, Line id, then verified email. The first failure ends the call with nothing saved.
        /// Null or empty request fields are copied as they are, so they clear the stored values.
        /// </summary>
        public BaseResult<bool?> SaveUserInfoForAPI(APIAccountInfo request)
        {
            var result = new BaseResult<bool?>();
            try
            {
                var validateEntity = DataAnnotation.ValidateEntity(request);
                if (validateEntity.HasError)
                {
                    result.StatusCode = "405";
                    result.Message = validateEntity.HasErrorMessage;
                    return result;
                }

                var accProfile = GetAccountProfileById(request.AccId);
                if (accProfile != null)
                {
                    if (IsDuplicateFacebookId(request))
                    {
                        result.DuplicateData();
                        return result;
                    }
                    if (IsDuplicateLineId(request))
                    {
                        result.DuplicateData();
                        return result;
                    }
                    if (IsDuplicateEmailWithAccId(request.Email, accProfile.AccId))
                    {
                        result.DuplicateEmail();
                        return result;
                    }

                    // A verified account loses its verified flag when the email changes. String !=
                    // is ordinal and case-sensitive, so a change only in letter case also resets
                    // the flag. An unverified account just takes the new address.
                    if (accProfile.IsVerify.HasValue && accProfile.IsVerify.Value == true)
                    {
                        //verify = true
                        if (accProfile.Email != request.Email)
                        {
                            accProfile.IsVerify = false;
                        }
                        accProfile.Email = request.Email;
                    }
                    else
                    {
                        //verify = false
                        accProfile.Email = request.Email;
                    }


                    // This is the same id the account was loaded by, so the key value is
                    // unchanged.
                    accProfile.AccId = new Guid(request.AccId);
                    accProfile.FirstName = request.FirstName;
                    accProfile.Gender = request.Gender;
                    accProfile.LastName = request.LastName;
                    accProfile.MobileNo = request.MobileNo;
                    accProfile.FacebookId = request.FacebookId;
                    accProfile.LineId = request.LineId;

                    // Commits through the context that loaded accProfile, which is what
                    // SaveAccountProfile requires.
                    SaveAccountProfile(accProfile);
                }
                else
                {
                    result.DataNotFound("");
                }

            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;

        }
        /// <summary>
        /// Stamps both dates with local time, then adds and saves at once. Exceptions go back to
        /// the caller, and the sign-up methods here turn them into SystemError.
        /// </summary>
        public void AddAccountProfile(AccountProfile model)
        {
            try
            {
                var repo = new Repository<AccountProfile>(_context);
                model.CreateDate = DateTime.Now;
                model.UpdateDate = DateTime.Now;
                repo.Add(model);
                repo.SaveChanges();
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Adds and attaches nothing: it stamps UpdateDate and calls SaveChanges, so only changes
        /// the shared context already tracks are written. Every caller here passes an entity it
        /// fetched through _context.
        /// </summary>
        public void SaveAccountProfile(AccountProfile model)
        {
            try
            {
                var repo = new Repository<AccountProfile>(_context);
                model.UpdateDate = DateTime.Now;
                repo.SaveChanges();
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }


        /// <summary>
        /// Stores the image path as given. The returned URL joins HostPicture and the path by plain
        /// concatenation, so HostPicture must end with any separator the path needs; GetUserInfo
        /// joins the same parts with Path.Combine. A missing account gives DataNotFound, and a
        /// malformed accId becomes SystemError.
        /// </summary>
        public BaseResult<APIUploadImageProfileResponse> SaveUserImageAccountProfile(string accId, string userImagePath)
        {
            var result = new BaseResult<APIUploadImageProfileResponse>();

            try
            {
                var guidAccId = Guid.Parse(accId);
                var repo = new Repository<AccountProfile>(_context);
                var acc = repo.GetQuery().Where(t => t.AccId == guidAccId).FirstOrDefault();
                if (acc == null)
                {
                    result.DataNotFound("");
                    return result;
                }

                var updateBy = acc.FirstName + " " + acc.LastName;
                acc.UserImg = userImagePath;
                acc.UpdateDate = DateTime.Now;
                acc.UpdateBy = updateBy;

                repo.SaveChanges();
                result.Result = new APIUploadImageProfileResponse();
                result.Result.UserImg = Configurator.HostPicture + userImagePath;
            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }


            return result;

        }


        /// <summary>
        /// Same flow as SingUp, plus first and last name and the _ins_id_fenrifen value in InsId.
        /// The username check still covers all active accounts, not only those with this InsId.
        /// </summary>
        public BaseResult<APIAccountSignupResponse> SingUpFenrifen(APIAccountSignupFenrifenRequest request)
        {
            var result = new BaseResult<APIAccountSignupResponse>();
            try
            {
                var validateEntity = DataAnnotation.ValidateEntity(request);
                if (validateEntity.HasError)
                {
                    result.StatusCode = "405";
                    result.Message = validateEntity.HasErrorMessage;
                    return result;
                }

                var accProfile = GetAccountProfileByUsername(request.Username);
                if (accProfile == null)
                {
                    var data = new AccountProfile();
                    data.Username = request.Username;
                    data.Password = encryptString(request.Password);
                    data.CreateBy = request.Username;
                    data.UpdateBy = request.Username;
                    data.FirstName = request.Firstname;
                    data.LastName = request.Lastname;
                    data.IsActive = true;
                    data.InsId = _ins_id_fenrifen;
                    data.AccountTypeId = AccountTypeConsumer;//เป็น User ที่มาจาก Register
                    AddAccountProfile(data);
                    result.Result = new APIAccountSignupResponse() { AccId = data.AccId.ToString() };
                }
                else
                {
                    result.DuplicateUsername();
                }

            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }
        /// <summary>
        /// Same as SingUpFenrifen except that InsId receives _ins_id_cyvatia; a username already
        /// taken under either InsId is rejected here as well.
        /// </summary>
        public BaseResult<APIAccountSignupResponse> SingUpCyvatia(APIAccountSignupCyvatiaRequest request)
        {
            var result = new BaseResult<APIAccountSignupResponse>();
            try
            {
                var validateEntity = DataAnnotation.ValidateEntity(request);
                if (validateEntity.HasError)
                {
                    result.StatusCode = "405";
                    result.Message = validateEntity.HasErrorMessage;
                    return result;
                }

                var accProfile = GetAccountProfileByUsername(request.Username);
                if (accProfile == null)
                {
                    var data = new AccountProfile();
                    data.Username = request.Username;
                    data.Password = encryptString(request.Password);
                    data.CreateBy = request.Username;
                    data.UpdateBy = request.Username;
                    data.FirstName = request.Firstname;
                    data.LastName = request.Lastname;
                    data.IsActive = true;
                    data.InsId = _ins_id_cyvatia;
                    data.AccountTypeId = AccountTypeConsumer;//เป็น User ที่มาจาก Register
                    AddAccountProfile(data);
                    result.Result = new APIAccountSignupResponse() { AccId = data.AccId.ToString() };
                }
                else
                {
                    result.DuplicateUsername();
                }

            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }
    }
}
