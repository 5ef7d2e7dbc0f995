/*
 * Checks the shared BelretecForgeTokenManager.Instance against the local service process run by
 * ServiceFixture. One test shows that IsLoggedIn needs both a non-empty access token and a due
 * time that is still ahead. The other shows that RefreshProfile re-reads the profile of whichever
 * user the current token belongs to. Both tests change the singleton's token, so each ends by
 * signing in again, which leaves it usable for the rest of the "service" collection.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ForgeManager.Tests
{
    [Collection("service")]
    public class BelretecForgeTokenManagerTests
    {
        readonly ServiceFixture service;

        public BelretecForgeTokenManagerTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void IsLoggedInNeedsATokenAndADueTimeAhead()
        {
            BelretecForgeTokenManager tokens = BelretecForgeTokenManager.Instance;
            Assert.Equal("Bearer", service.SignIn()["token_type"]);
            Assert.True(tokens.IsLoggedIn());
            Assert.False(string.IsNullOrEmpty(tokens.UserName));

            // A due time one second in the past is enough to count as signed out, even with the
            // token still set.
            tokens.AccessTokenDueTime = DateTime.Now.AddSeconds(-1);
            Assert.False(tokens.IsLoggedIn());

            tokens.AccessTokenDueTime = DateTime.Now.AddHours(1);
            // The due time is back to one hour ahead, so only the empty token can make IsLoggedIn
            // false here.
            tokens.AccessToken = "";
            Assert.False(tokens.IsLoggedIn());

            service.SignIn();
        }

        [Fact]
        public void RefreshProfileReadsTheUserWhoSignedInSince()
        {
            BelretecForgeTokenManager tokens = BelretecForgeTokenManager.Instance;
            string me = tokens.MyId;
            string url = Environment.GetEnvironmentVariable("FORGE_STANDIN_URL");
            // Start points FORGE_STANDIN_URL at this second process, so the SignIn below gets its
            // token from it; the URL saved above is put back in finally.
            Process other = ServiceFixture.Start(Path.Combine(service.Root, "other"), "another");
            try
            {
                service.SignIn();
                tokens.RefreshProfile();
                Assert.Equal("another", tokens.UserName);
                Assert.Equal("user-another", tokens.MyId);
                Assert.Equal("another@localhost", tokens.EmailId);
                Assert.StartsWith(Environment.GetEnvironmentVariable("FORGE_STANDIN_URL"), tokens.profileImageSizeX360Url);
            }
            finally
            {
                // The order matters: the second process is stopped and the URL reset before
                // signing in again, so the token and profile return to the fixture's user checked
                // by the final assert.
                other.Kill();
                Environment.SetEnvironmentVariable("FORGE_STANDIN_URL", url);
                service.SignIn();
                tokens.RefreshProfile();
            }
            Assert.Equal(me, tokens.MyId);
        }
    }
}
