namespace MelveLor
{
    /// <summary>
    /// Has no members, so only casts produce its values.
    /// </summary>
    public enum OAuthTypes
    {
    }
}
