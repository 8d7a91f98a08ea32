/*
 * Seeds a province, a car brand and model, and an insurer e-mail setting into MyContext. It then
 * calls the business logic classes in a fixed order and prints each returned result as JSON. Each
 * step feeds the next: the account id from SingUp goes to SaveCar, GetCarsByAccId and AddTaskNa.
 * The first listed car supplies the CarId for the task, and the TaskId from AddTaskNa is handed to
 * UpdateStatusWaitApprove. That last call takes an HTTP context, so it runs inside AspNetHost.Run.
 */
using System;
using System.Linq;
using AspNetStandIn;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using Newtonsoft.Json;

namespace BelteDor.Example
{
    /// <summary>
    /// Does the web API's part: registers a user, adds a car with a policy, reads the master data,
    /// opens a non-accident claim and submits it, and prints what each call returned.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // Reference rows the calls below need: a province, a brand and model, and the e-mail
            // address of the insurer IN0066 for non-accident claims.
            var context = new MyContext();
            // The car saved below refers to these rows by their codes: province "10", brand "B01"
            // and model "M01". The model's CarBrandId ties it to the brand.
            context.Set<Province>().Add(new Province { ProvinceCode = "10", ProvinceName = "กรุงเทพมหานคร", ProvinceNameEn = "Bangkok", IsActive = true, Sort = 1, CreateDate = DateTime.Now });
            context.Set<CarBrand>().Add(new CarBrand { BrandId = "B01", BrandName = "Toyota", IsActive = true, Sort = 1, CreateDate = DateTime.Now });
            context.Set<CarModel>().Add(new CarModel { CarModelId = "M01", CarBrandId = "B01", CarModelName = "Vios", IsActive = true, Sort = 1, CreateDate = DateTime.Now });
            // One SaveChanges stores all three rows before any logic class is called.
            context.SaveChanges();
            Print("SaveEmailConfig", new EmailConfigLogic().SaveEmailConfig(new[] { new EmailConfig { InsId = "IN0066", TaskTypeId = "NA", Emailconfig = "claims@insurer.example", IsActive = true } }.ToList(), "example"));

            var signUp = new AccountProfileLogic().SingUp(new APIAccountSignupRequest { Username = "somchai", Password = "secret-1" });
            Print("SingUp", signUp);
            // Every later call in Main uses this account id.
            var accId = signUp.Result.AccId;

            // Plate, province, brand and model are given as the codes seeded above. The policy
            // dates go in as "yyyy-MM-dd" text, while CarPolicy keeps them as DateTime?.
            Print("SaveCar", new CarInfoLogic().SaveCar(new APICarInfoRequest
            {
                AccId = accId,
                CarId = 0,
                CarRegisFront = "1กข",
                CarRegisBack = "1234",
                CarRegisProvinceCode = "10",
                CarBrandId = "B01",
                CarModelId = "M01",
                CarPolicy = new APICarPolicy { PolicyInsId = "IN0066", PolicyCode = "POL-66-0001", PolicyStartDate = "2026-01-01", PolicyEndDate = "2026-12-31", OwnerFirstName = "Somchai", OwnerLastName = "Jaidee", OwnerPhoneNumber = "0812345678" }
            }));
            // The task below takes the CarId of the first car in this list; LINQ First throws
            // InvalidOperationException if the list is empty.
            var cars = new CarInfoLogic().GetCarsByAccId(accId);
            Print("GetCarsByAccId", cars);

            Print("GetMasterData", new MasterDataLogic().GetMasterData(new SyncMasterDataRequest()));

            // The accident time is the current local time written as text in the 24-hour
            // "yyyy-MM-dd HH:mm:ss" pattern, and the coordinates are passed as decimal-degree
            // strings.
            var task = new TaskConsumerLogic().AddTaskNa(new APIAddTaskNaRequest
            {
                AccId = accId,
                CarId = cars.Result.Cars.First().CarId,
                AccidentDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                Latitude = "13.7563",
                Longitude = "100.5018",
                AccidentPlace = "Silom Road",
                AccidentDesc = "Flood damage"
            });
            Print("AddTaskNa", task);

            // The values after the lambda reach it as args, so args[0] is the account id and
            // args[1] the new TaskId. Whatever Run returns is printed through string
            // concatenation, not as JSON.
            Console.WriteLine("UpdateStatusWaitApprove: " + AspNetHost.Run((httpContext, args) => new TaskConsumerLogic().UpdateStatusWaitApprove(new APIUpdateStatusWaitApproveRequest { AccId = args[0], TaskId = args[1], TaskTypeId = "NA", Latitude = "13.7563", Longitude = "100.5018" }, httpContext), accId, task.Result.TaskId));
        }

        private static void Print(string call, object result)
        {
            // Json.NET writes every public property, so a BaseResult shows StatusCode, Message,
            // SystemErrorMessage and Result.
            Console.WriteLine(call + ": " + JsonConvert.SerializeObject(result));
        }
    }
}
