/*
 * Reruns lifecycle.Initialize each time either the GUI-mode stream or the error stream emits,
 * ignoring the emitted value.
 */
using System;

internal sealed class SubscriptionHandler
{
    public SubscriptionHandler(IGuiModeSource guiModeSource, IErrorSource errorSource, ILifecycle lifecycle)
    {
        guiModeSource.BooUpdates().Subscribe(_ => lifecycle.Initialize());
        errorSource.ObserveErrors().Subscribe(_ => lifecycle.Initialize());
    }
}
