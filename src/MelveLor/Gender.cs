namespace MelveLor
{
    public enum Gender
    {
        Male,
        Female,
        Other
    }
}
