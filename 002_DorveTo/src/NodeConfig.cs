/*
 * Mutable IShellContext whose setters store a value and whose getters return it unchanged;
 * anything not yet set reads as null. The pairs have different names: SetTarget feeds
 * GetNavigator, SetLabel feeds GetTitle, SetHandler feeds GetPayloadHandler and SetTags feeds
 * Tags.
 */
using System;
using System.Collections.Generic;

internal sealed class NodeConfig : IShellContext
{
    private Authority _target;
    private string _label;
    private Action<IMetadataProvider3> _handler;
    private IEnumerable<string> _tags;

    public Authority GetNavigator()
    {
        return _target;
    }
    public void SetTarget(Authority target)
    {
        _target = target;
    }
    public string GetTitle()
    {
        return _label;
    }
    public void SetLabel(string label)
    {
        _label = label;
    }
    public Action<IMetadataProvider3> GetPayloadHandler()
    {
        return _handler;
    }

    public void SetHandler(Action<IMetadataProvider3> handler)
    {
        _handler = handler;
    }

    public IEnumerable<string> Tags()
    {
        return _tags;
    }
    public void SetTags(IEnumerable<string> value)
    {
        _tags = value;
    }
}
