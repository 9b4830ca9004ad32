using System;
using System.Windows.Threading;

public static class DispatcherExtensions
{
    public static void InvokeOnDispatcher(Dispatcher dispatcher, Action action)
    {
        InvokeOnDispatcher(dispatcher, DispatcherPriority.Normal, action);
    }

    /// <summary>
    /// Runs inline on the dispatcher thread, otherwise queues without waiting. A null action is
    /// ignored, and exceptions are swallowed on both paths.
    /// </summary>
    public static void InvokeOnDispatcher(Dispatcher dispatcher, DispatcherPriority priority, Action action)
    {
        if (action == null)
        {
            return;
        }

        if (dispatcher.CheckAccess())
        {
            try
            {
                action();
            }
            catch (Exception)
            {
                // This is necessary since we can't always guarantee that invokations are issued during suitable states of the UI to not accidentally throw exceptions.
            }
        }
        else
        {
            // BeginInvoke returns at once, so the caller gets no completion signal and never sees
            // an exception.
            _ = dispatcher.BeginInvoke(priority, new Action(() =>
              {
                  try
                  {
                      action();
                  }
                  catch (Exception)
                  {
                      // This is necessary since we can't always guarantee that invokations are issued during suitable states of the UI to not accidentally throw exceptions.
                  }
              }));
        }
    }
}
