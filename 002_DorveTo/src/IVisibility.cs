/// <summary>
/// Shows or hides the implementing object with two parameterless calls.
/// </summary>
internal interface IVisibility
{
    void Show();
    void Hide();
}
