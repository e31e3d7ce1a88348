namespace MelveLor
{
    /// <summary>Marks a screen that owns text fields.</summary>
    public interface IChatable
    {
    }
}
