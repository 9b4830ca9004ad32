/// <summary>
/// Abstracts an XML node: its node type, name, child and attribute nodes, parent, settable Value,
/// inner text and raw value. AppendChild returns a node.
/// </summary>
internal interface IXmlNode
{
    System.Xml.XmlNodeType GetNodeType();
    string GetName();
    System.Collections.Generic.List<IXmlNode> GetChildren();
    System.Collections.Generic.List<IXmlNode> GetAttributes();
    IXmlNode GetParent();
    string Value { get; set; }
    IXmlNode AppendChild(IXmlNode child);
    string GetInnerText();
    object GetRawValue();
}
