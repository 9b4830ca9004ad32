using System;

/// <summary>
/// Plain holder of a label, description and timestamp; the setters accept any value, null included.
/// </summary>
internal sealed class RecordInfo
{
    private string _label;

    private string _description;

    private DateTime _timestamp;

    public string GetLabel()
    {
        return _label;
    }

    public void SetLabel(string label)
    {
        _label = label;
    }

    public string GetDescription()
    {
        return _description;
    }

    public void SetDescription(string description)
    {
        _description = description;
    }

    public DateTime GetTimestamp()
    {
        return _timestamp;
    }

    public void SetTimestamp(DateTime timestamp)
    {
        _timestamp = timestamp;
    }
}
