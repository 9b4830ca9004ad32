/*
 * Holds a set of configuration attributes for an item, each exposed through a plain Get/Set or
 * Is/Set method pair: names, labels, layout, renderer, path, a LogLevel source, flags, an item
 * list, notes and an action handler. The setters store values as given, with no checks or
 * notifications, so callers can set the fields in any order.
 */
using App.Views;

/// <summary>
/// Abstract with a protected constructor, so instances come only from subclasses; every field
/// starts at its type default except the two initialised below.
/// </summary>
internal abstract class ConfigItem
{
    private string name;
    private string label;
    private Layout layout;
    private string title;
    private Renderer renderer;
    private string path;
    private LogLevel source;
    private bool visible;
    private bool enabled;
    private string key;
    private string tag;
    private string category;
    private System.Collections.Generic.IEnumerable<string> items;
    /// <summary>
    /// Starts true, unlike visible and enabled, which stay false until SetVisible or SetEnabled is
    /// called.
    /// </summary>
    private bool active = true;
    /// <summary>
    /// Starts as an empty string rather than null, so GetNotes returns a non-null value until
    /// SetNotes is given null.
    /// </summary>
    private string notes = string.Empty;
    private ActionHandler handler;

    protected ConfigItem()
    {
    }

    public string GetName()
    {
        return name;
    }
    public void SetName(string value)
    {
        name = value;
    }
    public string GetLabel()
    {
        return label;
    }
    public void SetLabel(string value)
    {
        label = value;
    }
    public Layout GetLayout()
    {
        return layout;
    }
    public void SetLayout(Layout value)
    {
        layout = value;
    }
    public string GetTitle()
    {
        return title;
    }
    public void SetTitle(string value)
    {
        title = value;
    }
    public Renderer GetRenderer()
    {
        return renderer;
    }
    public void SetRenderer(Renderer value)
    {
        renderer = value;
    }
    public string GetPath()
    {
        return path;
    }
    public void SetPath(string value)
    {
        path = value;
    }
    public LogLevel GetSource()
    {
        return source;
    }
    public void SetSource(LogLevel value)
    {
        source = value;
    }
    public bool IsVisible()
    {
        return visible;
    }
    public void SetVisible(bool value)
    {
        visible = value;
    }
    public bool IsEnabled()
    {
        return enabled;
    }
    public void SetEnabled(bool value)
    {
        enabled = value;
    }
    public string GetKey()
    {
        return key;
    }
    public void SetKey(string value)
    {
        key = value;
    }
    public string GetTag()
    {
        return tag;
    }
    public void SetTag(string value)
    {
        tag = value;
    }
    public string GetCategory()
    {
        return category;
    }
    public void SetCategory(string value)
    {
        category = value;
    }
    public System.Collections.Generic.IEnumerable<string> GetItems()
    {
        return items;
    }
    public void SetItems(System.Collections.Generic.IEnumerable<string> value)
    {
        // Stores the reference it is given rather than a copy, so later changes to a mutable
        // collection passed in show through GetItems.
        items = value;
    }
    public bool IsActive()
    {
        return active;
    }
    public void SetActive(bool value)
    {
        active = value;
    }
    public string GetNotes()
    {
        return notes;
    }
    public void SetNotes(string value)
    {
        notes = value;
    }
    public ActionHandler GetHandler()
    {
        return handler;
    }
    public void SetHandler(ActionHandler value)
    {
        handler = value;
    }
}
