/// <summary>
/// Takes the second half of the viewport's debug text.
/// </summary>
internal interface ILogWriter2
{
    void Handle(string text);
}
