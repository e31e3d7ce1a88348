namespace MelveLor
{
    public enum OAuthTypes
    {
        Login,
        Register
    }
}
