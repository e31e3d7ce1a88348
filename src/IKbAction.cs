/// <summary>
/// An action whose perform call receives one text string argument.
/// </summary>
public interface IKbAction
{
    void perform(string text);
}
