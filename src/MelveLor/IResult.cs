namespace MelveLor
{
    /// <summary>
    /// A server reply as the SDK hands it to its events: success, the server's message, and the
    /// session and profile when the reply carries them.
    /// </summary>
    public interface IResult
    {
        bool Succeeded { get; set; }

        string Message { get; set; }

        string Session { get; set; }

        UserProfile Profile { get; set; }
    }
}
