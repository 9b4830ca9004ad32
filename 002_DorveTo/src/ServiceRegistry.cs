/*
 * Keeps three process-wide service references set and read through static accessors, plus two
 * credential fields and an expiry value. Its other operations all follow one pattern. Each gets a
 * reader and a resource stream from ResourceLoader, then runs or evaluates an entry named by a
 * string key, passing any arguments as an object array.
 */
using System;
using System.IO;
using System.Security;

internal static class ServiceRegistry
{
    /// <summary>
    /// Readonly static fields, so by C# rules they can be assigned only in the static constructor.
    /// </summary>
    internal static readonly AppCredentials LeftHandle;
    internal static readonly AppCredentials RightHandle;
    internal static DateTime? ExpiryDate;

    /// <summary>
    /// Plain static slots with no locking. The last Set call wins and is visible to every later
    /// Get.
    /// </summary>
    private static ICurrentValueSource activeConfig;
    private static ISourceFactory activeCache;
    private static IDocumentSession activeLog;

    /// <summary>
    /// Runs once, before the first use of any member of this class.
    /// </summary>
    static ServiceRegistry()
    {
        ILogger reader = ResourceLoader.CreateReader();
        Stream stream = ResourceLoader.GetResourceStream();
        reader.Execute(stream, ",9e;E-RQ)F", null);
    }

    internal static ICurrentValueSource GetActiveConfig()
    {
        return activeConfig;
    }

    public static void SetActiveConfig(ICurrentValueSource i)
    {
        activeConfig = i;
    }

    internal static ISourceFactory GetActiveCache()
    {
        return activeCache;
    }

    public static void SetActiveCache(ISourceFactory i)
    {
        activeCache = i;
    }

    internal static IDocumentSession GetActiveLog()
    {
        return activeLog;
    }

    public static void SetActiveLog(IDocumentSession i)
    {
        activeLog = i;
    }

    /// <summary>
    /// The arguments are passed by position, so the order category-then-message in the array
    /// matters. The overload below reverses it.
    /// </summary>
    public static void Log(LogCategory2 category, string message)
    {
        object[] arguments = new object[] { category, message };
        ILogger reader = ResourceLoader.CreateReader();
        Stream stream = ResourceLoader.GetResourceStream();
        reader.Execute(stream, ",9e9V-RQMR", arguments);
    }

    public static void Log(LogCategory2[] categories, string message)
    {
        object[] arguments = new object[] { categories, message };
        ILogger reader = ResourceLoader.CreateReader();
        Stream stream = ResourceLoader.GetResourceStream();
        reader.Execute(stream, ",9e:K-RO?j", arguments);
    }

    /// <summary>
    /// Same as the public array overload, but with the message first and a different entry key.
    /// </summary>
    internal static void Log(string message, LogCategory2[] categories)
    {
        object[] arguments = new object[] { message, categories };
        ILogger reader = ResourceLoader.CreateReader();
        Stream stream = ResourceLoader.GetResourceStream();
        reader.Execute(stream, ",9e9Z-RP**", arguments);
    }

    private static void Initialize()
    {
        ILogger reader = ResourceLoader.CreateReader();
        Stream stream = ResourceLoader.GetResourceStream();
        reader.Execute(stream, ",9e;K-RQ)F", null);
    }

    private static SecureString GetLeftSecret()
    {
        // The evaluated result is cast directly, so any value other than a SecureString causes an
        // InvalidCastException.
        return (SecureString)ResourceLoader.CreateReader().Evaluate(ResourceLoader.GetResourceStream(), ",9e9?-ROs&", null);
    }

    private static SecureString GetRightSecret()
    {
        return (SecureString)ResourceLoader.CreateReader().Evaluate(ResourceLoader.GetResourceStream(), ",9e;B-ROp%", null);
    }

    internal static DateTime LoadBuildDate()
    {
        return (DateTime)ResourceLoader.CreateReader().Evaluate(ResourceLoader.GetResourceStream(), ",9e9M-RP$(", null);
    }

    /// <summary>
    /// The arguments are read back in finally, so the ref parameters receive whatever the array
    /// holds even when Execute throws. If the entry leaves them unchanged, they keep their input
    /// values.
    /// </summary>
    private static void CreateHandles(ref AppCredentials left, ref AppCredentials right)
    {
        object[] arguments = new object[] { left, right };
        ILogger reader = ResourceLoader.CreateReader();
        Stream stream = ResourceLoader.GetResourceStream();
        try
        {
            reader.Execute(stream, ",9e9a-RO!_", arguments);
        }
        finally
        {
            left = (AppCredentials)arguments[0];
            right = (AppCredentials)arguments[1];
        }
    }
}
