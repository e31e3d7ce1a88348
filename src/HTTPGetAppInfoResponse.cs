/// <summary>
/// Holds an app info JSON reply: success flag, app name, guid and id.
/// </summary>
public class HTTPGetAppInfoResponse
{
    public bool success;
    public string app_name;
    public string guid;
    public string id;
}
