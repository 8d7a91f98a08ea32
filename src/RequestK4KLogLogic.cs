/*
 * Runs the knock-for-knock matching flow between two drivers. Each driver's accident report is
 * stored as a RequestK4KLog row with its own token, and nearby open reports are offered as
 * candidate parties. A driver then links their token to the other driver's, and once both sides
 * accept, one Task is created per side. Repository and logic objects built from _context share it,
 * so entities read by the query methods are the ones SaveRequestK4KLog persists. After the tasks
 * exist, the class posts notice requests to insurer services, records each outcome on the task and
 * emails insurer contacts; the remaining methods convert entities into API responses and outbound
 * payloads.
 */
using System.Linq;
using System.Text;
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Net.Http;
using MideFen.Library;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using BelteDor.Business.Master;

namespace BelteDor.Business
{
    /// <summary>
    /// RequestK4K
    /// </summary>
    public class RequestK4KLogLogic
    {
        /// <summary>
        /// Negative offset in minutes, added to the current time to get the oldest CreateDate still
        /// treated as an open request; at 10:30 the cutoff is 10:10.
        /// </summary>
        private const int expireTimeMinute = -20;
        /// <summary>
        /// Language code used by the converters; the context-taking constructor leaves it empty, so
        /// every TH comparison fails and the non-Thai branches are taken.
        /// </summary>
        private string _language = string.Empty;
        /// <summary>
        /// Context shared by every repository and by every logic object built with it in this
        /// class, so reads and saves within one call see the same tracked entities.
        /// </summary>
        private MyContext _context = null;

        #region "Constructor"

        /// <summary>
        /// Creates its own context, for callers that have none to share; the language defaults to
        /// th.
        /// </summary>
        public RequestK4KLogLogic(string language = "th")
        {
            _context = new MyContext();
            _language = language;
        }

        /// <summary>
        /// Reuses the caller's context so this instance's reads, saves and transactions run on it;
        /// _language stays empty.
        /// </summary>
        public RequestK4KLogLogic(MyContext context)
        {
            _context = context;
        }

        #endregion

        #region "Get Repository RequestK4KLog"

        /// <summary>
        /// Returns the newest log for the account that was created within the last 20 minutes and
        /// is neither matched nor cancelled, or null; an accId that is not a GUID makes Guid.Parse
        /// throw.
        /// </summary>
        public RequestK4KLog GetRequestK4KLogNotExpireByAccId(string accId)
        {
            Repository<RequestK4KLog> repository = new Repository<RequestK4KLog>(_context);
            Guid guidAccId = Guid.Parse(accId);
            DateTime datetimeExpire = DateTime.Now.AddMinutes(RequestK4KLogLogic.expireTimeMinute);
            // IsK4K becomes true in UpdateMatching and false in CancelToken, so either call takes
            // the row out of this query and the next save starts a new log with a new token.
            RequestK4KLog model = repository.GetQuery().Where(t => t.AccId == guidAccId && t.IsK4K == null && t.CreateDate > datetimeExpire).OrderByDescending(o => o.CreateDate).FirstOrDefault();
            return model;
        }
        /// <summary>
        /// String overload; Guid.Parse throws for text that is not a GUID, and the API wrappers
        /// turn that into a system error.
        /// </summary>
        public RequestK4KLog GetRequestK4KLogByTokenId(String tokenId)
        {
            Guid guidTokenId = Guid.Parse(tokenId);
            return GetRequestK4KLogByTokenId(guidTokenId);
        }
        /// <summary>
        /// Token lookup with no account filter, used for partner logs and for building match
        /// responses.
        /// </summary>
        public RequestK4KLog GetRequestK4KLogByTokenId(Guid guidTokenId)
        {
            Repository<RequestK4KLog> repository = new Repository<RequestK4KLog>(_context);
            // SingleOrDefault returns null when no row has the token and throws if more than one
            // does, so TokenId is expected to be unique.
            return repository.GetQuery().Where(t => t.TokenId == guidTokenId).SingleOrDefault();
        }
        /// <summary>
        /// Matches both token and account, so a log is returned only when the token belongs to the
        /// given account; otherwise callers report data-not-found.
        /// </summary>
        public RequestK4KLog GetRequestK4KLogByMyTokenId(String accId, String tokenId)
        {
            Repository<RequestK4KLog> repository = new Repository<RequestK4KLog>(_context);
            Guid guidTokenId = Guid.Parse(tokenId);
            Guid guidAccId = Guid.Parse(accId);
            return repository.GetQuery().Where(t => t.TokenId == guidTokenId && t.AccId == guidAccId).SingleOrDefault();
        }

        #endregion

        #region SaveRequestK4KLogForAPI
        /// <summary>
        /// สร้างเพื่อบันทึกรถคู่กรณี
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public BaseResult<APITaskK4KResponse> SaveRequestK4KLogForAPI(APITaskK4KRequest request)
        {
            BaseResult<APITaskK4KResponse> resultObj = new BaseResult<APITaskK4KResponse>();

            try
            {
                // Data-annotation checks on the request come first; on failure only the status
                // code and message are set, and nothing is read or written.
                EntityValidationResult resultValidate = DataAnnotation.ValidateEntity(request);
                if (resultValidate.HasError == true)
                {
                    // The status code is the numeric enum value sent as a string.
                    resultObj.StatusCode = ((int)BaseResult<APITaskK4KResponse>.StatusCodeEnum.AttributeValueIncorrect).ToString();
                    resultObj.Message = resultValidate.HasErrorMessage;
                }
                else
                {
                    AccountProfileLogic logic = new AccountProfileLogic(_context);
                    // The profile only supplies the display name stored in CreateBy and UpdateBy;
                    // a missing profile fails on the name concatenation and ends in the catch.
                    AccountProfile profile = logic.GetAccountProfileById(request.AccId);
                    String accName = profile.FirstName + " " + profile.LastName;

                    // An open log from the last 20 minutes is reused, so repeated submissions
                    // within that window update one row and keep one token.
                    RequestK4KLog model = this.GetRequestK4KLogNotExpireByAccId(request.AccId);
                    String token = "";
                    if (model == null)
                    {
                        // New log: the request fields are copied and CreateBy and UpdateBy both
                        // get the caller's name; CarId and PartyFaultId are converted to integers.
                        model = new RequestK4KLog();
                        model.AccId = Guid.Parse(request.AccId);
                        model.AccidentPlace = request.AccidentPlace;
                        model.CarId = Convert.ToInt32(request.CarId);
                        model.DriverFirstName = request.DriverFirstName;
                        model.DriverLastName = request.DriverLastName;
                        model.DriverNumber = request.DriverNumber;
                        model.InsId = request.InsId;
                        model.Latitude = request.Latitude;
                        model.Longitude = request.Longitude;
                        model.PartyFaultId = Convert.ToInt32(request.PartyFaultId);
                        model.CreateBy = accName;
                        model.UpdateBy = accName;
                        // TokenId is read after the add has saved, so the response carries the
                        // value the stored row holds.
                        this.AddRequestK4KLog(model);
                        token = model.TokenId.ToString();
                    }
                    else
                    {
                        // Existing row: every request field is overwritten, CreateBy and
                        // CreateDate are kept, and only UpdateBy changes among the audit names.
                        model.AccId = Guid.Parse(request.AccId);
                        model.AccidentPlace = request.AccidentPlace;
                        model.CarId = Convert.ToInt32(request.CarId);
                        model.DriverFirstName = request.DriverFirstName;
                        model.DriverLastName = request.DriverLastName;
                        model.DriverNumber = request.DriverNumber;
                        model.InsId = request.InsId;
                        model.Latitude = request.Latitude;
                        model.Longitude = request.Longitude;
                        model.PartyFaultId = Convert.ToInt32(request.PartyFaultId);
                        model.UpdateBy = accName;
                        this.SaveRequestK4KLog(model);
                        token = model.TokenId.ToString();
                    }
                    // Candidate parties are the tokens the stored procedure finds for the reported
                    // coordinates, minus the caller's own token.
                    resultObj.Result = new APITaskK4KResponse() { MyTokenId = token,Parties = this.GetParties(Guid.Parse(token),request.Latitude,request.Longitude) };

                }
            }
            catch (Exception ex)
            {
                // Any exception, including GUID parse errors and a missing profile, becomes a
                // system error result instead of propagating.
                resultObj.SystemError(ex);
            }

            return resultObj;
        }
        #endregion

        #region UpdateMatching
        public BaseResult<APITaskK4KMatchingResponse> UpdateMatching(APITaskK4KMatchingRequest request)
        {
            BaseResult<APITaskK4KMatchingResponse> result = new BaseResult<APITaskK4KMatchingResponse>();
            try
            {
                EntityValidationResult resultValidate = DataAnnotation.ValidateEntity(request);
                if (resultValidate.HasError == true)
                {
                    result.StatusCode = ((int)BaseResult<APITaskK4KMatchingResponse>.StatusCodeEnum.AttributeValueIncorrect).ToString();
                    result.Message = resultValidate.HasErrorMessage;
                }
                else
                {
                    AccountProfileLogic logic = new AccountProfileLogic(_context);
                    AccountProfile profile = logic.GetAccountProfileById(request.AccId);
                    String accName = profile.FirstName + " " + profile.LastName;

                    // The caller's log must belong to the caller's account; otherwise the result
                    // is data-not-found and nothing changes.
                    RequestK4KLog model = this.GetRequestK4KLogByMyTokenId(request.AccId, request.MyToken);
                    if (model != null)
                    {
                        // Only the caller's row is linked to the partner token; the partner's row
                        // gets its own MatchingToken only when that partner calls this method.
                        model.MatchingToken = Guid.Parse(request.PartiesToken);
                        model.MatchingDate = DateTime.Now;
                        // Setting IsK4K to true removes the row from
                        // GetRequestK4KLogNotExpireByAccId, so later saves by this account no
                        // longer reuse this token.
                        model.IsK4K = true;
                        model.UpdateBy = accName;
                        this.SaveRequestK4KLog(model);
                        // The response is rebuilt from the stored rows, pairing the caller's
                        // details with the partner's.
                        result.Result = this.GetK4KMaching(request.MyToken);

                    }
                    else
                    {
                        result.DataNotFound("");
                    }
                }
            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }
        #endregion

        #region CancelToken
        public BaseResult<Boolean?> CancelToken(APICancelTokenRequest request)
        {
            // No branch sets Result, so the outcome is carried only by the status fields.
            BaseResult<Boolean?> result = new BaseResult<bool?>();
            try
            {
                EntityValidationResult resultValidate = DataAnnotation.ValidateEntity(request);
                if (resultValidate.HasError == true)
                {
                    result.StatusCode = ((int)BaseResult<APITaskK4KMatchingResponse>.StatusCodeEnum.AttributeValueIncorrect).ToString();
                    result.Message = resultValidate.HasErrorMessage;
                }
                else
                {
                    AccountProfileLogic logic = new AccountProfileLogic(_context);
                    AccountProfile profile = logic.GetAccountProfileById(request.AccId);
                    String accName = profile.FirstName + " " + profile.LastName;

                    RequestK4KLog model = this.GetRequestK4KLogByMyTokenId(request.AccId, request.MyToken);
                    if (model != null)
                    {
                        // IsK4K false marks the log cancelled; it is no longer returned as an open
                        // request, so the next save creates a fresh log and token.
                        model.IsK4K = false;
                        model.UpdateBy = accName;
                        this.SaveRequestK4KLog(model);
                    }
                    else
                    {
                        result.DataNotFound("");
                    }
                }
            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }
        #endregion

        #region ClearActionToken
        public BaseResult<APIUpdateK4KAcceptResponse> ClearActionToken(APIClearActionTokenRequest request)
        {
            BaseResult<APIUpdateK4KAcceptResponse> result = new BaseResult<APIUpdateK4KAcceptResponse>();
            // Result starts as an empty response so callers get an object even when no task id is
            // set.
            result.Result = new APIUpdateK4KAcceptResponse();
            try
            {
                EntityValidationResult resultValidate = DataAnnotation.ValidateEntity(request);
                if (resultValidate.HasError == true)
                {
                    result.StatusCode = ((int)BaseResult<APITaskK4KMatchingResponse>.StatusCodeEnum.AttributeValueIncorrect).ToString();
                    result.Message = resultValidate.HasErrorMessage;
                }
                else
                {
                    AccountProfileLogic logic = new AccountProfileLogic(_context);
                    AccountProfile profile = logic.GetAccountProfileById(request.AccId);
                    String accName = profile.FirstName + " " + profile.LastName;

                    TaskConsumerLogic tLogic = new TaskConsumerLogic(_context);
                    // A task whose K4K owner reference is the caller's token means both sides
                    // already accepted and the tasks exist.
                    DataAccess.Entity.Task task = tLogic.GetTaskByK4KOwner(Guid.Parse(request.MyToken));


                    RequestK4KLog model = this.GetRequestK4KLogByMyTokenId(request.AccId, request.MyToken);
                    if (model != null)
                    {
                        // Without a task, the accept answer is reset to null so the user can
                        // answer again through UpdateK4KAccept; once a task exists, the log is
                        // left as it is and the task id is returned.
                        if (task == null)
                        {
                            model.IsAccept = null;
                            model.UpdateBy = accName;
                            this.SaveRequestK4KLog(model);
                        }
                        else
                        {
                            result.Result = new APIUpdateK4KAcceptResponse();
                            result.Result.TaskId = task.TaskId;
                        }
                    }
                    else
                    {
                        result.DataNotFound("");
                    }
                }
            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }
        #endregion

        #region GetK4KMachingForAPI
        /// <summary>
        /// สร้างเพื่อ get ข้อมูลรถจากการิน K4K ให้คู่กรณี
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public BaseResult<APITaskK4KMatchingResponse> GetK4KMachingForAPI(String token)
        {
            BaseResult<APITaskK4KMatchingResponse> result = new BaseResult<APITaskK4KMatchingResponse>();
            try
            {
                // Null from GetK4KMaching, for an unknown token or one not yet linked to a
                // partner, becomes data-not-found.
                APITaskK4KMatchingResponse model = this.GetK4KMaching(token);
                if (model != null)
                {
                    result.Result = model;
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
        #endregion

        #region GetK4KMachingLatestForAPI
        /// <summary>
        /// สร้างเพื่อ get ข้อมูลรถจากการิน K4K ให้คู่กรณี
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public BaseResult<APITaskK4KMatchingResponse> GetK4KMachingLatestForAPI(APIK4KMatchingLatestRequest request)
        {
            BaseResult<APITaskK4KMatchingResponse> result = new BaseResult<APITaskK4KMatchingResponse>();
            try
            {
                // Same wrapping as GetK4KMachingForAPI, but the pair is found by account and
                // position instead of by token.
                APITaskK4KMatchingResponse model = this.GetK4KMachingLatest(request);
                if (model != null)
                {
                    result.Result = model;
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
        #endregion

        #region GetK4KMaching
        /// <summary>
        /// สร้างเพื่อ get ข้อมูลรถจากการิน K4K ให้คู่กรณี
        /// </summary>
        /// <param name="tokenId"></param>
        /// <returns></returns>
        public APITaskK4KMatchingResponse GetK4KMaching(String tokenId)
        {
            // Returns null unless the token's log exists and has been linked to a partner through
            // UpdateMatching.
            APITaskK4KMatchingResponse myModel = null;

            RequestK4KLog model = this.GetRequestK4KLogByTokenId(tokenId);

            if (model != null && model.MatchingToken != null)
            {
                myModel = new APITaskK4KMatchingResponse();
                // The partner is loaded by the linked token, and each side's car info is converted
                // with that side's own insurer id.
                RequestK4KLog modelParties = this.GetRequestK4KLogByTokenId(model.MatchingToken.ToString());
                myModel.MyInfo = this.ConvertRequestK4KLogToAPIParties(model, model.InsId);
                myModel.PartiesInfo = this.ConvertRequestK4KLogToAPIParties(modelParties, modelParties.InsId);
            }

            return myModel;
        }
        public APITaskK4KMatchingResponse GetK4KMachingLatest(APIK4KMatchingLatestRequest request)
        {

            APITaskK4KMatchingResponse myModel = null;
            // The procedure result is deferred, so FirstOrDefault runs it and yields Guid.Empty
            // when it returns no rows, which the next check treats as no match; Convert.ToSingle
            // turns a null coordinate string into 0.
            Guid tokenId = this.ProcRequestK4KLasted(request.AccId, Convert.ToSingle(request.Latitude), Convert.ToSingle(request.Longitude)).FirstOrDefault();
            if (tokenId != Guid.Empty)
            {
                myModel = new APITaskK4KMatchingResponse();

                RequestK4KLog model = this.GetRequestK4KLogByTokenId(tokenId);
                RequestK4KLog modelParties = this.GetRequestK4KLogByTokenId(model.MatchingToken.ToString());

                myModel.MyInfo = this.ConvertRequestK4KLogToAPIParties(model, model.InsId);
                // Both sides are converted with the caller's insurer id here, unlike
                // GetK4KMaching, which uses each side's own.
                myModel.PartiesInfo = this.ConvertRequestK4KLogToAPIParties(modelParties, model.InsId);
            }


            return myModel;
        }
        #endregion

        #region GetParties
        /// <summary>
        /// Runs the nearby-request procedure for the coordinates, drops the caller's token and
        /// converts each remaining log into an APIParties entry, in the order the database query
        /// returns them.
        /// </summary>
        public List<APIParties> GetParties(Guid tokenId, string lat, string lng)
        {

            List<APIParties> result = new List<APIParties>();

            // ToList runs the procedure once, so the removal and the Contains filter below work on
            // one fixed list.
            List<Guid> parties = this.ProcRequestK4K(Convert.ToSingle(lat), Convert.ToSingle(lng)).ToList();
            if (parties != null)
            {
                // List.Remove drops only the first occurrence; for example, tokens [A, B, A] with
                // tokenId A leave [B, A].
                parties.Remove(tokenId);

                Repository<RequestK4KLog> repo = new Repository<RequestK4KLog>(_context);
                // Contains over the local list becomes an IN filter in the database query; an
                // empty list yields no rows and an empty result.
                List<RequestK4KLog> modelList = repo.GetQuery().Where(t => parties.Contains(t.TokenId)).ToList();
                if (modelList != null)
                {
                    foreach (RequestK4KLog item in modelList)
                    {
                        result.Add(ConvertRequestK4KLogToAPIParties(item, item.InsId));
                    }
                }
            }

            return result;
        }
        #endregion

        #region GetTaskK4KDetail
        /// <summary>
        /// Looks up the task by account id and task id, then expands it into the detail response
        /// with both sides' cars, the pictures and the e-slip template.
        /// </summary>
        public BaseResult<APITaskK4KDetailResponse> GetTaskK4KDetail(String accId, String taskId)
        {
            BaseResult<APITaskK4KDetailResponse> result = new BaseResult<APITaskK4KDetailResponse>();
            try
            {
                TaskConsumerLogic logic = new TaskConsumerLogic(_context);
                DataAccess.Entity.Task model = logic.GetTaskById(Guid.Parse(accId), taskId);

                if (model != null)
                {
                    result.Result = this.ConvertTaskToAPITaskK4KDetail(model);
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
        #endregion

        #region ProcRequestK4K
        /// <summary>
        /// Returns a deferred query: the procedure runs each time the result is enumerated, so
        /// callers materialise it once with ToList or FirstOrDefault.
        /// </summary>
        public DbRawSqlQuery<Guid> ProcRequestK4K(float lat, float lng)
        {
            SqlParameter sqlparamLat = new SqlParameter("@lat", lat);
            SqlParameter sqlparamLng = new SqlParameter("@lng", lng);

            return _context.Database.SqlQuery<Guid>("Proc_RequestK4K @lat,@lng", sqlparamLat, sqlparamLng);
        }
        #endregion

        #region ProcRequestK4KLasted

        /// <summary>
        /// The command text passes the values positionally as lat, lng, accId; the order in which
        /// the SqlParameter objects are listed only matters for binding the names.
        /// </summary>
        public DbRawSqlQuery<Guid> ProcRequestK4KLasted(String accId, float lat, float lng)
        {
            SqlParameter sqlparamAccId = new SqlParameter("@accId", accId);
            SqlParameter sqlparamLat = new SqlParameter("@lat", lat);
            SqlParameter sqlparamLng = new SqlParameter("@lng", lng);

            return _context.Database.SqlQuery<Guid>("Proc_RequestK4KLasted @lat,@lng,@accId", sqlparamLat, sqlparamLng, sqlparamAccId);
        }
        #endregion

        #region ValidatePolicy
        public BaseResult<K4KResult> ValidatePolicy(APIValidatePolicyRequest request)
        {
            BaseResult<K4KResult> result = new BaseResult<K4KResult>();

            try
            {
                EntityValidationResult resultValidate = DataAnnotation.ValidateEntity(request);
                if (resultValidate.HasError == true)
                {
                    result.StatusCode = ((int)BaseResult<APITaskK4KResponse>.StatusCodeEnum.AttributeValueIncorrect).ToString();
                    result.Message = resultValidate.HasErrorMessage;
                }
                else if (request.CarId == null || request.CarId == 0)
                {
                    // A CarId of 0 is rejected the same way as a missing one, with a fixed
                    // required-field message.
                    result.StatusCode = ((int)BaseResult<APITaskK4KResponse>.StatusCodeEnum.AttributeValueIncorrect).ToString();
                    result.Message = "The CarId field is required.";
                }
                else
                {
                    CarInfoLogic carLogic = new CarInfoLogic(_context);
                    // The car is looked up by owner account and id, so a car that does not belong
                    // to the account gives data-not-found.
                    DataAccess.Entity.CarInfo car = carLogic.GetCarInfoById(request.AccId, request.CarId.Value);
                    if (car != null)
                    {
                        ApiHttpProcessor httpPost = new ApiHttpProcessor(String.Empty);
                        PolicyRequest policy = new PolicyRequest();
                        // The license number is front and back joined with no separator; for
                        // example, front AB and back 1234 give AB1234.
                        policy.car_license_no = car.CarRegisFront + car.CarRegisBack;
                        policy.car_license_no_front = car.CarRegisFront;
                        policy.car_license_no_back = car.CarRegisBack;
                        policy.car_license_province = car.CarRegisProvince.ProvinceName;
                        policy.car_license_province_short = car.CarRegisProvince.ProvinceTitle;
                        policy.insurer_id = car.CarPolicy.PolicyInsId;
                        policy.driver_first_name = request.DriverName;
                        policy.driver_last_name = request.DriverLastname;
                        policy.driver_mobile_no = request.DriverNumber;
                        policy.policy_no = car.CarPolicy.PolicyCode;

                        // JavaScriptSerializer writes the property names exactly as PolicyRequest
                        // declares them, which matches the snake_case fields set above.
                        var javaScriptSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                        String strJson = javaScriptSerializer.Serialize(policy);
                        // execute Service
                        ApiResponse apiResponse = httpPost.ExecutePOST(Configurator.UriValidatePolicyInsurance
                            , new StringContent(strJson)
                            , ApiHttpProcessor.contentTypeJson);

                        if (apiResponse.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();

                            if (apiResponse.ResponseContent != "")
                            {
                                // The service's own BaseResult replaces the local one, so its
                                // status code and message are returned as received.
                                result = serializer.Deserialize<BaseResult<K4KResult>>(apiResponse.ResponseContent);
                                // When the service returns a policy, each non-empty owner field
                                // and the policy number overwrite the stored car policy; empty
                                // values leave the stored data untouched.
                                if (result.Result.policy != null)
                                {
                                    PolicyResult policyResult = result.Result.policy;
                                    if (!String.IsNullOrEmpty(policyResult.owner_first_name))
                                    {
                                        car.CarPolicy.OwnerFirstName = policyResult.owner_first_name;
                                    }
                                    if (!String.IsNullOrEmpty(policyResult.owner_last_name))
                                    {
                                        car.CarPolicy.OwnerLastName = policyResult.owner_last_name;
                                    }
                                    if (!String.IsNullOrEmpty(policyResult.owner_mobile_no))
                                    {
                                        car.CarPolicy.OwnerPhoneNumber = policyResult.owner_mobile_no;
                                    }
                                    if (!String.IsNullOrEmpty(policyResult.policy_no))
                                    {
                                        car.CarPolicy.PolicyCode = policyResult.policy_no;
                                    }
                                    // The car's policy changes are persisted through CarInfoLogic,
                                    // which was built with this instance's context.
                                    carLogic.UpdateCar(car);
                                }
                                else
                                {
                                    // When the reply has no policy, the service message is copied
                                    // into SystemErrorMessage for the caller.
                                    result.SystemErrorMessage = result.Message;
                                }
                            }
                            else
                            {
                                // Empty body: a result with success false and a fixed message is
                                // built, so callers can still read Result.result.
                                result.DataNotFound("");
                                result.Result = new K4KResult();
                                result.Result.result = new Result();
                                result.Result.result.success = "false";
                                result.Result.result.message = "not data";
                            }

                        }
                        else
                        {
                            // Non-OK HTTP status: the raw response body becomes the message, and
                            // the status becomes a third-party error.
                            result.Result = new K4KResult();
                            result.Result.result = new Result();
                            result.Result.result.success = "false";
                            result.Result.result.message = apiResponse.ResponseContent;

                            result.ThirdPartyError();
                        }

                    }
                    else
                    {
                        result.DataNotFound("");
                    }
                }
            }
            catch (Exception ex)
            {
                result.SystemError(ex);
            }

            return result;
        }
        #endregion

        #region ValidateNotExprieToken
        /// <summary>
        /// Acceptance is allowed for 60 minutes after the log was created, which is longer than the
        /// 20-minute reuse window; for example, a log created at 09:00 gives true at 09:59 and
        /// false at 10:01, and a null log gives false.
        /// </summary>
        public bool ValidateNotExprieTokenForAccpet(RequestK4KLog request)
        {
            if (request == null)
                return false;

            bool result = true;
            int m = -60;
            DateTime d = DateTime.Now.AddMinutes(m);
            result = request.CreateDate > d;

            return result;
        }
        #endregion

        #region Send Insurance and save NoticeCode NoticeDate
        /// <summary>
        /// Posts the task's accident, owner and third-party data to the insurer notice service,
        /// then records the outcome on the task in the finally block, whether the call succeeded,
        /// failed or threw.
        /// </summary>
        public BaseResult<K4KNotice> SendInsuranceNoticeAndSaveNoticeCodeNoticeDate(string taskId, string noticeCodeBy = "")
        {
            BaseResult<K4KNotice> result = new BaseResult<K4KNotice>();
            try
            {
                logger.Debug("Start SendInsuranceNoticeAndSaveNoticeCodeNoticeDate:TaskId = " + taskId);
                ApiHttpProcessor httpPost = new ApiHttpProcessor(String.Empty);
                // Loads the task again through this instance's context and builds the request from
                // its stored K4K owner and party logs.
                K4KRequestData requestData = ConvertTaskToK4KRequest(taskId);
                string strRequest = Newtonsoft.Json.JsonConvert.SerializeObject(requestData);
                // execute Service
                ApiResponse apiResponse = httpPost.ExecutePOST(Configurator.UriK4KGetNotice
                    , new StringContent(strRequest)
                    , ApiHttpProcessor.contentTypeJson);

                if (apiResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    logger.Debug("SendInsuranceNoticeAndSaveNoticeCodeNoticeDate:ResponseContent = " + apiResponse.ResponseContent);
                    if (apiResponse.ResponseContent != "")
                    {
                        // The service's BaseResult replaces the local one, and a non-200 status
                        // code inside the body counts as a third-party error even when HTTP
                        // returned OK.
                        result = Newtonsoft.Json.JsonConvert.DeserializeObject<BaseResult<K4KNotice>>(apiResponse.ResponseContent);
                        if (result.StatusCode != "200")
                        {
                            result.ThirdPartyError();
                        }
                        else if (result.StatusCode == "200" && result.Message == "false")
                        {
                            // Status 200 with the text false as the message is treated as a reply
                            // that carried no claim number.
                            result.ThirdPartyErrorNoClaimNo();
                        }
                    }
                    else
                    {
                        // Empty body: DataNotFound is set and Result stays null, so the finally
                        // block records a failed send.
                        result.DataNotFound("");
                    }

                }
                else
                {
                    logger.Debug("SendInsuranceNoticeAndSaveNoticeCodeNoticeDate:statusCode = " + apiResponse.StatusCode);
                    // An empty K4KNotice is set so the finally block takes its first branch and
                    // stores the notice fields as empty.
                    result.Result = new K4KNotice();
                    result.ThirdPartyError();
                }
            }
            catch (Exception ex)
            {
                logger.Error("SendInsuranceNoticeAndSaveNoticeCodeNoticeDate", ex);
                result.SystemError(ex);
            }
            finally
            {
                // Runs after success, failure and exceptions alike: a present Result stores the
                // notice number, date, success flag and message, while a missing one stores only a
                // failed send with the error text.
                if (result.Result != null)
                {

                    DataAccess.Entity.Task taskUpd = new DataAccess.Entity.Task();
                    taskUpd.NoticeCode = result.Result.NoticeNumber;
                    taskUpd.NoticeCodeDate = result.Result.NoticeDatetime;
                    taskUpd.IsSendInsurance = result.Result.success;
                    taskUpd.SendInsuranceMessage = result.Result.message;
                    taskUpd.SendInsuranceError = result.SystemErrorMessage;
                    taskUpd.TaskId = taskId;
                    // NoticeCodeBy is assigned only when a non-empty value is passed.
                    if (!string.IsNullOrEmpty(noticeCodeBy)) taskUpd.NoticeCodeBy = noticeCodeBy;
                    // The outcome is saved through a TaskConsumerLogic built with the language th,
                    // not through one that receives _context.
                    TaskConsumerLogic logic = new TaskConsumerLogic("th");
                    logic.SaveTaskAfterCallNoticeInsurer(taskUpd);
                }
                else
                {
                    DataAccess.Entity.Task taskUpd = new DataAccess.Entity.Task();
                    taskUpd.IsSendInsurance = false;
                    taskUpd.SendInsuranceError = result.SystemErrorMessage;
                    taskUpd.TaskId = taskId;
                    if (!string.IsNullOrEmpty(noticeCodeBy)) taskUpd.NoticeCodeBy = noticeCodeBy;
                    TaskConsumerLogic logic = new TaskConsumerLogic("th");
                    logic.SaveTaskAfterCallNoticeInsurer(taskUpd);
                }
            }

            return result;
        }
        #endregion

        #region Send Insurance and save NoticeCode NoticeDate For Non Accident
        /// <summary>
        /// Same flow as the accident notice, except the payload is built from the task alone with
        /// no third party, it is posted to the non-accident service URL, and a message of false is
        /// not treated separately.
        /// </summary>
        public BaseResult<K4KNotice> SendInsuranceNoticeAndSaveNoticeCodeNoticeDateForNonAccident(string taskId, string noticeCodeBy = "")
        {
            BaseResult<K4KNotice> result = new BaseResult<K4KNotice>();
            try
            {
                logger.Debug("Start SendInsuranceNoticeAndSaveNoticeCodeNoticeDateForNonAccident:TaskId = " + taskId);
                ApiHttpProcessor httpPost = new ApiHttpProcessor(String.Empty);
                // Location and policy owner come from the task record itself rather than from
                // request logs.
                NARequestData requestData = ConvertTaskToNARequest(taskId);
                string strRequest = Newtonsoft.Json.JsonConvert.SerializeObject(requestData);
                // execute Service
                ApiResponse apiResponse = httpPost.ExecutePOST(Configurator.UriNAGetNotice
                    , new StringContent(strRequest)
                    , ApiHttpProcessor.contentTypeJson);

                if (apiResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    logger.Debug("SendInsuranceNoticeAndSaveNoticeCodeNoticeDateForNonAccident:ResponseContent = " + apiResponse.ResponseContent);
                    if (apiResponse.ResponseContent != "")
                    {
                        // Only a non-200 status code inside the body becomes a third-party error
                        // here.
                        result = Newtonsoft.Json.JsonConvert.DeserializeObject<BaseResult<K4KNotice>>(apiResponse.ResponseContent);
                        if (result.StatusCode != "200")
                        {
                            result.ThirdPartyError();
                        }
                    }
                    else
                    {
                        result.DataNotFound("");
                    }

                }
                else
                {
                    logger.Debug("SendInsuranceNoticeAndSaveNoticeCodeNoticeDateForNonAccident:statusCode = " + apiResponse.StatusCode);
                    result.Result = new K4KNotice();
                    result.ThirdPartyError();
                }
            }
            catch (Exception ex)
            {
                logger.Error("SendInsuranceNoticeAndSaveNoticeCodeNoticeDateForNonAccident", ex);
                result.SystemError(ex);
            }
            finally
            {
                // Records the outcome as the accident version does: notice data when a result
                // exists, otherwise a failed send with the error text.
                if (result.Result != null)
                {

                    DataAccess.Entity.Task taskUpd = new DataAccess.Entity.Task();
                    taskUpd.NoticeCode = result.Result.NoticeNumber;
                    taskUpd.NoticeCodeDate = result.Result.NoticeDatetime;
                    taskUpd.IsSendInsurance = result.Result.success;
                    taskUpd.SendInsuranceMessage = result.Result.message;
                    taskUpd.SendInsuranceError = result.SystemErrorMessage;
                    taskUpd.TaskId = taskId;
                    if (!string.IsNullOrEmpty(noticeCodeBy)) taskUpd.NoticeCodeBy = noticeCodeBy;
                    TaskConsumerLogic logic = new TaskConsumerLogic("th");
                    logic.SaveTaskAfterCallNoticeInsurer(taskUpd);
                }
                else
                {
                    DataAccess.Entity.Task taskUpd = new DataAccess.Entity.Task();
                    taskUpd.IsSendInsurance = false;
                    taskUpd.SendInsuranceError = result.SystemErrorMessage;
                    taskUpd.TaskId = taskId;
                    if (!string.IsNullOrEmpty(noticeCodeBy)) taskUpd.NoticeCodeBy = noticeCodeBy;
                    TaskConsumerLogic logic = new TaskConsumerLogic("th");
                    logic.SaveTaskAfterCallNoticeInsurer(taskUpd);
                }
            }

            return result;
        }
        #endregion

        #region SendEmailWhenK4KSuccess
        /// <summary>
        /// Emails the contacts configured for the task's insurer and task type, with a link to the
        /// task detail page; nothing is sent when no configuration exists, and any failure is only
        /// logged.
        /// </summary>
        public void SendEmailWhenK4KSuccess(String taskId, System.Web.HttpContext httpContext)
        {
            try
            {
                TaskConsumerLogic tLogic = new TaskConsumerLogic(this._context);
                DataAccess.Entity.Task task = tLogic.GetTaskById(taskId);

                EmailConfigLogic eLogic = new EmailConfigLogic(_context);
                // The config is keyed by insurer id and task type id, so recipients can differ per
                // insurer and per task type.
                EmailConfig emailConfig = eLogic.GetEmailConfigByInsureIdAndTaskTypeId(task.InsId, task.TaskTypeId);

                if (emailConfig != null)
                {


                    // SMTP settings come from configuration, and MailPort and MailSSL must convert
                    // to an int and a bool or Convert throws into the catch.
                    String hostMail = BelteDor.DataAccess.Configurator.MailHost;
                    String userMail = BelteDor.DataAccess.Configurator.MailUser;
                    String passMail = BelteDor.DataAccess.Configurator.MailPass;
                    Int32 portMail = Convert.ToInt32(BelteDor.DataAccess.Configurator.MailPort);
                    Boolean sslMail = Convert.ToBoolean(BelteDor.DataAccess.Configurator.MailSSL);

                    SendMail sendMail = new SendMail(hostMail, userMail, passMail, portMail, sslMail);

                    string urlDetail = Configurator.UriTaskKnockForKnockDetail + "/" + task.TaskId;
                    // The registration text is front, back and province separated by spaces;
                    // without a province it ends in a trailing space, for example "AB 1234 ".
                    string registerCar = task.CarInfo.CarRegisFront + " " + task.CarInfo.CarRegisBack + " " + ((task.CarInfo.CarRegisProvince != null) ? task.CarInfo.CarRegisProvince.ProvinceName : "");
                    StringBuilder bodyMail = new StringBuilder();
                    bodyMail.Append(EmailTemplateLogic.GetEmailTemplateVerifyKnockForKnock(registerCar, urlDetail, httpContext));
                    sendMail.SenderName = "BelteDor Service";
                    // The [CarRegis] placeholder in the subject template is replaced by the
                    // registration text built above.
                    sendMail.Subject = "[BelteDor]: แจ้งการทำรายการ \"ชนแล้วแยก\" จากเลขทะเบียน [CarRegis]".Replace("[CarRegis]", registerCar);
                    sendMail.MailToHTML = true;
                    sendMail.Body = bodyMail.ToString();
                    sendMail.mailSendFrom = userMail;


                    // Recipients are separated by semicolons with empty entries dropped; for
                    // example, a@x;b@y; gives two addresses, both added to one message.
                    String[] emailReceiverList = emailConfig.Emailconfig.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    if (emailReceiverList.Length > 0)
                    {
                        sendMail.ToUsers = new System.Net.Mail.MailAddressCollection();

                        foreach (string emailReceiverAddress in emailReceiverList)
                        {
                            sendMail.ToUsers.Add(emailReceiverAddress);
                        }
                        sendMail.SendingManyReceives();
                    }
                    else
                    {
                        // Reached only when the split finds no address, in which case the raw
                        // config string is used as the single recipient.
                        sendMail.ToUser = emailConfig.Emailconfig;
                        sendMail.Sending();
                    }


                }
            }
            catch (Exception ex)
            {
                logger.Error("SendEmailWhenK4KSuccess", ex);
            }
        }
        #endregion

        #region SendEmailWhenNARequest
        /// <summary>
        /// Same as the K4K email, but with the non-accident template and subject; the detail link
        /// is built from the same KnockForKnock detail URL.
        /// </summary>
        public void SendEmailWhenNARequest(String taskId, System.Web.HttpContext httpContext)
        {
            try
            {
                TaskConsumerLogic tLogic = new TaskConsumerLogic(this._context);
                DataAccess.Entity.Task task = tLogic.GetTaskById(taskId);

                EmailConfigLogic eLogic = new EmailConfigLogic(_context);
                EmailConfig emailConfig = eLogic.GetEmailConfigByInsureIdAndTaskTypeId(task.InsId, task.TaskTypeId);

                if (emailConfig != null)
                {


                    String hostMail = BelteDor.DataAccess.Configurator.MailHost;
                    String userMail = BelteDor.DataAccess.Configurator.MailUser;
                    String passMail = BelteDor.DataAccess.Configurator.MailPass;
                    Int32 portMail = Convert.ToInt32(BelteDor.DataAccess.Configurator.MailPort);
                    Boolean sslMail = Convert.ToBoolean(BelteDor.DataAccess.Configurator.MailSSL);

                    SendMail sendMail = new SendMail(hostMail, userMail, passMail, portMail, sslMail);

                    string urlDetail = Configurator.UriTaskKnockForKnockDetail + "/" + task.TaskId;
                    string registerCar = task.CarInfo.CarRegisFront + " " + task.CarInfo.CarRegisBack + " " + ((task.CarInfo.CarRegisProvince != null) ? task.CarInfo.CarRegisProvince.ProvinceName : "");
                    StringBuilder bodyMail = new StringBuilder();
                    bodyMail.Append(EmailTemplateLogic.GetEmailTemplateVerifyNonAccident(registerCar, urlDetail, httpContext));
                    sendMail.SenderName = "BelteDor Service";
                    sendMail.Subject = "[BelteDor]: แจ้งการทำรายการ \"เคลมแห้ง\" จากเลขทะเบียน [CarRegis]".Replace("[CarRegis]", registerCar);
                    sendMail.MailToHTML = true;
                    sendMail.Body = bodyMail.ToString();
                    sendMail.mailSendFrom = userMail;



                    // Semicolon-separated recipients with empty entries dropped, as in
                    // SendEmailWhenK4KSuccess.
                    String[] emailReceiverList = emailConfig.Emailconfig.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    if (emailReceiverList.Length > 0)
                    {
                        sendMail.ToUsers = new System.Net.Mail.MailAddressCollection();

                        foreach (string emailReceiverAddress in emailReceiverList)
                        {
                            sendMail.ToUsers.Add(emailReceiverAddress);
                        }
                        sendMail.SendingManyReceives();
                    }
                    else
                    {
                        sendMail.ToUser = emailConfig.Emailconfig;
                        sendMail.Sending();
                    }


                }
            }
            catch (Exception ex)
            {
                logger.Error("SendEmailWhenNARequest", ex);
            }
        }
        #endregion

        #region UpdateK4KAccept
        /// <summary>
        /// สร้างเพื่อ ยอมรับหรือไม่ยอมรับเคลม
        /// </summary>
        /// <param name="request"></param>
        /// <param name="httpContext"></param>
        /// <returns></returns>
        public BaseResult<APIUpdateK4KAcceptResponse> UpdateK4KAccept(APITaskUpdateK4KAcceptRequest request, System.Web.HttpContext httpContext)
        {
            BaseResult<APIUpdateK4KAcceptResponse> result = new BaseResult<APIUpdateK4KAcceptResponse>();
            // Result is created up front so callers receive an object even on the timeout and
            // error paths.
            result.Result = new APIUpdateK4KAcceptResponse();
            try
            {
                EntityValidationResult resultValidate = DataAnnotation.ValidateEntity(request);
                if (resultValidate.HasError == true)
                {
                    result.StatusCode = ((int)BaseResult<APIUpdateK4KAcceptResponse>.StatusCodeEnum.AttributeValueIncorrect).ToString();
                    result.Message = resultValidate.HasErrorMessage;
                }
                else
                {
                    // The transaction on the shared context covers the answer save, and Commit is
                    // called only on the path where no task exists yet; disposing it without
                    // Commit rolls back, though the other paths write nothing.
                    using (var transaction = _context.Database.BeginTransaction())
                    {

                        AccountProfileLogic aLogic = new AccountProfileLogic(_context);
                        TaskConsumerLogic tLogic = new TaskConsumerLogic(_context);
                        AccountProfile profile = aLogic.GetAccountProfileById(request.AccId);
                        String accName = profile.FirstName + " " + profile.LastName;

                        RequestK4KLog model = this.GetRequestK4KLogByMyTokenId(request.AccId, request.MyToken);
                        // An existing task for the caller's token means acceptance already
                        // completed, so its id is returned and the answer is not changed.
                        DataAccess.Entity.Task task = tLogic.GetTaskByK4KOwner(Guid.Parse(request.MyToken));

                        if (model != null)
                        {
                            if (!ValidateNotExprieTokenForAccpet(model))
                            {
                                // Answers given after the 60-minute window get a token-timeout
                                // result.
                                result.K4KTokenTimeOut();
                            }
                            else
                            {
                                if (task == null)
                                {

                                    // The caller's answer is saved before the partner is checked,
                                    // so the first of two accepting users stores only their
                                    // answer.
                                    model.IsAccept = request.IsAccept;
                                    model.UpdateBy = accName;
                                    this.SaveRequestK4KLog(model);

                                    if (model.MatchingToken != null)
                                    {
                                        RequestK4KLog requestParties = this.GetRequestK4KLogByTokenId(model.MatchingToken.ToString());
                                        // Tasks are created only when the partner log exists and
                                        // both IsAccept values are true; for example, if A accepts
                                        // while B's answer is still null, nothing more happens,
                                        // and when B then accepts and sees A's true, B's call
                                        // creates both tasks.
                                        if (requestParties != null && model.IsAccept == true && requestParties.IsAccept == true)
                                        {
                                            AccountProfile profileOwner = aLogic.GetAccountProfileById(model.AccId.ToString());
                                            String ownerName = profileOwner.FirstName + " " + profileOwner.LastName;
                                            // Each task is built from its own log, so its owner
                                            // reference is that log's token and its party
                                            // reference is the matching token; this is how each
                                            // side later finds its task through GetTaskByK4KOwner.
                                            DataAccess.Entity.Task taskOwner = this.ConvertRequestK4KLogToTaskInfo(model);
                                            taskOwner.CreateBy = ownerName;
                                            taskOwner.UpdateBy = ownerName;

                                            AccountProfile profilePar = aLogic.GetAccountProfileById(requestParties.AccId.ToString());
                                            String parName = profilePar.FirstName + " " + profilePar.LastName;
                                            DataAccess.Entity.Task taskPar = this.ConvertRequestK4KLogToTaskInfo(requestParties);
                                            taskPar.CreateBy = parName;
                                            taskPar.UpdateBy = parName;

                                            TaskProcessLogic processLogic = new TaskProcessLogic();
                                            // Tasks are added through a TaskConsumerLogic built
                                            // with the language th, which does not receive
                                            // _context, and each add is followed by its process
                                            // log entry.
                                            TaskConsumerLogic logic = new TaskConsumerLogic("th");
                                            logic.AddTask(taskOwner);
                                            processLogic.CreateTaskProcessLog(processLogic.ConvertTaskToTaskProvessLog(taskOwner));

                                            logic.AddTask(taskPar);
                                            processLogic.CreateTaskProcessLog(processLogic.ConvertTaskToTaskProvessLog(taskPar));

                                            // call notice เคส k4k sent
                                            try
                                            {
                                                // The owner's notice and email run before the
                                                // party's; an exception here skips the rest of this
                                                // block but is only logged, so the commit still goes
                                                // ahead.
                                                SendInsuranceNoticeAndSaveNoticeCodeNoticeDate(taskOwner.TaskId);
                                                SendEmailWhenK4KSuccess(taskOwner.TaskId, httpContext);
                                                SendInsuranceNoticeAndSaveNoticeCodeNoticeDate(taskPar.TaskId);
                                                SendEmailWhenK4KSuccess(taskPar.TaskId, httpContext);
                                            }
                                            catch (Exception ex)
                                            {
                                                logger.Error("SendInsuranceNoticeAndSaveNoticeCodeNoticeDate", ex);
                                            }

                                            // LertU
                                            try
                                            {
                                                ILertULogic LertULogic = new ILertULogic();
                                                // For each task whose insurer id equals IN0001,
                                                // CheckLertK4KAndLert runs with that task first and
                                                // the other side's task second; errors are only
                                                // logged.
                                                if (taskOwner.InsId.Equals("IN0001"))
                                                {
                                                    LertULogic.CheckLertK4KAndLert(taskOwner, taskPar);
                                                }
                                                if (taskPar.InsId.Equals("IN0001"))
                                                {
                                                    LertULogic.CheckLertK4KAndLert(taskPar, taskOwner);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                logger.Error("Check LertK4k And Lert", ex);
                                            }

                                        }
                                    }
                                    // Commit covers the saved answer whether or not tasks were
                                    // created in this call.
                                    transaction.Commit();
                                }
                                else
                                {
                                    result.Result = new APIUpdateK4KAcceptResponse();
                                    result.Result.TaskId = task.TaskId;
                                }
                            }
                        }
                        else
                        {
                            result.DataNotFound("");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and returned as a system error; leaving the using block
                // without Commit rolls the transaction back.
                logger.Error("UpdateK4KAccept", ex);
                result.SystemError(ex);
            }

            return result;
        }
        #endregion

        #region GetTaskByOwnerTokenId
        /// <summary>
        /// Returns the id of the task whose K4K owner reference is the given token, or
        /// data-not-found while no task has been created for that token.
        /// </summary>
        public BaseResult<APITaskK4KInfoResponse> GetTaskByOwnerTokenId(String token)
        {
            BaseResult<APITaskK4KInfoResponse> result = new BaseResult<APITaskK4KInfoResponse>();
            try
            {
                TaskConsumerLogic logic = new TaskConsumerLogic(_context);
                DataAccess.Entity.Task model = logic.GetTaskByK4KOwner(Guid.Parse(token));

                if (model != null)
                {
                    result.Result = new APITaskK4KInfoResponse() { TaskId = model.TaskId };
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
        #endregion

        #region ==================== Convert Entity To API Object ====================

        #region ConvertTaskToAPITaskK4KDetail
        /// <summary>
        /// Builds the detail view of a K4K task: both sides' tasks are found by the owner and party
        /// tokens, and the view adds dates, car and driver data, pictures and the e-slip template.
        /// </summary>
        public APITaskK4KDetailResponse ConvertTaskToAPITaskK4KDetail(DataAccess.Entity.Task model)
        {
            APITaskK4KDetailResponse result = null;
            // A separate TaskConsumerLogic built from the language loads the two side tasks and
            // converts the template.
            TaskConsumerLogic logic = new TaskConsumerLogic(this._language);
            TemplateESlipLogic tempLogic = new TemplateESlipLogic();
            if (model != null)
            {
                // The Guid casts throw when either reference is null, so only tasks created from a
                // matched pair convert; the party task is the one whose owner reference is this
                // task's party token.
                DataAccess.Entity.Task taskOwner = logic.GetTaskByK4KOwner((Guid)model.K4KOwnerRefId);
                DataAccess.Entity.Task taskParties = logic.GetTaskByK4KOwner((Guid)model.K4KPartyRefId);
                result = new APITaskK4KDetailResponse();
                result.AccidentDate = model.AccidentDate.ConvertDateTimeToString("dd MMM yy", this._language);
                result.AccidentDateTime = model.AccidentDate.ConvertDateTimeToString("yyyy-MM-dd HH:mm:ss", this._language);
                // Thai uses the Thai formatter for the time, while every other language formats
                // HH:mm with the TH argument.
                result.AccidentTime = this._language.ToUpper() == "TH" ? model.AccidentDate.ConvertDateTimeToThaiString("HH:mm") : model.AccidentDate.ConvertDateTimeToString("HH:mm", "TH");
                result.NoticeCode = model.NoticeCode;
                // NoticeCodeDate is formatted with the TH argument whatever _language holds.
                result.NoticeCodeDate = model.NoticeCodeDate.ConvertDateTimeToString("yyyy-MM-dd HH:mm:ss", "TH");

                result.CarOwner = this.ConvertTaskToCarInfo(taskOwner, model.K4KOwner);
                result.CarParties = this.ConvertTaskToCarInfo(taskParties, model.K4KParty);

                // The first signature-type picture is returned on its own, and all other pictures
                // go through the parent and child filter.
                result.PictureSignature = this.ConvertTaskPictureToAPITaskPicture(model.TaskPictures.Where(t => t.PictureTypeId == TaskConsumerLogic.PictureTypeSignature).FirstOrDefault());
                result.Pictures = this.ConvertTaskPictureToAPITaskPictures(model.TaskPictures.Where(t => t.PictureTypeId != TaskConsumerLogic.PictureTypeSignature).ToList());

                result.TaskId = model.TaskId;
                result.SendInsuranceError = model.SendInsuranceError;

                result.TemplateESlip = logic.ConvertTemplateESlipToAPITemplateESlip(tempLogic.GetTemplateESlipByInsIdIfNullDefaultInsurerBeltedor(model.InsId, TaskConsumerLogic.TaskTypeK4KId));

            }

            return result;
        }
        #endregion

        #region ConvertTaskPictureToAPITaskPictures
        /// <summary>
        /// Keeps active pictures (IsActive null or true) and drops any picture that an active child
        /// replaces, meaning its id appears as another active picture's non-zero PictureParentId;
        /// for example, pictures 5 (no parent) and 9 (parent 5) return only 9. Null input gives
        /// null rather than an empty list.
        /// </summary>
        public List<APITaskPicture> ConvertTaskPictureToAPITaskPictures(List<DataAccess.Entity.TaskPicture> model)
        {
            List<APITaskPicture> result = null;

            if (model != null)
            {

                List<DataAccess.Entity.TaskPicture> taskPictureNotHasParentFilters = new List<DataAccess.Entity.TaskPicture>();
                result = new List<APITaskPicture>();

                // filter isActive
                model = model.Where(t => t.IsActive == null || t.IsActive == true).ToList();

                // Null and 0 parent ids are excluded, so they never count as parents.
                List<long?> pictureParentIdFilters = model.Where(t => t.PictureParentId != null && t.PictureParentId != 0 && (t.IsActive == null || t.IsActive == true)).Select(s => s.PictureParentId).ToList();

                foreach (DataAccess.Entity.TaskPicture item in model)
                {
                    if (!pictureParentIdFilters.Contains(item.PictureId))
                    {
                        taskPictureNotHasParentFilters.Add(item);
                    }
                }


                foreach (DataAccess.Entity.TaskPicture item in taskPictureNotHasParentFilters)
                {
                    result.Add(this.ConvertTaskPictureToAPITaskPicture(item));
                }
            }

            return result;
        }
        #endregion

        #region ConvertTaskPictureToAPITaskPicture
        /// <summary>
        /// A null picture gives null; the path gets the picture host prefix and the type name
        /// follows the instance language.
        /// </summary>
        public APITaskPicture ConvertTaskPictureToAPITaskPicture(DataAccess.Entity.TaskPicture model)
        {
            APITaskPicture result = null;

            if (model != null)
            {
                result = new APITaskPicture();
                result.DamageLevelCode = model.DamageLevelCode;
                result.Latitude = model.Latitude;
                result.Longitude = model.Longitude;
                result.PictureApprove = model.PictureApprove;
                result.PictureDesc = model.PictureDesc;
                result.PictureId = model.PictureId;
                result.PictureName = model.PictureName;
                result.PictureNotApprove = model.PictureNotApprove;
                result.PictureParentId = model.PictureParentId;
                result.PicturePath =this.GetURLHostPictureConcatPicturePath(model.PicturePath);
                result.PictureToken = model.PictureToken;
                result.PictureType = this.ConvertPictureTypeToAPIPictureType(this._language, model.PictureType);
                result.Sequence = model.Sequence;
            }

            return result;
        }

        /// <summary>
        /// Null or empty paths come back unchanged; otherwise HostPicture is prepended as plain
        /// text with no separator added, so host H and path /p/1.jpg give H/p/1.jpg.
        /// </summary>
        public String GetURLHostPictureConcatPicturePath(string picturePath)
        {
            return !string.IsNullOrEmpty(picturePath) ? Configurator.HostPicture + picturePath : picturePath;
        }
        #endregion

        #region ConvertPictureTypeToAPIPictureType
        public APIPictureType ConvertPictureTypeToAPIPictureType(String language, DataAccess.Entity.PictureType model)
        {
            APIPictureType result = null;

            if (model != null)
            {
                result = new APIPictureType();

                // TH in any case selects the Thai name; any other value, including the empty
                // language of the context constructor, selects PictureTypeNameEn.
                result.PictureType = language.ToUpper() == "TH" ? model.PictureTypeName : model.PictureTypeNameEn;
                result.PictureTypeId = model.PictureTypeId;
                result.Sort = model.Sort;
                result.Group = model.PictureGroup;
            }

            return result;
        }
        #endregion

        #region ConvertRequestK4KLogToAPIParties
        /// <summary>
        /// Converts a request log to a party entry using the log's car and the log's own InsId;
        /// party-at-fault details are looked up only when PartyFaultId is set.
        /// </summary>
        public APIParties ConvertRequestK4KLogToAPIParties(DataAccess.Entity.RequestK4KLog model, String insId)
        {
            APIParties result = null;

            if (model != null)
            {
                CarInfoLogic carLogic = new CarInfoLogic(_language);
                PartyAtFaultLogic partyLogic = new PartyAtFaultLogic();
                result = new APIParties();
                result.CarInfo = carLogic.ConvertCarInfoToAPICarInfo(model.CarInfo, model.InsId);
                result.DriverFirstName = model.DriverFirstName;
                result.DriverLastName = model.DriverLastName;
                result.DriverNumber = model.DriverNumber;
                result.TokenId = model.TokenId.ToString();
                if (model.PartyFaultId != null)
                {
                    DataAccess.Entity.PartyAtFault party = partyLogic.GetPartyAtFaultById((Int32)model.PartyFaultId);
                    result.PartyAtFault = partyLogic.ConvertPartyAtFaultToSyncPartyAtFault(this._language, party);
                }
            }

            return result;
        }
        #endregion

        #region ConvertTaskToAPICarInfo
        /// <summary>
        /// Builds car info from the values copied onto the task when it was created, except CarId,
        /// which comes from the CarInfo navigation.
        /// </summary>
        public APICarInfo ConvertTaskToAPICarInfo(DataAccess.Entity.Task model)
        {

            APICarInfo result = null;
            if (model != null)
            {
                CarInfoLogic carLogic = new CarInfoLogic(_language);
                InsurerLogic insLogic = new InsurerLogic(_language);

                result = new APICarInfo();
                result.CarBrand = carLogic.ConvertCarBrandToSyncCarBrand(model.CarBrand);
                result.CarId = model.CarInfo.CarId;
                result.CarModel = carLogic.ConvertCarModelToSyncCarModel(model.CarModel);
                result.CarProvince = carLogic.ConvertProvinceToSyncProvince(model.CarRegisProvince);
                result.CarRegisBack = model.CarRegisBack;
                result.CarRegisFront = model.CarRegisFront;

                result.CarPolicy = new APICarPolicy();

                result.CarPolicy.OwnerFirstName = model.PolicyFirstName;
                result.CarPolicy.OwnerLastName = model.PolicyLastName;
                result.CarPolicy.OwnerPhoneNumber = model.PolicyPhoneNumber;
                result.CarPolicy.PolicyCode = model.PolicyCode;
                result.CarPolicy.PolicyInsurer = insLogic.ConvertInsurerToSyncInsurer(model.Insurer);
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Combines the car and policy data copied onto the task with the driver, token and
        /// party-at-fault data from the request log; requestK4KLog is read whenever model is
        /// non-null.
        /// </summary>
        public APIParties ConvertTaskToCarInfo(DataAccess.Entity.Task model, RequestK4KLog requestK4KLog)
        {
            APIParties result = null;

            if (model != null)
            {
                CarInfoLogic carLogic = new CarInfoLogic(_language);
                InsurerLogic insLogic = new InsurerLogic(_language);
                PartyAtFaultLogic partyLogic = new PartyAtFaultLogic();

                result = new APIParties();

                result.CarInfo = new APICarInfo();
                result.CarInfo.CarBrand = carLogic.ConvertCarBrandToSyncCarBrand(model.CarBrand);
                result.CarInfo.CarId = model.CarInfo.CarId;
                result.CarInfo.CarModel = carLogic.ConvertCarModelToSyncCarModel(model.CarModel);
                result.CarInfo.CarProvince = carLogic.ConvertProvinceToSyncProvince(model.CarRegisProvince);
                result.CarInfo.CarRegisBack = model.CarRegisBack;
                result.CarInfo.CarRegisFront = model.CarRegisFront;

                result.CarInfo.CarPolicy = new APICarPolicy();
                result.CarInfo.CarPolicy.OwnerFirstName = model.PolicyFirstName;
                result.CarInfo.CarPolicy.OwnerLastName = model.PolicyLastName;
                result.CarInfo.CarPolicy.OwnerPhoneNumber = model.PolicyPhoneNumber;
                result.CarInfo.CarPolicy.PolicyCode = model.PolicyCode;
                result.CarInfo.CarPolicy.PolicyInsurer = insLogic.ConvertInsurerToSyncInsurer(model.Insurer);

                result.DriverFirstName = requestK4KLog.DriverFirstName;
                result.DriverLastName = requestK4KLog.DriverLastName;
                result.DriverNumber = requestK4KLog.DriverNumber;
                result.TokenId = requestK4KLog.TokenId.ToString();
                if (requestK4KLog.PartyFaultId != null)
                {
                    DataAccess.Entity.PartyAtFault party = partyLogic.GetPartyAtFaultById((Int32)requestK4KLog.PartyFaultId);
                    result.PartyAtFault = partyLogic.ConvertPartyAtFaultToSyncPartyAtFault(this._language, party);
                }


            }
            return result;
        }


        #region ConvertRequestK4KLogToTaskInfo
        /// <summary>
        /// Creates an unsaved K4K task from a request log with the policy-approve process status,
        /// copies car and policy data from the log's car, and sets AccidentDate to the moment of
        /// conversion.
        /// </summary>
        public DataAccess.Entity.Task ConvertRequestK4KLogToTaskInfo(DataAccess.Entity.RequestK4KLog model)
        {
            DataAccess.Entity.Task result = null;

            if (model != null)
            {
                result = new DataAccess.Entity.Task();
                result.TaskTypeId = TaskConsumerLogic.TaskTypeK4KId;
                result.TaskProcessId = TaskConsumerLogic.StatusPolicyApprove;
                result.AccId = model.AccId;
                result.CarId = model.CarId;
                result.CarRegisFront = model.CarInfo.CarRegisFront;
                result.CarRegisBack = model.CarInfo.CarRegisBack;
                result.CarRegisProvinceCode = model.CarInfo.CarRegisProvinceCode;
                result.CarModelId = model.CarInfo.CarModelId;
                result.CarBrandId = model.CarInfo.CarBrandId;
                result.PolicyCode = model.CarInfo.CarPolicy.PolicyCode;
                result.PolicyStartdate = model.CarInfo.CarPolicy.PolicyStartdate;
                result.PolicyEnddate = model.CarInfo.CarPolicy.PolicyEnddate;
                result.InsId = model.InsId;
                result.DriverFirstName = model.DriverFirstName;
                result.DriverLastName = model.DriverLastName;
                result.DriverPhoneNumber = model.DriverNumber;
                result.Latitude = model.Latitude;
                result.Longitude = model.Longitude;
                result.AccidentPlace = model.AccidentPlace;
                result.K4KPartyFaultId = model.PartyFaultId;
                // The owner reference is this log's token and the party reference is its matching
                // token; each task finds its own log and its partner's through these two
                // references.
                result.K4KOwnerRefId = model.TokenId;
                result.K4KPartyRefId = model.MatchingToken;
                result.AccidentDate = DateTime.Now;
                result.PolicyFirstName = model.CarInfo.CarPolicy.OwnerFirstName;
                result.PolicyLastName = model.CarInfo.CarPolicy.OwnerLastName;
                result.PolicyPhoneNumber = model.CarInfo.CarPolicy.OwnerPhoneNumber;
            }

            return result;
        }
        #endregion

        #region ConvertTaskToLocation
        /// <summary>
        /// Location payload for insurer notices, with caseNumber sent empty.
        /// </summary>
        public Location ConvertTaskToLocation(DataAccess.Entity.Task model)
        {
            Location result = null;

            if (model != null)
            {
                result = new Location();

                result.caseNumber = "";
                result.latitude = model.Latitude;
                result.longitude = model.Longitude;
                result.place = model.AccidentPlace;
            }

            return result;
        }
        #endregion

        #region ConvertTaskToPolicyOwner
        /// <summary>
        /// Policy owner payload built from a request log's car; the province fields stay unset when
        /// the car has no province.
        /// </summary>
        public PolicyOwner ConvertTasKToPolicyOwner(RequestK4KLog K4KOwner)
        {
            PolicyOwner result = null;

            if (K4KOwner != null)
            {
                DataAccess.Entity.CarInfo car = K4KOwner.CarInfo;
                result = new PolicyOwner();

                result.carLicenseNo = car.CarRegisFront + car.CarRegisBack;
                result.carLicenseNoFront = car.CarRegisFront;
                result.carLicenseNoBack = car.CarRegisBack;
                if (car.CarRegisProvince != null)
                {
                    result.carLicenseProvince = car.CarRegisProvince.ProvinceName;
                    result.carLicenseProvinceShort = car.CarRegisProvince.ProvinceTitle;
                }

                // caseDatetime is the car record's creation date, not the time of the accident.
                result.caseDatetime = (DateTime)car.CreateDate;
                result.caseNumber = "";
                result.caseResult = "";
                result.driverFirstName = K4KOwner.DriverFirstName;
                result.driverLastName = K4KOwner.DriverLastName;
                result.driverMobileNo = K4KOwner.DriverNumber;
                result.insurerCode = car.CarPolicy.PolicyInsId;
                result.ownerFirstName = car.CarPolicy.OwnerFirstName;
                result.ownerLastName = car.CarPolicy.OwnerLastName;
                result.ownerMobileNo = car.CarPolicy.OwnerPhoneNumber;
                if (car.CarPolicy.PolicyStartdate != null)
                {
                    // The start date is sent through DateTime.ToString, so its text follows the
                    // current culture.
                    result.policyEffective = car.CarPolicy.PolicyStartdate.Value.ToString();
                }
                result.policyNo = car.CarPolicy.PolicyCode;
            }

            return result;
        }

        /// <summary>
        /// Same payload built from a task; the driver phone comes from the task, while the car and
        /// policy data come from the task's CarInfo navigation, not from the fields copied onto the
        /// task.
        /// </summary>
        public PolicyOwner ConvertTasKToPolicyOwner(DataAccess.Entity.Task taskModel)
        {
            PolicyOwner result = null;

            if (taskModel != null)
            {
                DataAccess.Entity.CarInfo car = taskModel.CarInfo;
                result = new PolicyOwner();

                result.carLicenseNo = car.CarRegisFront + car.CarRegisBack;
                result.carLicenseNoFront = car.CarRegisFront;
                result.carLicenseNoBack = car.CarRegisBack;
                if (car.CarRegisProvince != null)
                {
                    result.carLicenseProvince = car.CarRegisProvince.ProvinceName;
                    result.carLicenseProvinceShort = car.CarRegisProvince.ProvinceTitle;
                }

                result.caseDatetime = (DateTime)car.CreateDate;
                result.caseNumber = "";
                result.caseResult = "";
                result.driverFirstName = taskModel.DriverFirstName;
                result.driverLastName = taskModel.DriverLastName;
                result.driverMobileNo = taskModel.DriverPhoneNumber;
                result.insurerCode = car.CarPolicy.PolicyInsId;
                result.ownerFirstName = car.CarPolicy.OwnerFirstName;
                result.ownerLastName = car.CarPolicy.OwnerLastName;
                result.ownerMobileNo = car.CarPolicy.OwnerPhoneNumber;
                if (car.CarPolicy.PolicyStartdate != null)
                {
                    result.policyEffective = car.CarPolicy.PolicyStartdate.Value.ToString();
                }
                result.policyNo = car.CarPolicy.PolicyCode;
            }

            return result;
        }
        #endregion

        #region ConvertTasKToThirdParty
        /// <summary>
        /// Third-party payload from the partner's log; unlike the owner payload, it sends only the
        /// joined license number and adds the insurer name when the policy has an insurer.
        /// </summary>
        public ThirdParty ConvertTasKToThirdParty(RequestK4KLog K4KParty)
        {
            ThirdParty result = null;

            if (K4KParty != null)
            {
                DataAccess.Entity.CarInfo car = K4KParty.CarInfo;
                result = new ThirdParty();

                result.carLicenseNo = car.CarRegisFront + car.CarRegisBack;
                if (car.CarRegisProvince != null)
                {
                    result.carLicenseProvince = car.CarRegisProvince.ProvinceName;
                    result.carLicenseProvinceShort = car.CarRegisProvince.ProvinceTitle;
                }
                result.caseNumber = "";
                result.driverFirstName = K4KParty.DriverFirstName;
                result.driverLastName = K4KParty.DriverLastName;
                result.driverMobileNo = K4KParty.DriverNumber;
                result.insurerCode = car.CarPolicy.PolicyInsId;
                result.ownerFirstName = car.CarPolicy.OwnerFirstName;
                result.ownerLastName = car.CarPolicy.OwnerLastName;
                result.ownerMobileNo = car.CarPolicy.OwnerPhoneNumber;
                result.policyNo = car.CarPolicy.PolicyCode;
                if (car.CarPolicy.Insurer != null)
                {
                    result.insurerName = car.CarPolicy.Insurer.InsName;
                }

            }

            return result;
        }
        #endregion

        #region ConvertTaskToK4KRequest
        /// <summary>
        /// Loads the task and builds the accident notice payload: location from the task, policy
        /// owner from its K4KOwner log and third party from its K4KParty log.
        /// </summary>
        public K4KRequestData ConvertTaskToK4KRequest(String taskId)
        {
            K4KRequestData result = null;
            TaskConsumerLogic logic = new TaskConsumerLogic(_context);
            DataAccess.Entity.Task model = logic.GetTaskById(taskId);

            result = new K4KRequestData();
            result.Location = ConvertTaskToLocation(model);
            result.policyOwner = ConvertTasKToPolicyOwner(model.K4KOwner);
            result.thirdParty = ConvertTasKToThirdParty(model.K4KParty);
            return result;
        }
        #endregion

        #region ConvertTaskToNARequest
        /// <summary>
        /// Non-accident payload: location and policy owner both come from the task itself, and
        /// there is no third party.
        /// </summary>
        public NARequestData ConvertTaskToNARequest(String taskId)
        {
            NARequestData result = null;
            TaskConsumerLogic logic = new TaskConsumerLogic(_context);
            DataAccess.Entity.Task model = logic.GetTaskById(taskId);

            result = new NARequestData();
            result.Location = ConvertTaskToLocation(model);
            result.policyOwner = ConvertTasKToPolicyOwner(model);
            return result;
        }
        #endregion

        #endregion

        #region ==================== Repository ====================

        #region AddRequestK4KLog
        /// <summary>
        /// Stamps CreateDate and UpdateDate with the same local time, adds the log and saves at
        /// once; exceptions are rethrown to the caller.
        /// </summary>
        public void AddRequestK4KLog(RequestK4KLog model)
        {
            try
            {
                Repository<RequestK4KLog> repository = new Repository<RequestK4KLog>(_context);
                model.CreateDate = DateTime.Now;
                model.UpdateDate = DateTime.Now;
                repository.Add(model);
                repository.SaveChanges();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion


        #region SaveRequestK4KLog
        /// <param name="model">Model of RequestK4KLog</param>
        public void SaveRequestK4KLog(RequestK4KLog model)
        {
            // Only UpdateDate is set before the shared context is saved; the model is not handed
            // to the repository, so the update depends on it being an entity read through this
            // instance's context, as every call in this class passes.
            try
            {
                Repository<RequestK4KLog> repository = new Repository<RequestK4KLog>(_context);
                model.UpdateDate = System.DateTime.Now;
                repository.SaveChanges();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion

        #endregion
        #region static
        /// <summary>
        /// One logger shared by all instances, used by the notice, email and accept methods.
        /// </summary>
        private readonly static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(RequestK4KLogLogic));
        #endregion
    }
}
