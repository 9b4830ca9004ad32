using System;

internal sealed class SubscriptionHandler
{
    public SubscriptionHandler(IGuiModeSource guiModeSource, IErrorSource errorSource, ILifecycle lifecycle)
    {
        guiModeSource.BooUpdates().Subscribe(_ => lifecycle.Initialize());
        errorSource.__neca0b02994995ed8376de554().Subscribe(_ => lifecycle.Initialize());
    }
}
