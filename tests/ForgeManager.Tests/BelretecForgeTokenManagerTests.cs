using System;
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

            tokens.AccessTokenDueTime = DateTime.Now.AddSeconds(-1);
            Assert.False(tokens.IsLoggedIn());

            tokens.AccessTokenDueTime = DateTime.Now.AddHours(1);
            tokens.AccessToken = "";
            Assert.False(tokens.IsLoggedIn());

            service.SignIn();
        }
    }
}
