/*
 * Links an external driver and vehicle to a local account and car, returning both ids.
 * ValidateK4KProfile checks the request's data annotations, then branches on whether an AccId was
 * supplied. Without one, it creates a new account profile and a car. With one, it updates the
 * existing profile and reuses the car with matching registration, adding one only if none exists.
 * AddCarInfoLORRIRIA resolves the brand, model and province by name, falling back to defaults or
 * blanks. It then stores the car with a new policy. All lookups and writes go through the one
 * shared context.
 */
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using log4net;
using System;
using MideFen.Library;
using System.Data.SqlClient;

namespace BelteDor.Business
{
    /// <summary>
    /// LORRIRIAIntergrationLogic
    /// </summary>
    public class LORRIRIAIntergrationLogic
    {
        /// <summary>
        /// This context is handed to every logic class created in this class, so all their reads
        /// and writes share it.
        /// </summary>
        private MyContext _context = null;

        /// <summary>
        /// LORRIRIAIntergrationLogic
        /// </summary>
        public LORRIRIAIntergrationLogic()
        {
            _context = new MyContext();
        }
        /// <summary>
        /// LORRIRIAIntergrationLogic
        /// </summary>
        /// <param name="context">MyContext</param>
        public LORRIRIAIntergrationLogic(MyContext context)
        {
            _context = context;
        }

        /// <summary>
        /// ValidateK4KProfile
        /// </summary>
        /// <param name="request">APIAccountProfileIdAndCarIdRequest</param>
        /// <returns>BaseResult<APIAccountProfileIdAndCarIdResponse></returns>
        public BaseResult<APIAccountProfileIdAndCarIdResponse> ValidateK4KProfile(APIAccountProfileIdAndCarIdRequest request)
        {
            BaseResult<APIAccountProfileIdAndCarIdResponse> baseResult = new BaseResult<APIAccountProfileIdAndCarIdResponse>();
            // The response object is created up front, so callers get an empty response rather
            // than null on validation or system errors.
            baseResult.Result = new APIAccountProfileIdAndCarIdResponse();
            try
            {

                // Validation Fields
                EntityValidationResult resultValidFields = DataAnnotation.ValidateEntity(request);
                // A validation failure returns 405 before any database work is done.
                if (resultValidFields.HasError)
                {
                    baseResult.StatusCode = "405";
                    baseResult.Message = resultValidFields.HasErrorMessage;
                    return baseResult;
                }

                AccountProfileLogic accProfileLogic = new AccountProfileLogic(_context);

                // Check FirstTime AccountProfile.AccId
                if (string.IsNullOrEmpty(request.AccId))
                {
                    //AccountProfile
                    AccountProfile accProfile = new AccountProfile();
                    // The username is the prefix plus the external user id. For example, UserId
                    // "77" gives "LORRIRIA77".
                    accProfile.Username = "LORRIRIA" + request.UserId;
                    accProfile.FirstName = request.DriverFirstName;
                    accProfile.LastName = request.DriverLastName;
                    accProfile.MobileNo = request.DriverNumber;
                    accProfile.IsActive = true;
                    accProfile.CreateBy = "LORRIRIA BelteDor";
                    accProfile.AccountTypeId = (int)AccountTypeEnum.Taludtid;

                    //AddAccountProfile
                    accProfileLogic.AddAccountProfile(accProfile);

                    //AddCarInfo
                    CarInfo carInfo = AddCarInfoLORRIRIA(request, accProfile.AccId);

                    //Assign result
                    baseResult.Result.AccId = accProfile.AccId.ToString();
                    // The car is added using accProfile.AccId as it stands after AddAccountProfile
                    // returns, so this branch relies on that call filling in the id.
                    baseResult.Result.CarId = carInfo.CarId;

                    return baseResult;

                }
                else
                {
                    //CarInfoLogic
                    CarInfoLogic carInfoLogic = new CarInfoLogic(_context);

                    //GetAccountProfile
                    AccountProfile accProfile = accProfileLogic.GetAccountProfileById(request.AccId);
                    // Name and mobile number are overwritten with the request's values on every
                    // call with an AccId.
                    accProfile.FirstName = request.DriverFirstName;
                    accProfile.LastName = request.DriverLastName;
                    accProfile.MobileNo = request.DriverNumber;

                    //SaveAccountProfile
                    accProfileLogic.SaveAccountProfile(accProfile);

                    //GetCarInfoByCarRegis
                    CarInfo carInfo = carInfoLogic.GetCarInfoByCarRegis(request.AccId, request.CarRegisFront, request.CarRegisBack, "");
                    // The car is looked up by account plus front and back registration, with an
                    // empty fourth argument. Repeating a request with the same plates therefore
                    // reuses the existing car instead of adding another.
                    if(carInfo == null)
                    {
                        // Guid.Parse throws FormatException when AccId is not a GUID, and that
                        // lands in the catch below.
                        carInfo = AddCarInfoLORRIRIA(request, Guid.Parse(request.AccId));
                    }
                    //Assign result
                    baseResult.Result.AccId = request.AccId;
                    baseResult.Result.CarId = carInfo.CarId;

                    return baseResult;
                }

                
            }
            catch (Exception ex)
            {
                // Any exception is folded into the result through SystemError and is never
                // rethrown.
                baseResult.SystemError(ex);
                return baseResult;
            }

        }

        /// <summary>
        /// AddCarInfoLORRIRIA
        /// </summary>
        /// <param name="request"></param>
        /// <param name="accId"></param>
        /// <returns></returns>
        private CarInfo AddCarInfoLORRIRIA(APIAccountProfileIdAndCarIdRequest request, Guid accId)
        {
            // The returned entity is the one passed to AddCar, so the caller reads CarId from it
            // after the add.
            CarInfo carInfo = new CarInfo();

            //CarInfo
            CarInfoLogic carInfoLogic = new CarInfoLogic(_context);

            //AccProfile
            AccountProfile accProfile = new AccountProfileLogic(_context).GetAccountProfileById(accId.ToString());
            // The driver's full name, as "First Last", is used as both creator and updater of the
            // car and its policy.
            string user = accProfile.FirstName + " " + accProfile.LastName;

            //Default(ประกันชั้น1 เพื่อโครงการเราเป็นห่วง (2-5))
            string policyInsId = "IN0045";
            // Every policy created here gets the same fixed insurance id. The brand id is used
            // whenever the brand name is missing or not found.
            string carBrandDefaultId = "B0110";

            //CarBrand
            string carBrandId = carBrandDefaultId;
            if (!string.IsNullOrEmpty(request.CarBrandName))
            {
                CarBrand carBrand = new CarBrandLogic(_context).GetCarBrandByBrandName(request.CarBrandName);
                if (carBrand != null)
                {
                    carBrandId = carBrand.BrandId;
                }
            }

            //CarModel
            string carModelId = "";
            if (!string.IsNullOrEmpty(request.CarModelName))
            {
                // The model is searched within the resolved brand, which may be the default brand
                // when the name didn't match.
                CarModel carModel = new CarModelLogic(_context).GetCarModelByModelName(carBrandId, request.CarModelName);
                if (carModel != null)
                {
                    carModelId = carModel.CarModelId;
                }
            }

            //CarInfo
            carInfo.AccId = accId;
            carInfo.CarBrandId = carBrandId;
            // This is empty when no model name was given or none matched.
            carInfo.CarModelId = carModelId;
            carInfo.CarRegisFront = request.CarRegisFront;
            carInfo.CarRegisBack = request.CarRegisBack;
            carInfo.IsActive = true;
            carInfo.CreateBy = user;
            carInfo.UpdateBy = user;

            //Province
            if (!string.IsNullOrEmpty(request.CarRegisProvinceName))
            {
                // When the province name is empty or unmatched, CarRegisProvinceCode is left
                // unset.
                Province province = new ProvinceLogic(_context).GetProvinceByProvinceName(request.CarRegisProvinceName);
                if (province != null)
                {
                    carInfo.CarRegisProvinceCode = province.ProvinceCode;
                }
            }

            // The policy is attached to the car so both are passed to AddCar together.
            carInfo.CarPolicy = new CarPolicy();
            carInfo.CarPolicy.PolicyInsId = policyInsId;
            carInfo.CarPolicy.CreateBy = user;
            carInfo.CarPolicy.UpdateBy = user;
            carInfo.CarPolicy.CreateDate = DateTime.Now;
            carInfo.CarPolicy.UpdateDate = DateTime.Now;

            carInfoLogic.AddCar(carInfo);

            return carInfo;
        }

        /// <summary>
        /// log4net ILog
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(LORRIRIAIntergrationLogic));
    }
}
