/*
 * Gender value sent on registration as its lowercased name, "other".
 */
namespace MelveLor
{
    public enum Gender
    {
        Other
    }
}
