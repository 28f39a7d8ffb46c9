using System.Windows.Forms;
using StandIn.SignIn;

namespace Common
{
    public class Credentials
    {
        public string UserName { get; internal set; } = "";
    }

    /// <summary>
    /// The login check in front of the gated commands. Only a sign-in that the sign-in service
    /// accepts signs the user in; the credentials then last for the session.
    /// </summary>
    public static class LoginModel
    {
        private static Credentials credentials;

        public static Credentials GetCredentials() => credentials ?? new Credentials();

        /// <summary>Asks the sign-in service; true and signed in only when it accepts.</summary>
        public static bool SignIn(string userName, string password, out string message)
        {
            SignInResult result = SignInService.SignIn(userName, password);
            message = result.Message;
            if (result.Accepted) credentials = new Credentials { UserName = userName };
            return result.Accepted;
        }

        /// <summary>
        /// True when the user is signed in, or when sign-in is not required. Otherwise the user is
        /// told to sign in with lp-Login and the caller returns. A test machine passes nothing.
        /// </summary>
        public static bool CheckIfLoggedIn(out string userId, bool required, bool isLocalTesting)
        {
            userId = credentials?.UserName;
            if (credentials != null || !required) return true;
            MessageBox.Show("Please sign in with lp-Login to use this command.", "Quaviren Login", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }
    }
}
