// Stand-in for the sign-in service that the login check asks. The real service can't be had
// here, so every request is refused: no user name, password or setting signs anyone in.
namespace StandIn.SignIn
{
    public class SignInResult
    {
        public bool Accepted { get; internal set; }
        public string Message { get; internal set; }
    }

    public static class SignInService
    {
        public static SignInResult SignIn(string userName, string password) =>
            new SignInResult { Accepted = false, Message = "The sign-in service refused the request." };
    }
}
