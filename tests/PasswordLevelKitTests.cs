/*
 * Pins the password score at fixed points and checks that the level climbs from Very_Week through
 * Week and Good to Very_Strong.
 */
using Xunit;

namespace Pelleren.Tests
{
    public class PasswordLevelKitTests
    {
        [Fact]
        public void ScoreAndLevel_RiseWithStrength()
        {
            Assert.Equal(8, PasswordLevelKit.GetPasswordScore("a b c"));
            Assert.Equal(PasswordLevel.Very_Week, PasswordLevelKit.GetPasswordLevel("abc"));
            Assert.Equal(PasswordLevel.Week, PasswordLevelKit.GetPasswordLevel("12345678"));
            Assert.Equal(PasswordLevel.Good, PasswordLevelKit.GetPasswordLevel("Password1"));
            Assert.Equal(100, PasswordLevelKit.GetPasswordScore("Xk9#mQ2$vL7!"));
            Assert.Equal(PasswordLevel.Very_Strong, PasswordLevelKit.GetPasswordLevel("Xk9#mQ2$vL7!"));
            // A lone space scores 0, while "a b c" scores 8.
            Assert.Equal(0, PasswordLevelKit.GetPasswordScore(" "));
        }
    }
}
