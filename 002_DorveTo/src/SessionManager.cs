using System.Threading.Tasks;

/// <summary>
/// Lazily created singleton owning the current work dispatcher.
/// </summary>
internal sealed class SessionManager
{
    private static SessionManager instance;
    private bool closing;
    private QueuedWorkDispatcher dispatcher;

    public SessionManager()
    {
        Initialize();
    }

    public static QueuedWorkDispatcher GetSession()
    {
        return GetInstance().GetCurrentSession();
    }

    public QueuedWorkDispatcher GetCurrentSession()
    {
        return dispatcher;
    }

    private void SetDispatcher(QueuedWorkDispatcher value)
    {
        dispatcher = value;
    }

    /// <summary>
    /// Creation is not guarded by a lock, so concurrent first calls can create two instances.
    /// </summary>
    private static SessionManager GetInstance()
    {
        if (instance == null)
        {
            instance = new SessionManager();
        }
        return instance;
    }

    /// <summary>
    /// After Reset the session is null until a new instance is created.
    /// </summary>
    public static void Reset()
    {
        GetInstance().GetCurrentSession()?.Dispose();
        GetInstance().SetDispatcher(null);
    }

    public static async Task CloseAsync()
    {
        // A second close during a drain returns at once without waiting for that drain to finish.
        if (GetInstance().closing)
        {
            return;
        }

        GetInstance().closing = true;
        if (GetInstance().GetCurrentSession() != null)
        {
            await GetInstance().GetCurrentSession().DrainAsync();
        }
        GetInstance().closing = false;
    }

    private void Initialize()
    {
        SetDispatcher(new QueuedWorkDispatcher());
    }
}
