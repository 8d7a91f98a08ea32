/*
 * Issues and returns per-user tokens kept on AppSecret rows. GetToken finds the row matching app
 * key, password and user key, then returns its stored user_secret or, when the row's isCreate flag
 * is set and either Configurator.BeltedorSecurityKey or the stored secret is null, delegates to
 * CreateToken. CreateToken hashes the user key plus the current time with Configurator.SecurityKey
 * and saves the result on the row. It then overwrites the configurator's Beltedor key with the
 * same value. Neither method throws; failures come back in the result's Message.
 */
using System;
using System.Linq;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess;
using MideFen.Library;
using BelteDor.DataAccess.Object.API;

namespace BelteDor.Business
{
    /// <summary>
    /// Class สำหรับ token 
    /// </summary>
    public class AuthenToken
    {
        #region Constructor
        /// <summary>
        /// Every repository built in the methods wraps this one context, so the row loaded by a
        /// query is the same tracked row that SaveChanges writes.
        /// </summary>
        private MyContext _context = null;
        public AuthenToken()
        {
            _context = new MyContext();
        }
        public AuthenToken(MyContext context)
        {
            // Passing a context lets the caller share one unit of work with other logic classes.
            _context = context;
        }
        #endregion

        /// <summary>
        /// Create token
        /// </summary>
        /// <param name="user_key"></param>
        /// <param name="app_key"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public BaseResult<string> CreateToken(string user_key, string app_key, string password)
        {
            BaseResult<string> baseResult = new BaseResult<string>();

            // Appending the current time to the user key makes each generated token differ from
            // the last, even for the same user.
            var dateInput = DateTime.Now.ToString();
            try
            {
                // The query requires isCreate to be true. SingleOrDefault throws when more than
                // one row matches, and that is caught below and reported in Message.
                Repository<AppSecret> repAppSecret = new Repository<AppSecret>(_context);


                //CheckAppSecret
                var appSecret = repAppSecret.GetQuery().Where(t => t.app_id.Equals(app_key) && t.password.Equals(password) && t.isCreate.Equals(true) && t.user_key.Equals(user_key)).SingleOrDefault();

                if (appSecret != null)
                {
                    //CreateToken
                    var hashHelper = new HashHelper();
                    baseResult.Result = hashHelper.EncryptTokenUsingMd5(user_key + dateInput, Configurator.SecurityKey);
                    // Setting the value on the tracked entity is what lets SaveChanges persist it.
                    appSecret.user_secret = baseResult.Result;

                    //Save
                    repAppSecret.SaveChanges();
                    // The configurator is updated only after the save returns, so a failed save
                    // leaves it unchanged.
                    Configurator.OverwriteBeltedorSecurityKey(baseResult.Result);
                }
                else
                {
                    // Result stays null and StatusCode is not set on this path.
                    baseResult.Message = "Nothing data";
                }

            }
            catch (Exception ex)
            {
                // If SaveChanges throws, Result already holds the new hash while Message holds the
                // error.
                baseResult.Message = ex.Message;
            }

            return baseResult;
        }

        /// <summary>
        /// GetToken
        /// </summary>
        /// <param name="user_key"></param>
        /// <param name="app_key"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public BaseResult<string> GetToken(string user_key, string app_key, string password)
        {
            BaseResult<string> baseResult = new BaseResult<string>();
            try
            {
                // Unlike CreateToken, isCreate is not part of the filter, so rows with either flag
                // value are found here.
                Repository<AppSecret> repAppSecret = new Repository<AppSecret>(_context);

                //CheckAppSecret
                var appSecret = repAppSecret.GetQuery().Where(t => t.app_id.Equals(app_key) && t.password.Equals(password) && t.user_key.Equals(user_key)).SingleOrDefault();

                if (appSecret != null)
                {
                    // When the flag is false, the stored secret is returned as is, even if it is
                    // null.
                    if (appSecret.isCreate)
                    {
                        // CreateToken re-runs the lookup with isCreate true, which holds on this
                        // branch, so it finds the same row.
                        if (Configurator.BeltedorSecurityKey == null || appSecret.user_secret == null)
                        {
                            //CreateToken
                            baseResult = CreateToken(user_key, app_key, password);
                        }
                        else
                        {
                            baseResult.Result = appSecret.user_secret;
                        }
                    }
                    else
                    {
                        //ExistToken
                        baseResult.Result = appSecret.user_secret;
                    }
                }
                else
                {
                    // 401 is set only for unknown credentials; the catch below sets Message alone.
                    baseResult.StatusCode = "401";
                    baseResult.Message = "ไม่สามารถอนุญาติให้ใช้งานในระบบ กรุณารับรองสิทธิ์ก่อนการใช้งาน (You don't have authorized. Please contact the support team to request the permission.";
                }

            }
            catch (Exception ex)
            {
                baseResult.Message = ex.Message;
            }

            return baseResult;
        }

    }
}
