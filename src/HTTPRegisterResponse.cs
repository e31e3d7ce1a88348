/// <summary>
/// Public-field record pairing a session string and success flag with a MelveLor.UserProfile.
/// </summary>
public class HTTPRegisterResponse {
    public float execution_time;
    public string session;
    public bool success;
    public string message;
    public MelveLor.UserProfile profile;
}
