/// <summary>
/// A named XML node that also supplies display texts.
/// </summary>
internal interface INamedItem : IXmlNode
{
    string Name { get; }

    string GetTitle();
    string GetDescription();
    string GetHint();
}
