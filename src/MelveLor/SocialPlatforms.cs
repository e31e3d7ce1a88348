/*
 * Enum that declares no named values.
 */
namespace MelveLor
{
    public enum SocialPlatforms
    {
    }
}
