using System;
using System.Collections.Generic;
using System.Windows.Input;

/// <summary>
/// Keeps command subscribers as weak references so a subscriber can still be collected. Only the
/// delegate is held weakly, so the subscriber must keep its own reference to the delegate or it may
/// be collected early.
/// </summary>
internal sealed class WeakCommandHandlers
{
    internal static void RaiseCanExecuteChanged(ICommand sender, List<WeakReference> handlers)
    {
        if (handlers != null)
        {
            EventHandler[] callees = new EventHandler[handlers.Count];
            int count = 0;
            // Walks backwards so RemoveAt on a dead entry does not shift entries not yet visited.
            // The callees end up in reverse order of registration.
            for (int i = handlers.Count - 1; i >= 0; i--)
            {
                EventHandler handler = handlers[i].Target as EventHandler;
                if (handler == null)
                {
                    handlers.RemoveAt(i);
                }
                else
                {
                    callees[count] = handler;
                    count++;
                }
            }
            // Invokes only after the scan, so a handler that adds or removes handlers does not
            // disturb the list being walked.
            for (int i = 0; i < count; i++)
            {
                callees[i](sender, EventArgs.Empty);
            }
        }
    }

    internal static void SubscribeRequerySuggested(List<WeakReference> handlers)
    {
        if (handlers != null)
        {
            // Dead entries are skipped here but left in the list. Calling this twice subscribes
            // live handlers twice.
            foreach (WeakReference reference in handlers)
            {
                EventHandler handler = reference.Target as EventHandler;
                if (handler != null)
                {
                    CommandManager.RequerySuggested += handler;
                }
            }
        }
    }

    internal static void UnsubscribeRequerySuggested(List<WeakReference> handlers)
    {
        if (handlers != null)
        {
            foreach (WeakReference reference in handlers)
            {
                EventHandler handler = reference.Target as EventHandler;
                if (handler != null)
                {
                    CommandManager.RequerySuggested -= handler;
                }
            }
        }
    }

    /// <summary>
    /// The list is passed by ref so that creating it lazily is visible to the caller. Duplicates
    /// are allowed.
    /// </summary>
    internal static void AddWeakHandler(ref List<WeakReference> handlers, EventHandler handler)
    {
        AddWeakHandler(ref handlers, handler, -1);
    }

    internal static void AddWeakHandler(ref List<WeakReference> handlers, EventHandler handler, int defaultListSize)
    {
        if (handlers == null)
        {
            // A size of zero or less falls back to the default capacity.
            handlers = defaultListSize > 0
                ? new List<WeakReference>(defaultListSize)
                : new List<WeakReference>();
        }
        handlers.Add(new WeakReference(handler));
    }

    internal static void RemoveWeakHandler(List<WeakReference> handlers, EventHandler handler)
    {
        if (handlers != null)
        {
            for (int i = handlers.Count - 1; i >= 0; i--)
            {
                EventHandler existing = handlers[i].Target as EventHandler;
                // Removes every entry equal to the handler, and also clears out dead entries on
                // the way.
                if (existing == null || existing == handler)
                {
                    handlers.RemoveAt(i);
                }
            }
        }
    }
}
