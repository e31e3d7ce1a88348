/// <summary>
/// Groups an OAuth token with its social platform and OAuth type.
/// </summary>
public class OAuthDataObject
{
    public MelveLor.SocialPlatforms Platform { get; set; }

    public string Token { get; set; }

    public MelveLor.OAuthTypes OAuthType { get; set; }
}
