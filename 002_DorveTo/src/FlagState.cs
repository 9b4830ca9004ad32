/// <summary>
/// Plain mutable holder for three flags (loaded, dirty, visible) and a retry count. Each getter
/// returns its field and each setter overwrites it without validation, so a negative retry count is
/// kept as given.
/// </summary>
internal sealed class FlagState
{
    private bool isLoaded;
    private bool isDirty;
    private bool isVisible;
    private int retryCount;

    public bool GetIsLoaded()
    {
        return isLoaded;
    }

    public void SetIsLoaded(bool value)
    {
        isLoaded = value;
    }

    public bool GetIsDirty()
    {
        return isDirty;
    }

    public void SetIsDirty(bool value)
    {
        isDirty = value;
    }

    public bool GetIsVisible()
    {
        return isVisible;
    }

    public void SetIsVisible(bool value)
    {
        isVisible = value;
    }

    public int GetRetryCount()
    {
        return retryCount;
    }

    public void SetRetryCount(int value)
    {
        retryCount = value;
    }
}
