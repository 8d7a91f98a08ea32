/*
 * Issues one-time tokens for e-mail verification and password reset as UserToken rows with an
 * expiry a fixed number of days ahead. Before a new token is added, unused tokens of the same type
 * are expired in place rather than deleted. Later callers load a token by its id string and mark
 * it used once consumed. Every Repository here shares one MyContext, so saves from clearing and
 * adding go through the same context.
 */
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelteDor.Business.Master
{
    public class UserTokenLogic
    {
        private MyContext _context = null;

        private static readonly ILog logger = LogManager.GetLogger(typeof(UserTokenLogic));
        public static string TokenTypeVerifyEmail = "VerifyEmail";
        public static string TokenTypeForgotPassword = "ForgotPassword";
        /// <summary>
        /// Added to the current time to get ExpireDate: a token created at noon expires at noon
        /// three days later.
        /// </summary>
        public int ExpireTokenVerifyEmailDay = 3;//? วัน
        public int ExpireTokenForgotPasswordDay = 3;//? วัน
        
        public UserTokenLogic()
        {
            _context = new MyContext();
        }

        public UserTokenLogic(MyContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Expires earlier verify tokens for every account found by the same e-mail address, not
        /// only model.AccId, before adding the new token.
        /// </summary>
        public BaseResult<Guid> AddUserTokenVerifyEmail(AccountProfile model)
        {
            UserToken userToken = new UserToken();
            userToken.TokenType = TokenTypeVerifyEmail;
            userToken.AccId = model.AccId;
            userToken.CreateDate = DateTime.Now;
            userToken.ExpireDate = DateTime.Now.AddDays(ExpireTokenVerifyEmailDay);

            AccountProfileLogic accService = new AccountProfileLogic(_context);
            List<AccountProfile> listAcc = accService.GetAccountProfilesByEmail(model.Email);
            //clear ข้อมูล Token Email Verify ให้เป็น Expire เดิม
            if (listAcc != null)
            {
                foreach (AccountProfile item in listAcc)
                {
                    ClearUserTokenByAccIdAndTokenType(item.AccId, UserTokenLogic.TokenTypeVerifyEmail);
                }
            }

            return AddUserToken(userToken);
        }

        /// <summary>
        /// Only this account's earlier unused reset tokens are expired before the new one is added.
        /// </summary>
        public BaseResult<Guid> AddUserForgotPassword(AccountProfile model)
        {
            UserToken userToken = new UserToken();
            userToken.TokenType = TokenTypeForgotPassword;
            userToken.AccId = model.AccId;
            userToken.CreateDate = DateTime.Now;
            userToken.ExpireDate = DateTime.Now.AddDays(ExpireTokenForgotPasswordDay);
            // clear access_token forgot Password
            ClearUserTokenByAccIdAndTokenType(model.AccId, UserTokenLogic.TokenTypeForgotPassword);
            return AddUserToken(userToken);
        }

        public void ClearUserTokenByAccIdAndTokenType(Guid accId, string tokenType)
        {
            // Any exception is swallowed, so a new token is still added even if old ones could not
            // be expired.
            try
            {
                Repository<UserToken> db = new Repository<UserToken>(_context);
                // Only tokens never marked used (IsUsed null) are affected; used tokens keep their
                // dates.
                var find = db.GetQuery().Where(t => t.AccId == accId && t.TokenType == tokenType && t.IsUsed == null).ToList();
                if (find != null)
                {
                    foreach (var item in find)
                    {
                        // Setting expiry equal to creation time makes the token already expired
                        // while keeping the row.
                        item.ExpireDate = item.CreateDate;
                    }
                    db.SaveChanges();
                }
            }
            catch (Exception)
            {
            }
        }

        public BaseResult<Guid> AddUserToken(UserToken model)
        {
            BaseResult<Guid> result = new BaseResult<Guid>();

            try
            {
                Repository<UserToken> db = new Repository<UserToken>(_context);
                db.Add(model);
                db.SaveChanges();
                // TokenId is read after SaveChanges, so the returned value is the one the entity
                // holds once saved.
                result.Result = model.TokenId;
            }
            catch (Exception ex)
            {
                // Failures are reported through the result object instead of being thrown.
                result.SystemError(ex);
            }

            return result;
        }

        public UserToken GetUserTokenByTokenId(string tokenId)
        {
            // Guid.Parse throws on a null or malformed string, so callers must pass a valid GUID
            // text.
            Guid guidTokenId = Guid.Parse(tokenId);
            Repository<UserToken> db = new Repository<UserToken>(_context);
            // No expiry or IsUsed filter is applied here; callers must check both themselves, and
            // null means no such token.
            UserToken UserToken = db.GetQuery().Where(t => t.TokenId == guidTokenId).SingleOrDefault();
            return UserToken;
        }

        public void UpdateUserTokenIsUsedByTokenId(Guid tokenId)
        {
            Repository<UserToken> db = new Repository<UserToken>(_context);
            UserToken UserToken = db.GetQuery().Where(t => t.TokenId == tokenId).SingleOrDefault();
            // Precondition: the token must exist, otherwise UserToken is null and this line
            // throws.
            UserToken.IsUsed = true;
            db.SaveChanges();
        }
    }
}
