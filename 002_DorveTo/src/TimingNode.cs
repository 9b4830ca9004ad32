using System.Collections.Generic;

/// <summary>
/// Named timing value with named children, reported as an indented tree.
/// </summary>
internal sealed class TimingNode
{
    private readonly string unit;
    private readonly IDictionary<string, TimingNode> children;
    private readonly string name;
    private double value;
    private readonly bool showFps;

    public TimingNode(string name, string metric, bool defaultShow)
    {
        this.unit = metric;
        this.children = new Dictionary<string, TimingNode>();
        this.name = name;
        this.Value = 0.0;
        this.showFps = defaultShow;
    }

    public string GetName()
    {
        return this.name;
    }

    public double Value
    {
        get => this.value;
        set => this.value = value;
    }

    public bool GetShowCount()
    {
        return this.showFps;
    }

    /// <summary>
    /// Children are keyed by name. An existing child is returned even if the metric differs, and
    /// new children never show fps.
    /// </summary>
    public TimingNode GetOrAddChild(string name, string metric)
    {
        if(this.children.TryGetValue(name, out TimingNode existing))
        {
            return existing;
        }

        TimingNode child = new TimingNode(name, metric, false);

        this.children.Add(name, child);

        return child;
    }

    /// <summary>
    /// The factor multiplies every node's Value, and each level of depth adds two spaces to the
    /// prefix.
    /// </summary>
    public string Report(double yo, string prefix)
    {
        string result = this.FormatLine(prefix, yo);
        string newPrefix = $"{prefix}  ";

        foreach(TimingNode metric in this.children.Values)
        {
            result += metric.Report(yo, newPrefix);
        }
        
        return result;
    }

    private string FormatLine(string prefix, double yn)
    {
        double value = yn * this.Value;
        string formatted;
        
        if(this.GetShowCount())
        {
            string fps;

            // A zero value leaves the fps text empty instead of dividing by zero.
            if(value != 0.0)
            {
                // 1000 / 16.0 = 62.5, which truncates to 62.
                int m = (int) (1000.0 / value);
                fps = m.ToString();
            }
            else
            {
                fps = "";
            }

            // "F" uses the culture's default number of decimals, for example 16.00.
            formatted = prefix + this.GetName() + " time = " + fps + " fps (" +
                       value.ToString("F") + this.unit + ")\n";
        }
        else
        {
            formatted = prefix + this.GetName() + " time = " + value.ToString("F") +
                       this.unit + "\n";
        }

        return formatted;
    }
}
