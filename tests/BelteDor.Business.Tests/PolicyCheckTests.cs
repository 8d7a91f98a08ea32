/*
 * Tests the NA policy check of TaskConsumerLogic. Each test makes its own account, a province
 * under a unique code and a car for insurer IN0066, then calls ValidatePolicyNa. It reads the
 * car's policy back through CarInfoLogic to see which owner fields were written. A successful
 * check is expected to overwrite the policy code and owner, and a rejected check is expected to
 * leave the policy as it was.
 */
using System;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class PolicyCheckTests
    {
        /// <summary>
        /// Inserts a province under a unique code so tests sharing one database never clash on its
        /// key, and returns the code for the car's registration.
        /// </summary>
        private static string NewProvince()
        {
            var code = TestData.Unique("P");
            var repo = new Repository<Province>(new MyContext());
            repo.Add(new Province { ProvinceCode = code, ProvinceName = "กรุงเทพมหานคร", ProvinceTitle = "กทม", CreateDate = DateTime.Now });
            repo.SaveChanges();
            return code;
        }

        /// <summary>
        /// Returns policy code, owner first name, last name and phone in that order, matching the
        /// expected arrays, and reads them through a new context.
        /// </summary>
        private static string[] Owner(string accId, int carId)
        {
            var policy = new CarInfoLogic(new MyContext()).GetCarInfoById(accId, carId).CarPolicy;
            return new[] { policy.PolicyCode, policy.OwnerFirstName, policy.OwnerLastName, policy.OwnerPhoneNumber };
        }

        [Fact]
        public void PolicyCheckCopiesTheInsurersOwnerDataIntoTheCarPolicy()
        {
            var accId = TestData.NewAccount();
            var carId = TaskData.NewCar(accId, "1กข", "1234", "IN0066", NewProvince(), "");

            var result = new TaskConsumerLogic().ValidatePolicyNa(new APIValidatePolicyRequest { AccId = accId, CarId = carId, DriverName = "Dao" });

            // When the status is not 200, the failure message shows the system error, or the plain
            // message if there is none.
            Assert.True(result.StatusCode == "200", result.SystemErrorMessage ?? result.Message);
            Assert.Equal(new[] { "POL-66-0001", "Somchai", "Jaidee", "0812345678" }, Owner(accId, carId));
        }

        [Fact]
        public void UnknownCarGivesNotFoundAndLeavesThePolicy()
        {
            var accId = TestData.NewAccount();
            var carId = TaskData.NewCar(accId, "9ฮฮ", "9999", "IN0066", NewProvince());

            var unknownPlate = new TaskConsumerLogic().ValidatePolicyNa(new APIValidatePolicyRequest { AccId = accId, CarId = carId });
            // A real car asked for by another, newly made account is expected to give 404 like the
            // unknown plate.
            var notMine = new TaskConsumerLogic().ValidatePolicyNa(new APIValidatePolicyRequest { AccId = TestData.NewAccount(), CarId = carId });

            Assert.Equal(new[] { "404", "false", "404" }, new[] { unknownPlate.StatusCode, unknownPlate.Result.result.success, notMine.StatusCode });
            Assert.Equal(new[] { "POL-IN0066", "Owner" }, new[] { Owner(accId, carId)[0], Owner(accId, carId)[1] });
            // CarId 0 is expected to give 405, a code apart from the not-found cases.
            Assert.Equal("405", new TaskConsumerLogic().ValidatePolicyNa(new APIValidatePolicyRequest { AccId = accId, CarId = 0 }).StatusCode);
        }
    }
}
