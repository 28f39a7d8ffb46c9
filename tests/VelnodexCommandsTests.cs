/*
 * Runs the sign-in, version and gated commands with the sign-in service refusing, and checks the
 * messages and that nothing gets stored.
 */
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>The VELNODEX command class through the dispatcher; the sign-in service refuses everyone.</summary>
    public class VelnodexCommandsTests : Drawing
    {
        /// <summary>
        /// Loading the assembly into Host lets Run find its commands.
        /// </summary>
        public VelnodexCommandsTests() { StandIn.Host.Load(typeof(Common.LoginModel).Assembly); }

        [Fact]
        public void LoginShowsTheRefusal()
        {
            var output = Run("lp-Login", "txtUserName=surveyor", "txtPassword=secret", "click btnLogin", "click btnCancel");
            Assert.Contains("[Quaviren Login] Sign-in failed. The sign-in service refused the request.", output);
            // A refused sign-in leaves the stored user name empty.
            Assert.Equal("", Common.LoginModel.GetCredentials().UserName);
        }

        [Fact]
        public void VersionListsThePlugIns()
        {
            var output = Run("lp-Version");
            Assert.Contains("[DLL Versions] Assembly: ", output);
            Assert.Contains("Assembly: CydeVio", output);
            Assert.Contains("Assembly: Common", output);
        }

        [Fact]
        public void GatedCommandDoesNothingWhileTheCheckRefuses()
        {
            var output = Run("lp-PointSetup", "txtLayer=GATED", "click btnOK");
            Assert.Contains("[Quaviren Login] Please sign in with lp-Login to use this command.", output);
            // The gated setup form never wrote the settings file.
            Assert.False(File.Exists(Settings));
        }
    }
}
