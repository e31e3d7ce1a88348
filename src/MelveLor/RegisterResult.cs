namespace MelveLor
{
    /// <summary>
    /// Passed to OnRegister; on success its Session becomes the stored session.
    /// </summary>
    public class RegisterResult : IResult
    {
        public bool Succeeded { get; set; }

        public string Message { get; set; }

        public string Session { get; set; }

        public UserProfile Profile { get; set; }
    }
}
