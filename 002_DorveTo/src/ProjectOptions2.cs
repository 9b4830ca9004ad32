/// <summary>
/// Holds a title, a path and an enabled flag behind plain getters and setters; HandleEvent does
/// nothing with the logger it receives.
/// </summary>
internal sealed class ProjectOptions2 : ReportBase
{
    private string m_title;
    private string m_path;
    private bool m_enabled;

    public string GetTitle()
    {
        return m_title;
    }

    public void SetTitle(string title)
    {
        m_title = title;
    }

    public string GetPath()
    {
        return m_path;
    }

    public void SetPath(string path)
    {
        m_path = path;
    }

    public bool IsEnabled()
    {
        return m_enabled;
    }

    public void SetEnabled(bool enabled)
    {
        m_enabled = enabled;
    }

    public void HandleEvent(ILogger2 logger)
    {
    }
}
