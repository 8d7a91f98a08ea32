/*
 * Tests ValidateK4KProfile, which turns a driver and car request into an account and a car. On a
 * first sign-up without an AccId, it creates an account by "LORRIRIA BelteDor" and a car whose
 * brand, model and province are looked up by name, with policy insurer IN0045. Sending the same
 * plate again returns the same car even when no names are given. A known account sending an
 * unknown plate with names that match nothing gets a car with brand B0110, an empty model and no
 * province, and the account takes the driver's first name.
 */
using System;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class LORRIRIAIntergrationLogicTests
    {
        /// <summary>
        /// The plate is used both as the driver's last name and as the back of the registration,
        /// and UserId is unique on every call.
        /// </summary>
        private static APIAccountProfileIdAndCarIdRequest Request(string accId, string plate, string brand, string model, string province)
        {
            return new APIAccountProfileIdAndCarIdRequest { AccId = accId, UserId = TestData.Unique("u"), DriverFirstName = "Lorri", DriverLastName = plate, DriverNumber = "0811111111", CarRegisFront = "2ขค", CarRegisBack = plate, CarBrandName = brand, CarModelName = model, CarRegisProvinceName = province };
        }

        private static CarInfo Car(int carId)
        {
            return new MyContext().Set<CarInfo>().Find(carId);
        }

        [Fact]
        public void FirstSignUpMakesTheAccountAndCarThenTheCarIsFoundByPlate()
        {
            var names = TestData.Unique("");
            var context = new MyContext();
            context.Set<CarBrand>().Add(new CarBrand { BrandId = "B" + names, BrandName = "Brand " + names, Sort = 1, IsActive = true, CreateDate = DateTime.Now });
            context.Set<CarModel>().Add(new CarModel { CarModelId = "M" + names, CarModelName = "Model " + names, CarBrandId = "B" + names, IsActive = true, CreateDate = DateTime.Now });
            context.Set<Province>().Add(new Province { ProvinceCode = "P" + names, ProvinceName = "Province " + names, IsActive = true, CreateDate = DateTime.Now });
            context.SaveChanges();
            // The plate is the first four characters of the unique suffix, so it differs between
            // runs.
            var plate = names.Substring(0, 4);

            // The brand name is sent with a leading space and must still resolve to the seeded
            // brand.
            var first = new LORRIRIAIntergrationLogic(new MyContext()).ValidateK4KProfile(Request(null, plate, " Brand " + names, "Model " + names, "Province " + names));

            Assert.True(first.StatusCode == "200", first.SystemErrorMessage);
            var car = Car(first.Result.CarId);
            Assert.Equal(new[] { "B" + names, "M" + names, "P" + names, "IN0045" }, new[] { car.CarBrandId, car.CarModelId, car.CarRegisProvinceCode, car.CarPolicy.PolicyInsId });
            Assert.Equal("LORRIRIA BelteDor", new MyContext().Set<AccountProfile>().Find(Guid.Parse(first.Result.AccId)).CreateBy);
            // The second call sends no names at all, so the car can only be found through the
            // account and plate.
            var again = new LORRIRIAIntergrationLogic(new MyContext()).ValidateK4KProfile(Request(first.Result.AccId, plate, null, null, null));
            Assert.Equal(first.Result.CarId, again.Result.CarId);
        }

        [Fact]
        public void AKnownAccountWithANewPlateGetsANewCarOfTheDefaultBrand()
        {
            var accId = TestData.NewAccount();

            var added = new LORRIRIAIntergrationLogic(new MyContext()).ValidateK4KProfile(Request(accId, TestData.Unique("").Substring(0, 4), "no such brand", "no such model", "no such province"));

            Assert.True(added.StatusCode == "200", added.SystemErrorMessage);
            Assert.Equal(accId, added.Result.AccId);
            var car = Car(added.Result.CarId);
            // None of the names match, so brand falls to B0110, model to an empty string and
            // province to null.
            Assert.Equal(new[] { "B0110", "", null }, new[] { car.CarBrandId, car.CarModelId, car.CarRegisProvinceCode });
            Assert.Equal("Lorri", new MyContext().Set<AccountProfile>().Find(Guid.Parse(accId)).FirstName);
        }
    }
}
