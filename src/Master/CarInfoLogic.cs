/*
 * Manages the cars registered to an account: listing, looking up, adding, updating and
 * soft-deleting `CarInfo` rows, and turning them into API response objects. Every method builds a
 * fresh `Repository<CarInfo>` over the one shared `_context`, so entities loaded by one call are
 * tracked and saved by later `SaveChanges` calls on the same instance. Deletion only clears
 * `IsActive`, and most lookups and both duplicate checks filter on it. The convert functions feed
 * the read methods, and `_language` decides whether Thai or English names are returned.
 */
using MideFen.Library;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object;
using BelteDor.DataAccess.Object.API;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelteDor.Business.Master
{
    public class CarInfoLogic
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(CarInfoLogic));
        /// <summary>
        /// Shared by every repository this class creates, so reads and saves in one instance work
        /// on the same tracked entities.
        /// </summary>
        private MyContext _context = null;
        /// <summary>
        /// Compared upper-cased against "TH". Only the first constructor sets it; the context
        /// constructor leaves it empty, so conversions from that instance return English province
        /// and insurer names.
        /// </summary>
        private string _language = string.Empty;
        public CarInfoLogic(string language = "th")
        {
            this._context = new MyContext();
            this._language = language;
        }
        public CarInfoLogic(MyContext context)
        {
            this._context = context;
        }

        /// <summary>
        /// Returns only active cars. `accId` must be a GUID string, or the `Guid` constructor
        /// throws before any query runs.
        /// </summary>
        public BaseResult<APICarsResponse> GetCarsByAccId(string accId)
        {
            BaseResult<APICarsResponse> result = new BaseResult<APICarsResponse>();
            
            Repository<CarInfo> CarRepo = new Repository<CarInfo>(_context);
            Guid guidAccId = new Guid(accId);
            IQueryable<CarInfo> Query = CarRepo.GetQuery().Where(t => t.AccId == guidAccId && t.IsActive == true);
            List<CarInfo> cars = Query.ToList();

            // The conversion reads `CarPolicy.PolicyInsId` on each car, so every listed car needs
            // a loaded `CarPolicy`.
            result.Result = ConvertCarsToAPICarsResponse(cars);

            return result;
        }

        public BaseResult<APICarInfoResponse> GetCarById(string accId, string carId)
        {
            // `Convert.ToInt32` turns a null string into 0 and throws on text that is not a
            // number.
            int _carId = Convert.ToInt32(carId);
            return GetCarById(accId, _carId);
        }

        public BaseResult<APICarInfoResponse> GetCarById(string accId, int carId)
        {
            BaseResult<APICarInfoResponse> result = new BaseResult<APICarInfoResponse>();

            Repository<CarInfo> CarRepo = new Repository<CarInfo>(_context);
            Guid _accId = new Guid(accId);
            // There is no `IsActive` filter here, so a soft-deleted car is still returned.
            // `SingleOrDefault` throws if more than one row matches.
            CarInfo car = CarRepo.GetQuery().Where(t => t.AccId == _accId && t.CarId == carId).SingleOrDefault();
            if (car != null)
            {
                result.Result = new APICarInfoResponse();
                // The insurer id is taken from the car's own policy, so a car whose `CarPolicy` is
                // null fails here.
                result.Result.Car = ConvertCarInfoToAPICarInfo(car, car.CarPolicy.PolicyInsId);
            }
            else {
                result.DataNotFound("");
            }
            return result;
        }

        /// <summary>
        /// Looks up an active car by plate. The province is compared only when one is given.
        /// </summary>
        public CarInfo GetCarInfoByCarRegis(string accId, string carRegisFront, string carRegisBack, string carRegisProvinceCode = "")
        {
            Repository<CarInfo> CarRepo = new Repository<CarInfo>(_context);
            Guid _accId = new Guid(accId);
            CarInfo model = null;
            if (!string.IsNullOrEmpty(carRegisProvinceCode))
            {
                model = CarRepo.GetQuery().Where(t => t.AccId == _accId && t.CarRegisFront == carRegisFront && t.CarRegisBack == carRegisBack && t.CarRegisProvinceCode == carRegisProvinceCode && t.IsActive.Value == true).SingleOrDefault();
            }
            else {
                // Without a province, the same plate stored under two provinces gives two active
                // matches, and `SingleOrDefault` then throws.
                model = CarRepo.GetQuery().Where(t => t.AccId == _accId && t.CarRegisFront == carRegisFront && t.CarRegisBack == carRegisBack && t.IsActive.Value == true).SingleOrDefault();
            }
            return model;
        }

        /// <summary>
        /// Unlike the plate lookup, this ignores `IsActive` and can return a deleted car.
        /// </summary>
        public CarInfo GetCarInfoById(string accId, int carId)
        {
            Repository<CarInfo> CarRepo = new Repository<CarInfo>(_context);
            Guid _accId = new Guid(accId);
            var car = CarRepo.GetQuery().Where(t => t.AccId == _accId && t.CarId == carId).SingleOrDefault();
            return car;
        }

        /// <summary>
        /// Saves whatever the shared context is tracking. `model` must already be an entity loaded
        /// through this instance's context, such as one from `GetCarInfoById`, or only its
        /// timestamp change is lost.
        /// </summary>
        public void UpdateCar(CarInfo model) {
            try
            {
                Repository<CarInfo> CarRepo = new Repository<CarInfo>(_context);
                model.UpdateDate = DateTime.Now;
                CarRepo.SaveChanges();
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Used by `SaveCar` only when adding. A null or empty province in the request matches
        /// stored rows whose province is either null or empty. For example, a request with province
        /// "" and a stored active row with the same plate and a null province counts as a
        /// duplicate.
        /// </summary>
        public bool IsDuplicateCar(APICarInfoRequest request) {
            bool result = false;
            Guid guidAccId = Guid.Parse(request.AccId);
            Repository<CarInfo> CarRepo = new Repository<CarInfo>(_context);
            int c = 0;
            if (string.IsNullOrEmpty(request.CarRegisProvinceCode)) {
                c = CarRepo.GetQuery().Where(t => t.CarRegisFront == request.CarRegisFront && t.CarRegisBack == request.CarRegisBack && (t.CarRegisProvinceCode == null || t.CarRegisProvinceCode == "") && t.AccId == guidAccId && t.IsActive.Value == true).Count();
            }
            else
            {
                c = CarRepo.GetQuery().Where(t => t.CarRegisFront == request.CarRegisFront && t.CarRegisBack == request.CarRegisBack && t.CarRegisProvinceCode == request.CarRegisProvinceCode && t.AccId == guidAccId && t.IsActive.Value == true).Count();
            }
            // Only whether any active row exists matters; a count of 1 or 5 gives the same result.
            if (c > 0)
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Adds and saves in one step; both timestamps get the same moment's clock reading on
        /// separate calls.
        /// </summary>
        public void AddCar(CarInfo model)
        {
            try
            {
                Repository<CarInfo> CarRepo = new Repository<CarInfo>(_context);
                model.CreateDate = DateTime.Now;
                model.UpdateDate = DateTime.Now;
                CarRepo.Add(model);
                CarRepo.SaveChanges();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Adds a car when CarId is 0 and otherwise updates that car for the account. Any
        /// exception, including a null CarId, comes back as a system error result instead of
        /// being thrown.
        /// </summary>
        public BaseResult<bool?> SaveCar(APICarInfoRequest request)
        {
            BaseResult<bool?> result = new BaseResult<bool?>();
            try
            {
                // Data-annotation failures stop all database work and come back as status "405"
                // with the validation message.
                EntityValidationResult validateResult = DataAnnotation.ValidateEntity(request);
                if (validateResult.HasError)
                {
                    result.StatusCode = "405";
                    result.Message = validateResult.HasErrorMessage;
                }
                else
                {
                    #region Check duplicate
                    Guid accId = new Guid(request.AccId);
                    string carRegisFront = request.CarRegisFront;
                    string carRegisBack = request.CarRegisBack;
                    string carRegisProvinceCode = request.CarRegisProvinceCode;
                    // The exclusion id for the duplicate check. For a new car it is 0, and for an
                    // update it keeps the car being edited from matching itself.
                    int carId = request.CarId.Value;
                    // This check compares the province exactly, so it treats a null province and
                    // an empty one as different.
                    if (IsDuplicateCar(accId, carRegisFront, carRegisBack, carRegisProvinceCode, carId) == true) {
                        result.DuplicateCar();
                    }

                    #endregion
                    else
                    {
                        // The account's first and last name joined by a space become the audit
                        // name for `CreateBy` and `UpdateBy`.
                        var account = new AccountProfileLogic(_context).GetAccountProfileById(request.AccId);
                        var accProfileName = account.FirstName + " " + account.LastName;

                        Repository<CarInfo> CarRepo = new Repository<CarInfo>(_context);

                        // A non-zero `CarId` means edit; 0 means add.
                        if (request.CarId != 0)
                        {
                            // The lookup is limited to the caller's account, so an id owned by
                            // another account reports DataNotFound. `IsActive` is not checked
                            // here, so an inactive car can still be edited.
                            var car = CarRepo.Find(t => t.CarId == request.CarId && t.AccId == account.AccId).FirstOrDefault();
                            if (car != null)
                            {
                                car.CarRegisFront = request.CarRegisFront;
                                car.CarRegisBack = request.CarRegisBack;
                                car.CarRegisProvinceCode = request.CarRegisProvinceCode;
                                car.CarBrandId = request.CarBrandId;
                                car.CarModelId = request.CarModelId;

                                car.UpdateDate = DateTime.Now;
                                car.UpdateBy = accProfileName;

                                // Policy fields are overwritten only when the request sends a
                                // policy. The car must already have a `CarPolicy`, or the
                                // assignments throw and the method returns a system error.
                                if (request.CarPolicy != null)
                                {
                                    car.CarPolicy.PolicyInsId = request.CarPolicy.PolicyInsId;
                                    car.CarPolicy.PolicyType = request.CarPolicy.PolicyType;
                                    car.CarPolicy.PolicyCode = request.CarPolicy.PolicyCode;
                                    // Dates are parsed from "yyyy-MM-dd" strings, the same format
                                    // the request carries for both start and end.
                                    car.CarPolicy.PolicyStartdate = request.CarPolicy.PolicyStartDate.ConvertStringToDateTime("yyyy-MM-dd");
                                    car.CarPolicy.PolicyEnddate = request.CarPolicy.PolicyEndDate.ConvertStringToDateTime("yyyy-MM-dd");
                                    car.CarPolicy.OwnerFirstName = request.CarPolicy.OwnerFirstName;
                                    car.CarPolicy.OwnerLastName = request.CarPolicy.OwnerLastName;
                                    car.CarPolicy.OwnerPhoneNumber = request.CarPolicy.OwnerPhoneNumber;
                                    car.CarPolicy.UpdateDate = DateTime.Now;
                                    car.CarPolicy.UpdateBy = accProfileName;
                                }
                                // A single save writes both the car and its policy changes.
                                CarRepo.SaveChanges();
                            }
                            else
                            {
                                result.DataNotFound("");
                            }
                        }
                        else
                        {
                            // This second check treats a null province and an empty one as the
                            // same. A plate stored without a province can pass the first check and
                            // still be caught here, and that case reports DuplicateData rather than
                            // DuplicateCar.
                            if (!IsDuplicateCar(request))
                            {
                                CarInfo car = new CarInfo();
                                car.AccId = new Guid(request.AccId);
                                car.CarRegisFront = request.CarRegisFront;
                                car.CarRegisBack = request.CarRegisBack;
                                car.CarRegisProvinceCode = request.CarRegisProvinceCode;
                                car.CarBrandId = request.CarBrandId;
                                car.CarModelId = request.CarModelId;
                                car.IsActive = true;
                                car.CreateDate = DateTime.Now;
                                car.CreateBy = accProfileName;
                                car.UpdateDate = DateTime.Now;
                                car.UpdateBy = accProfileName;

                                // A new car always gets a `CarPolicy` row, empty when the request
                                // has none. This is what lets later reads and updates dereference
                                // `car.CarPolicy`.
                                car.CarPolicy = new CarPolicy();
                                if (request.CarPolicy != null)
                                {
                                    car.CarPolicy.PolicyInsId = request.CarPolicy.PolicyInsId;
                                    car.CarPolicy.PolicyType = request.CarPolicy.PolicyType;
                                    car.CarPolicy.PolicyCode = request.CarPolicy.PolicyCode;
                                    car.CarPolicy.PolicyStartdate = request.CarPolicy.PolicyStartDate.ConvertStringToDateTime("yyyy-MM-dd");
                                    car.CarPolicy.PolicyEnddate = request.CarPolicy.PolicyEndDate.ConvertStringToDateTime("yyyy-MM-dd");
                                    car.CarPolicy.OwnerFirstName = request.CarPolicy.OwnerFirstName;
                                    car.CarPolicy.OwnerLastName = request.CarPolicy.OwnerLastName;
                                    car.CarPolicy.OwnerPhoneNumber = request.CarPolicy.OwnerPhoneNumber;
                                    car.CarPolicy.CreateDate = DateTime.Now;
                                    car.CarPolicy.CreateBy = accProfileName;
                                    car.CarPolicy.UpdateDate = DateTime.Now;
                                    car.CarPolicy.UpdateBy = accProfileName;
                                }

                                // The policy is attached through the navigation property, so
                                // adding the car saves both in one `SaveChanges`.
                                CarRepo.Add(car);
                                CarRepo.SaveChanges();
                            }
                            else {
                                result.DuplicateData();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in validation, lookup or saving ends up as a system-error result,
                // never as a thrown exception.
                result.SystemError(ex);
            }

            return result;
        }
        /// <summary>
        /// Soft delete: the row stays and only `IsActive` is cleared, with the account name
        /// recorded as the updater.
        /// </summary>
        public BaseResult<bool?> DeleteCar(APIDeleteCarRequest request)
        {
            BaseResult<bool?> result = new BaseResult<bool?>();
            try
            {
                EntityValidationResult validateResult = DataAnnotation.ValidateEntity(request);
                if (validateResult.HasError)
                {
                    result.StatusCode = "405";
                    result.Message = validateResult.HasErrorMessage;
                }
                else
                {
                    Repository<CarInfo> CarRepo = new Repository<CarInfo>(_context);

                    var account = new AccountProfileLogic(_context).GetAccountProfileById(request.AccId);
                    var accProfileName = account.FirstName + " " + account.LastName;

                    int carId = Convert.ToInt32(request.CarId);
                    // Only active cars owned by the account are found, so deleting the same car a
                    // second time reports DataNotFound.
                    var car = CarRepo.Find(t => t.CarId == carId && t.AccId == account.AccId && t.IsActive == true).FirstOrDefault();
                    if (car != null)
                    {
                        car.IsActive = false;
                        car.UpdateDate = DateTime.Now;
                        car.UpdateBy = accProfileName;
                        CarRepo.SaveChanges();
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
        /// <summary>
        /// Counts active cars of the account with the same front, back and province but a different
        /// id. Passing the car's own id lets an update keep its plate unchanged without being
        /// flagged.
        /// </summary>
        public bool IsDuplicateCar(Guid accId, string carRegisFont, string carRegisBack, string carRegisProvinceCode, int carId)
        {
            Repository<CarInfo> carRepo = new Repository<CarInfo>(_context);
            bool result = (carRepo.GetQuery().Where(t => t.AccId == accId && t.CarRegisFront == carRegisFont && t.CarRegisBack == carRegisBack && t.CarRegisProvinceCode == carRegisProvinceCode && t.IsActive == true && t.CarId != carId).Count() > 0);
            return result;
        }

        #region ########## Convert Functions ##########
        /// <summary>
        /// Converts cars one by one in list order. An empty list gives an empty `Cars` list, not
        /// null.
        /// </summary>
        public APICarsResponse ConvertCarsToAPICarsResponse(List<CarInfo> models) {
            APICarsResponse result = new APICarsResponse();
            result.Cars = new List<APICarInfo>();
            foreach (CarInfo car in models)
            {
                result.Cars.Add(ConvertCarInfoToAPICarInfo(car, car.CarPolicy.PolicyInsId));
            }
            return result;
        }
        /// <summary>
        /// A null model gives null. Brand, model, policy and province each go through their own
        /// converter, which also returns null for a null navigation property.
        /// </summary>
        public APICarInfo ConvertCarInfoToAPICarInfo(CarInfo model, string insId) {
            APICarInfo result = null;
            if(model != null)
            {
                result = new APICarInfo();
                result.CarBrand = ConvertCarBrandToSyncCarBrand(model.CarBrand);
                result.CarId = model.CarId;
                result.CarModel = ConvertCarModelToSyncCarModel(model.CarModel);
                // The insurer is looked up by the `insId` argument, not by the policy's own field.
                // Callers in this class pass `CarPolicy.PolicyInsId`, so the two agree there.
                result.CarPolicy = ConvertCarPolicyToAPICarPolicy(model.CarPolicy, insId);
                result.CarProvince = ConvertProvinceToSyncProvince(model.CarRegisProvince);
                result.CarRegisBack = model.CarRegisBack;
                result.CarRegisFront = model.CarRegisFront;
            }
            return result;
        }
        public SyncCarBrand ConvertCarBrandToSyncCarBrand(CarBrand model)
        {
            SyncCarBrand result = null;
            if (model != null)
            {
                result = new SyncCarBrand();
                result.CarBrandId = model.BrandId;
                result.CarBrandName = model.BrandName;
                // The logo is a plain string join. With `PathLogo` "logos/" and `Logo` "a.png",
                // this gives "logos/a.png".
                result.Logo = Configurator.PathLogo + model.Logo;
            }
            return result;
        }
        public SyncCarModel ConvertCarModelToSyncCarModel(CarModel model)
        {
            SyncCarModel result = null;
            if (model != null)
            {
                result = new SyncCarModel();
                result.CarModelId = model.CarModelId;
                result.CarModelName = model.CarModelName;
            }
            return result;
        }
        public SyncProvince ConvertProvinceToSyncProvince(Province model)
        {
            SyncProvince result = null;
            if (model != null)
            {
                result = new SyncProvince();
                result.ProvinceCode = model.ProvinceCode;
                // "th" or "Th" upper-case to "TH" and pick the Thai name; any other value,
                // including the empty default, picks `ProvinceNameEn`.
                result.ProvinceName = _language.ToUpper() == "TH" ? model.ProvinceName : model.ProvinceNameEn;
                result.ProvinceTitle = model.ProvinceTitle;
                result.isActive = model.IsActive;
            }
            return result;
        }
        public APICarPolicy ConvertCarPolicyToAPICarPolicy(CarPolicy model, string insId)
        {
            APICarPolicy result = null;
            if (model != null)
            {
                result = new APICarPolicy();
                result.PolicyCode = model.PolicyCode;
                // A new `InsurerLogic` is made for each policy, using this instance's language for
                // the insurer's names.
                InsurerLogic insurerLogic = new InsurerLogic(_language);
                var insurer = insurerLogic.GetInsurerById(insId);
                // When no insurer matches the id, `PolicyInsurer` stays null, but `PolicyInsId`
                // below is still copied.
                if (insurer != null)
                {
                    result.PolicyInsurer = insurerLogic.ConvertInsurerToSyncInsurer(insurer);
                }
                result.PolicyInsId = model.PolicyInsId;
                result.PolicyType = model.PolicyType;
                result.OwnerFirstName = model.OwnerFirstName;
                result.OwnerLastName = model.OwnerLastName;
                result.OwnerPhoneNumber = model.OwnerPhoneNumber;
                // Both dates are formatted by the same extension used for start and end.
                result.PolicyStartDate = model.PolicyStartdate.ConvertDateToStringFormatDateDefaultEmtryString();
                result.PolicyEndDate = model.PolicyEnddate.ConvertDateToStringFormatDateDefaultEmtryString();
            }
            return result;
        }
        #endregion

        #region ########## STATIC FUNCTION ##########
        /// <summary>
        /// The static helpers return "" for a null argument or a missing navigation property, so
        /// callers can use the result directly as display text.
        /// </summary>
        public static string GetCarBrandNameByCarInfo(CarInfo model)
        {
            if (model != null)
            {
                return model.CarBrand != null ? model.CarBrand.BrandName : "";
            }
            return "";
        }
        public static string GetCarBrandNameByCarBrand(CarBrand model)
        {
            if (model != null)
            {
                // This returns `BrandName` as stored, which may itself be null; only a null brand
                // gives "".
                return model.BrandName;
            }
            return "";
        }
        public static string GetCarModelNameByCarInfo(CarInfo model)
        {
            if (model != null)
            {
                return model.CarModel != null ? model.CarModel.CarModelName : "";
            }
            return "";
        }
        public static string GetCarModelNameByCarModel(CarModel model)
        {
            if (model != null)
            {
                return model.CarModelName;
            }
            return "";
        }
        /// <summary>
        /// `language` is upper-cased without a null check, so it must not be null when the car and
        /// province are present.
        /// </summary>
        public static string GetCarRegisProvinceNameByCarInfo(CarInfo model, string language)
        {
            if (model != null)
            {
                return model.CarRegisProvince != null ? language.ToUpper() == "TH" ? model.CarRegisProvince.ProvinceName : model.CarRegisProvince.ProvinceNameEn : "";
            }
            return "";
        }
        public static string GetCarRegisProvinceNameByCarRegisProvince(Province model, string language)
        {
            if (model != null)
            {
                return language.ToUpper() == "TH" ? model.ProvinceName : model.ProvinceNameEn;
            }
            return "";
        }
        /// <summary>
        /// Both the car and its policy must be present, then the insurer; any missing link gives
        /// "". The language rule is the same as for provinces: "TH" picks `InsName`, anything else
        /// picks `InsNameEn`.
        /// </summary>
        public static string GetInsurerNameByCarInfo(CarInfo model, string language)
        {
            if (model != null && model.CarPolicy != null)
            {
                return model.CarPolicy.Insurer != null ? language.ToUpper() == "TH" ? model.CarPolicy.Insurer.InsName : model.CarPolicy.Insurer.InsNameEn : "";
            }
            return "";
        }
        /// <summary>
        /// Defaults to Thai when no language is passed, unlike the other language helpers, which
        /// require one.
        /// </summary>
        public static string GetInsurerNameByInsurer(Insurer model, string language = "th")
        {
            if (model != null)
            {
                return language.ToUpper() == "TH" ? model.InsName : model.InsNameEn;
            }
            return "";
        }
        #endregion END ########## STATIC FUNCTION ##########

    }
}
