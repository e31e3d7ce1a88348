namespace MelveLor
{
    public enum SocialPlatforms
    {
        Facebook,
        Google
    }
}
