/*
 * Tests CarInfoLogic's saving, listing, reading and deleting of an account's cars, and the
 * language argument that picks which names are returned. The Car builder fixes the back plate and
 * policy, so the plates of a test's cars differ only by the front part and province code. CarId
 * finds a saved car's id by its front plate so that edits and deletes can target it.
 */
using System;
using System.Linq;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class CarInfoLogicTests
    {
        /// <summary>
        /// carId 0 asks SaveCar to add a car; a nonzero id edits that car.
        /// </summary>
        static APICarInfoRequest Car(string accId, string front, string province, int carId = 0, string policyCode = "POL-66-0001")
        {
            return new APICarInfoRequest
            {
                AccId = accId, CarId = carId, CarRegisFront = front, CarRegisBack = "1234", CarRegisProvinceCode = province,
                CarPolicy = new APICarPolicy { PolicyInsId = "IN0066", PolicyCode = policyCode, PolicyStartDate = "2024-01-31", PolicyEndDate = "2025-01-31" }
            };
        }

        /// <summary>
        /// Single throws unless exactly one saved car of the account has this front plate.
        /// </summary>
        static int CarId(string accId, string front)
        {
            return new CarInfoLogic().GetCarsByAccId(accId).Result.Cars.Single(c => c.CarRegisFront == front).CarId;
        }

        [Fact]
        public void SavedCarIsListedAndReadWithItsPolicyInTheLanguage()
        {
            var accId = TestData.NewAccount();
            var id = TestData.Unique("C");
            var db = new MyContext();
            // Province, brand and model share one unique id, so the saved car's references resolve
            // to rows created for this test only.
            db.Set<Province>().Add(new Province { ProvinceCode = id, ProvinceName = "ทดสอบ", ProvinceNameEn = "Testland", IsActive = true, CreateDate = DateTime.Now });
            db.Set<CarBrand>().Add(new CarBrand { BrandId = id, Logo = "brand.png", Sort = 1, IsActive = true, CreateDate = DateTime.Now });
            db.Set<CarModel>().Add(new CarModel { CarModelId = id, CarModelName = id, CarBrandId = id, CreateDate = DateTime.Now });
            db.SaveChanges();
            var request = Car(accId, "1กข", id);
            request.CarBrandId = request.CarModelId = id;

            // "th" reads ProvinceName and "en" reads ProvinceNameEn, and the insurer name changes
            // with the language; Logo comes back prefixed with Configurator.PathLogo and
            // PolicyEndDate in its request format.
            var saved = new CarInfoLogic("th").SaveCar(request);
            var th = new CarInfoLogic("th").GetCarsByAccId(accId).Result.Cars.Single();
            var en = new CarInfoLogic("en").GetCarById(accId, th.CarId.ToString()).Result.Car;

            Assert.True(saved.StatusCode == "200", saved.SystemErrorMessage);
            Assert.Equal(new[] { "ทดสอบ", "เบลเทดอร์" }, new[] { th.CarProvince.ProvinceName, th.CarPolicy.PolicyInsurer.InsurerName });
            Assert.Equal(new[] { "Testland", "BelteDor", "2025-01-31", Configurator.PathLogo + "brand.png", id },
                new[] { en.CarProvince.ProvinceName, en.CarPolicy.PolicyInsurer.InsurerName, en.CarPolicy.PolicyEndDate, en.CarBrand.Logo, en.CarModel.CarModelName });
        }

        [Fact]
        public void DuplicatePlateIsRefusedByBothChecksButACarKeepsItsOwn()
        {
            var accId = TestData.NewAccount();
            new CarInfoLogic().SaveCar(Car(accId, "3กท", null));
            new CarInfoLogic().SaveCar(Car(accId, "4กท", null));
            int third = CarId(accId, "3กท"), fourth = CarId(accId, "4กท");

            // Editing a car with its own plate succeeds and saves the new policy code.
            var keepsOwn = new CarInfoLogic().SaveCar(Car(accId, "3กท", null, third, "POL-EDIT"));
            // Adding the same plate again, or editing the fourth car onto it, are refused as
            // "Duplicate car".
            var same = new CarInfoLogic().SaveCar(Car(accId, "3กท", null));
            var editOnto = new CarInfoLogic().SaveCar(Car(accId, "3กท", null, fourth));
            // Stored without a province, asked with an empty one: only the second check sees it.
            var empty = new CarInfoLogic().SaveCar(Car(accId, "3กท", ""));

            Assert.True(keepsOwn.StatusCode == "200", keepsOwn.SystemErrorMessage);
            Assert.Equal("POL-EDIT", new CarInfoLogic().GetCarById(accId, third).Result.Car.CarPolicy.PolicyCode);
            Assert.Equal(new[] { "409 Duplicate car", "409 Duplicate car", "409 Duplicate data" },
                new[] { same, editOnto, empty }.Select(r => r.StatusCode + " " + r.Message));
            // Only the two first cars exist, so no refused save stored anything.
            Assert.Equal(2, new CarInfoLogic().GetCarsByAccId(accId).Result.Cars.Count);
        }

        [Fact]
        public void DeletedCarLeavesTheListAndASecondDeleteIsNotFound()
        {
            var accId = TestData.NewAccount();
            new CarInfoLogic().SaveCar(Car(accId, "5กก", null));
            var delete = new APIDeleteCarRequest { AccId = accId, CarId = CarId(accId, "5กก").ToString() };

            var first = new CarInfoLogic().DeleteCar(delete);
            // A second delete of the same car answers 404, and the plate can be saved again
            // afterwards.
            var second = new CarInfoLogic().DeleteCar(delete);

            Assert.True(first.StatusCode == "200", first.SystemErrorMessage);
            Assert.Empty(new CarInfoLogic().GetCarsByAccId(accId).Result.Cars);
            Assert.Equal("404", second.StatusCode);
            Assert.Equal("200", new CarInfoLogic().SaveCar(Car(accId, "5กก", null)).StatusCode);
        }
    }
}
