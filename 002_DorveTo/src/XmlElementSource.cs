/*
 * Base IXmlNode adapter over an XObject. Only the raw object and its node type come from the
 * wrapped node. The virtual members return null or shared empty lists, and any mutation throws
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

internal class XmlElementSource : IXmlNode
{
  private readonly XObject node;

  public XmlElementSource(XObject node)
  {
    // A null node is stored as given, and GetNodeType would then throw NullReferenceException.
    this.node = node;
  }

  public object GetRawValue()
  {
    return this.node;
  }

  public virtual XmlNodeType GetNodeType()
  {
    return this.node.NodeType;
  }

  public virtual string GetName()
  {
    return null;
  }

  public virtual List<IXmlNode> GetChildren()
  {
    return EmptyNodeLists.Empty;
  }

  public virtual List<IXmlNode> GetAttributes()
  {
    return EmptyNodeLists.Empty;
  }

  public virtual IXmlNode GetParent()
  {
    return null;
  }

  public virtual string Value
  {
    get { return null; }
    set { throw new InvalidOperationException(); }
  }

  public virtual IXmlNode AppendChild(IXmlNode child)
  {
    throw new InvalidOperationException();
  }

  public virtual string GetInnerText()
  {
    return null;
  }
}
