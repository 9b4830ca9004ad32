using System;
using System.Collections.Generic;
using System.Windows.Input;

/// <summary>
/// Keeps a command's CanExecuteChanged handlers as weak references, so that a subscriber is not
/// kept alive by the command, and hands them on to CommandManager.RequerySuggested on demand.
/// </summary>
internal static class CanExecuteChangedEventManager
{
    /// <summary>The list is made on the first handler, with room for defaultListSize.</summary>
    public static void AddHandler(ref List<WeakReference> handlers, EventHandler handler, int defaultListSize)
    {
        if (handlers == null)
        {
            handlers = new List<WeakReference>(defaultListSize);
        }

        handlers.Add(new WeakReference(handler));
    }

    /// <summary>Removes the handler, and any handler whose subscriber is gone.</summary>
    public static void RemoveHandler(List<WeakReference> handlers, EventHandler handler)
    {
        handlers?.RemoveAll(reference => !(reference.Target is EventHandler existing) || existing == handler);
    }

    /// <summary>Calls every live handler with the sender; handlers whose subscriber is gone are dropped.</summary>
    public static void HandleWeakEvent(object sender, List<WeakReference> handlers)
    {
        foreach (var handler in LiveHandlers(handlers))
        {
            handler(sender, EventArgs.Empty);
        }
    }

    /// <summary>Subscribes every live handler to CommandManager.RequerySuggested.</summary>
    public static void AddAllHandlers(List<WeakReference> handlers)
    {
        foreach (var handler in LiveHandlers(handlers))
        {
            CommandManager.RequerySuggested += handler;
        }
    }

    /// <summary>Unsubscribes every live handler from CommandManager.RequerySuggested.</summary>
    public static void RemoveAllHandlers(List<WeakReference> handlers)
    {
        foreach (var handler in LiveHandlers(handlers))
        {
            CommandManager.RequerySuggested -= handler;
        }
    }

    private static List<EventHandler> LiveHandlers(List<WeakReference> handlers)
    {
        var live = new List<EventHandler>();
        if (handlers == null)
        {
            return live;
        }

        handlers.RemoveAll(reference => !(reference.Target is EventHandler));
        foreach (var reference in handlers)
        {
            if (reference.Target is EventHandler handler)
            {
                live.Add(handler);
            }
        }

        return live;
    }
}
