/*
 * Reply to login and logout requests, built by WWWParser.Parse or directly.
 */
namespace MelveLor
{
    public class LoginResult : IResult
    {
        public bool Succeeded { get; set; }

        public string Message { get; set; }

        public string Session { get; set; }

        public UserProfile Profile { get; set; }
    }
}
