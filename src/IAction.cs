/// <summary>
/// An action run with no arguments through its perform call.
/// </summary>
public interface IAction
{
    void perform();
}
