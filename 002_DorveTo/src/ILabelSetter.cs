/// <summary>
/// Accepts a label string and returns nothing.
/// </summary>
internal interface ILabelSetter
{
    void SetLabel(string label);
}
