/// <summary>
/// Public-field record: timing, success flag, message, saved_at, data and meta strings.
/// </summary>
public class HTTPGetProgressResponse {
    public float execution_time;
    public bool success;
    public string message;
    public int saved_at;
    public string data;
    public string meta;
}
