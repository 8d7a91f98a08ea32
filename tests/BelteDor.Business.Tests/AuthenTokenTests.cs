/*
 * Tests AuthenToken's issuing of tokens to apps identified by user_key, app_id and password stored
 * in AppSecret rows. Each test inserts its own rows through Repository, and isCreate on a row
 * decides whether GetToken issues and stores a secret or returns the stored user_secret as it is.
 * Returned tokens are compared with user_secret read back through a fresh context.
 */
using BelteDor.DataAccess;
using BelteDor.DataAccess.Entity;
using Xunit;

namespace BelteDor.Business.Tests
{
    public class AuthenTokenTests
    {
        /// <summary>
        /// Saves a row with unique app_id and user_key and returns it after SaveChanges, so its id
        /// can be used in later lookups.
        /// </summary>
        private static AppSecret NewAppSecret(bool isCreate, string userSecret)
        {
            var row = new AppSecret { app_id = TestData.Unique("app-"), user_key = TestData.Unique("key-"), password = "app-pw", isCreate = isCreate, user_secret = userSecret };
            var repo = new Repository<AppSecret>(new MyContext());
            repo.Add(row);
            repo.SaveChanges();
            return row;
        }

        [Fact]
        public void GetTokenGivesEachAppItsOwnTokenAgainUntilCreateTokenStoresANewOne()
        {
            var app = NewAppSecret(true, null);
            var other = NewAppSecret(true, null);

            // For an app with isCreate and no secret, GetToken issues a token and stores it as
            // user_secret; later calls return the same token until CreateToken stores a new one.
            var first = new AuthenToken(new MyContext()).GetToken(app.user_key, app.app_id, app.password);
            var otherToken = new AuthenToken(new MyContext()).GetToken(other.user_key, other.app_id, other.password);
            var second = new AuthenToken(new MyContext()).GetToken(app.user_key, app.app_id, app.password);
            var created = new AuthenToken(new MyContext()).CreateToken(app.user_key, app.app_id, app.password);

            Assert.Equal("200", first.StatusCode);
            Assert.False(string.IsNullOrEmpty(first.Result));
            Assert.Equal(first.Result, second.Result);
            Assert.NotEqual(first.Result, otherToken.Result);
            // Two apps get different tokens, and each is the value stored on its own row.
            Assert.Equal(otherToken.Result, new Repository<AppSecret>(new MyContext()).First(t => t.id == other.id).user_secret);
            Assert.Equal(created.Result, new Repository<AppSecret>(new MyContext()).First(t => t.id == app.id).user_secret);
            Assert.Equal(created.Result, new AuthenToken(new MyContext()).GetToken(app.user_key, app.app_id, app.password).Result);
        }

        [Fact]
        public void GetTokenAnswers401ForAnUnknownAppAndTheStoredSecretForAnAppThatDoesNotCreate()
        {
            var app = NewAppSecret(false, "fixed-secret");

            // A wrong password and an unknown app_id both answer 401.
            var wrongPassword = new AuthenToken(new MyContext()).GetToken(app.user_key, app.app_id, "not-it");
            var unknown = new AuthenToken(new MyContext()).GetToken(app.user_key, TestData.Unique("app-"), app.password);
            // With isCreate false, GetToken returns the stored user_secret unchanged.
            var fixedApp = new AuthenToken(new MyContext()).GetToken(app.user_key, app.app_id, app.password);

            Assert.Equal(new[] { "401", "401" }, new[] { wrongPassword.StatusCode, unknown.StatusCode });
            Assert.Equal("fixed-secret", fixedApp.Result);
        }
    }
}
