/*
 * Serves ISessionService2 by forwarding each call to an IBackstageViewModelService that is created
 * on first use and then cached. Both methods carry PostSharp's [Dispatched] attribute, make one
 * synchronous service call and return an already completed task.
 */
using System;
using System.Threading.Tasks;
using PostSharp.Patterns.Threading;
using DorveTo.Core.WPF.ViewModel.Backstage;

internal sealed class BackstageCommands : ISessionService2
{
    private readonly Func<IBackstageViewModelService> serviceFactory;
    private IBackstageViewModelService service;

    public BackstageCommands(Func<IBackstageViewModelService> serviceFactory)
    {
        this.serviceFactory = serviceFactory;
    }

    private IBackstageViewModelService GetService()
    {
        // The factory runs on the first call; if it returns null it runs again on the next call.
        return this.service ?? (this.service = this.serviceFactory());
    }

    [Dispatched]
    Task ISessionService2.SetSessionActive(Guid templateId, bool value)
    {
        // Passes templateId and value through unchanged.
        this.GetService().StartRenamingProjectTemplateInSettings(templateId, value);
        return Task.CompletedTask;
    }

    [Dispatched]
    Task ISessionService2.CloseSession()
    {
        this.GetService().OpenProxySettings();
        return Task.CompletedTask;
    }
}
