/*
 * Exercises the knock-for-knock request log. Parties open requests at a map point, see nearby open
 * requests, match and accept each other, cancel or clear their tokens, and get a new request once
 * the old one ages. Party saves a car for a new account, opens a request and returns the account
 * id, the car id as text and the request token. The other helpers and the tests read that array by
 * index 0, 1 and 2. Each helper call builds a new MyContext, so later reads go back to the
 * database.
 */
using System;
using System.Globalization;
using System.Linq;
using AspNetStandIn;
using BelteDor.Business.Master;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using BelteDor.DataAccess.Object.API;
using Newtonsoft.Json;
using Xunit;

namespace BelteDor.Business.Tests
{
    /// <summary>
    /// Knock-for-knock parties: an account with a car (insurer IN0066) opening a request at a point.
    /// Every test takes its own far-away spot, since all tests share one database.
    /// </summary>
    public static class K4K
    {
        /// <summary>
        /// A new logic and context on every call, so no tracked entity carries over from one step
        /// to the next.
        /// </summary>
        public static RequestK4KLogLogic Logic() => new RequestK4KLogLogic(new MyContext());

        /// <summary>
        /// Coordinates travel as strings, and invariant culture keeps the decimal separator a dot
        /// on any machine: 13.75 is sent as "13.75", never "13,75".
        /// </summary>
        public static string Text(double value) => value.ToString(CultureInfo.InvariantCulture);

        public static double[] Spot()
        {
            // Seeded from a new Guid, so tests started at the same moment still draw different
            // spots.
            var random = new Random(Guid.NewGuid().GetHashCode());
            // Latitude falls in -60..60 and longitude in -170..170; NextDouble values of 0.5 and
            // 0.5 give (0, 0). Small northward offsets from such a spot stay valid coordinates.
            return new[] { -60 + random.NextDouble() * 120, -170 + random.NextDouble() * 340 };
        }

        public static string[] Party(double[] spot, double northKm = 0, string insId = "IN0066")
        {
            var accId = TestData.NewAccount();
            // Six characters of a unique string form the plate's back part, the policy code and
            // the owner's last name, so each party's car can be told apart.
            var plate = TestData.Unique("").Substring(0, 6);
            var saved = new CarInfoLogic(new MyContext()).SaveCar(new APICarInfoRequest { AccId = accId, CarId = 0, CarRegisFront = "1กข", CarRegisBack = plate, CarPolicy = new APICarPolicy { PolicyInsId = insId, PolicyCode = "POL-" + plate, OwnerFirstName = "Owner", OwnerLastName = plate } });
            Assert.True(saved.StatusCode == "200", saved.SystemErrorMessage);
            // The car id is looked up by plate afterwards, because only the status of SaveCar's
            // result is used.
            var carId = new CarInfoLogic(new MyContext()).GetCarInfoByCarRegis(accId, "1กข", plate).CarId;
            // northKm becomes degrees of latitude at 111.2 km per degree, so 0.5 km adds about
            // 0.0045 degrees and 5 km about 0.045.
            var token = Open(accId, carId, spot[0] + northKm / 111.2, spot[1], insId).Result.MyTokenId;
            return new[] { accId, carId.ToString(), token };
        }

        public static BaseResult<APITaskK4KResponse> Open(string accId, int carId, double lat, double lng, string insId = "IN0066")
        {
            return Logic().SaveRequestK4KLogForAPI(new APITaskK4KRequest { AccId = accId, CarId = carId.ToString(), InsId = insId, DriverFirstName = "Driver", DriverLastName = accId.Substring(0, 8), DriverNumber = "0800000000", Latitude = Text(lat), Longitude = Text(lng) });
        }

        public static void Match(string[] one, string[] other)
        {
            // One call records the other token as this party's partner. Pair therefore calls it in
            // both directions.
            var matched = Logic().UpdateMatching(new APITaskK4KMatchingRequest { AccId = one[0], MyToken = one[2], PartiesToken = other[2] });
            Assert.True(matched.StatusCode == "200", matched.SystemErrorMessage);
        }

        /// <summary>An insurer of its own whose K4K e-mail setting lists the given addresses.</summary>
        public static string Insurer(params string[] emails)
        {
            // A new insurer id keeps this e-mail setting apart from the shared IN0066 insurer.
            var insId = TestData.Unique("INS");
            var context = new MyContext();
            context.Set<Insurer>().Add(new Insurer { InsID = insId, InsName = insId, IsActive = true, CreateDate = DateTime.Now });
            // The addresses are stored as one string joined by semicolons, so three addresses give
            // one string holding two semicolons.
            context.Set<EmailConfig>().Add(new EmailConfig { InsId = insId, TaskTypeId = "K4K", Emailconfig = string.Join(";", emails), IsActive = true, CreateDate = DateTime.Now, UpdateDate = DateTime.Now });
            context.SaveChanges();
            return insId;
        }

        public static BaseResult<APIUpdateK4KAcceptResponse> Accept(string[] party)
        {
            // UpdateK4KAccept takes a web context, so it runs inside AspNetHost with the account
            // id and token passed as args[0] and args[1]. The JSON that comes back is read into
            // the typed result.
            var json = AspNetHost.Run((context, args) => K4K.Logic().UpdateK4KAccept(new APITaskUpdateK4KAcceptRequest { AccId = args[0], MyToken = args[1], IsAccept = true }, context), party[0], party[2]);
            return JsonConvert.DeserializeObject<BaseResult<APIUpdateK4KAcceptResponse>>(json);
        }

        /// <summary>Two parties of the insurer that matched each other; both accept when asked.</summary>
        public static string[][] Pair(string insId, bool accept)
        {
            // Both parties stand at one spot, the second 0.1 km (100 m) north. Only the second
            // acceptance's status is checked.
            var spot = Spot();
            var a = Party(spot, 0, insId);
            var b = Party(spot, 0.1, insId);
            Match(a, b);
            Match(b, a);
            if (accept)
            {
                Accept(a);
                var both = Accept(b);
                Assert.True(both.StatusCode == "200", both.SystemErrorMessage);
            }
            return new[] { a, b };
        }

        public static string TaskOf(string[] party)
        {
            // Reads the task created for the party's token.
            return Logic().GetTaskByOwnerTokenId(party[2]).Result.TaskId;
        }

        public static void Age(string token, int minutes)
        {
            var context = new MyContext();
            // Moving CreateDate back by the given minutes lets a test reach the age limit without
            // waiting.
            var log = context.Set<RequestK4KLog>().Find(Guid.Parse(token));
            log.CreateDate = DateTime.Now.AddMinutes(-minutes);
            context.SaveChanges();
        }
    }

    public class RequestK4KLogLogicTests
    {
        [Fact]
        public void PartiesWithinOneKilometreSeeEachOtherAndOneFarAwayDoesNot()
        {
            // Three parties around one spot: a at the spot, one 5 km north and b 0.5 km north.
            var spot = K4K.Spot();
            var a = K4K.Party(spot);
            K4K.Party(spot, 5);
            var b = K4K.Party(spot, 0.5);

            // Reopening for b is expected to list only a, leaving out b's own request and the one
            // 5 km away.
            var opened = K4K.Open(b[0], int.Parse(b[1]), spot[0] + 0.5 / 111.2, spot[1]);
            Assert.Equal(new[] { a[2] }, opened.Result.Parties.Select(p => p.TokenId));
            Assert.Equal(int.Parse(a[1]), opened.Result.Parties[0].CarInfo.CarId);
        }

        [Fact]
        public void MatchedPartiesReadEachOtherAndTheLatestMatchIsFoundByPlace()
        {
            var spot = K4K.Spot();
            var a = K4K.Party(spot);
            var b = K4K.Party(spot, 0.2);

            K4K.Match(a, b);

            // Reading by a's token is expected to give b as partner. The latest match is then
            // found from a's account and position alone.
            var matching = K4K.Logic().GetK4KMachingForAPI(a[2]);
            Assert.True(matching.StatusCode == "200", matching.SystemErrorMessage);
            Assert.Equal(b[2], matching.Result.PartiesInfo.TokenId);
            var latest = K4K.Logic().GetK4KMachingLatestForAPI(new APIK4KMatchingLatestRequest { AccId = a[0], Latitude = K4K.Text(spot[0]), Longitude = K4K.Text(spot[1]) });
            Assert.True(latest.StatusCode == "200", latest.SystemErrorMessage);
            Assert.Equal(a[2], latest.Result.MyInfo.TokenId);
            Assert.Equal(b[2], latest.Result.PartiesInfo.TokenId);
            // a matched request is no longer offered to others
            Assert.DoesNotContain(K4K.Open(TestData.NewAccount(), int.Parse(b[1]), spot[0], spot[1]).Result.Parties, p => p.TokenId == a[2]);
        }

        [Fact]
        public void CancelAndClearWorkOnTheOwnTokenOnly()
        {
            var spot = K4K.Spot();
            var a = K4K.Party(spot);

            // Cancelling is expected to turn IsK4K off and keep the row, since Find still returns
            // the log.
            Assert.Equal("200", K4K.Logic().CancelToken(new APICancelTokenRequest { AccId = a[0], MyToken = a[2] }).StatusCode);
            Assert.False(new MyContext().Set<RequestK4KLog>().Find(Guid.Parse(a[2])).IsK4K);
            Assert.Equal("200", K4K.Logic().ClearActionToken(new APIClearActionTokenRequest { AccId = a[0], MyToken = a[2] }).StatusCode);
            // A random token and a real token under a stranger's account both give 404, so token
            // and owner must both match.
            var unknown = Guid.NewGuid().ToString();
            Assert.Equal("404", K4K.Logic().CancelToken(new APICancelTokenRequest { AccId = a[0], MyToken = unknown }).StatusCode);
            Assert.Equal("404", K4K.Logic().ClearActionToken(new APIClearActionTokenRequest { AccId = a[0], MyToken = unknown }).StatusCode);
            Assert.Equal("404", K4K.Logic().CancelToken(new APICancelTokenRequest { AccId = TestData.NewAccount(), MyToken = a[2] }).StatusCode);
        }

        [Fact]
        public void ValidatePolicyFillsTheCarPolicyFromTheInsurer()
        {
            var accId = TestData.NewAccount();
            // The test makes its own active province and leaves policy code and owner empty, so
            // the expected values have to be written by ValidatePolicy.
            var province = TestData.Unique("P");
            var context = new MyContext();
            context.Set<Province>().Add(new Province { ProvinceCode = province, ProvinceName = province, ProvinceTitle = "PT", IsActive = true, CreateDate = DateTime.Now });
            context.SaveChanges();
            new CarInfoLogic(new MyContext()).SaveCar(new APICarInfoRequest { AccId = accId, CarId = 0, CarRegisFront = "1กข", CarRegisBack = "1234", CarRegisProvinceCode = province, CarPolicy = new APICarPolicy { PolicyInsId = "IN0066" } });
            var carId = new CarInfoLogic(new MyContext()).GetCarInfoByCarRegis(accId, "1กข", "1234").CarId;

            var checkedPolicy = K4K.Logic().ValidatePolicy(new APIValidatePolicyRequest { AccId = accId, CarId = carId });

            Assert.True(checkedPolicy.StatusCode == "200", checkedPolicy.SystemErrorMessage);
            // CarPolicy is found by the car id, so the policy is keyed by its car.
            var policy = new MyContext().Set<CarPolicy>().Find(carId);
            Assert.Equal(new[] { "POL-66-0001", "Somchai" }, new[] { policy.PolicyCode, policy.OwnerFirstName });
        }

        [Fact]
        public void ARequestIsReusedWithinTwentyMinutesAndRenewedAfter()
        {
            var spot = K4K.Spot();
            var a = K4K.Party(spot);

            // Opening again at once returns the same token. After aging by 21 minutes, past the
            // twenty-minute window in the test name, a new token is issued.
            Assert.Equal(a[2], K4K.Open(a[0], int.Parse(a[1]), spot[0], spot[1]).Result.MyTokenId);
            K4K.Age(a[2], 21);
            var renewed = K4K.Open(a[0], int.Parse(a[1]), spot[0], spot[1]).Result.MyTokenId;
            Assert.NotEqual(a[2], renewed);
            // the expired request is no longer a party for anyone nearby
            Assert.DoesNotContain(K4K.Open(TestData.NewAccount(), int.Parse(a[1]), spot[0], spot[1]).Result.Parties, p => p.TokenId == a[2]);
        }
    }
}
