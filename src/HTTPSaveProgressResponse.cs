/// <summary>
/// Public-field record: timing float, success flag, message and int saved_at, with no payload.
/// </summary>
public class HTTPSaveProgressResponse {
    public float execution_time;
    public bool success;
    public string message;
    public int saved_at;
}
