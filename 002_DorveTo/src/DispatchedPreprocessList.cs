/*
 * Forwards import-job updates to a preprocess list view-model service. PostSharp's [Dispatched]
 * aspect runs each update on the object's dispatching thread instead of the caller's. The injected
 * factory creates the service lazily, the first time any update needs it, and that instance is
 * then reused. Each interface method maps to one or two service calls: create or remove a box by
 * id, set its progress or error message, or set its output names together with a Busy or Finished
 * state.
 */
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Threading;
using DorveTo.Core.Common.Domain.ImportPreprocess;
using DorveTo.Core.WPF.ViewModel.PreprocessList;

internal sealed class DispatchedPreprocessList : IImportJobUpdater
{
    private readonly Func<IPreprocessListViewModelService> _serviceFactory;

    /// <summary>
    /// Null until the first GetService call; after that it holds the single service instance that
    /// every update shares.
    /// </summary>
    private IPreprocessListViewModelService _service;

    public DispatchedPreprocessList(Func<IPreprocessListViewModelService> serviceFactory)
    {
        this._serviceFactory = serviceFactory;
    }

    private IPreprocessListViewModelService GetService()
    {
        // If the factory returns null, nothing is cached, so the factory is called again on the
        // next update.
        return (this._service ?? (this._service = this._serviceFactory()));
    }

    [Dispatched]
    void IImportJobUpdater.SetLabel(int id, string outputFileDisplayNames)
    {
        this.GetService().SetPreprocessBoxOutputFileDisplayNames(id,
                                                                 outputFileDisplayNames);
        this.GetService().SetPreprocessBoxState(id, ImportPreprocessState.Busy);
    }

    [Dispatched]
    void IImportJobUpdater.SetTitle(int id, string outputFileDisplayNames)
    {
        this.GetService().SetPreprocessBoxOutputFileDisplayNames(id,
                                                                 outputFileDisplayNames);
        this.GetService().SetPreprocessBoxState(id, ImportPreprocessState.Finished);
    }

    [Dispatched]
    void IImportJobUpdater.SetDisplayName(int id, string fileName,
                                          string reason)
    {
        this.GetService().SetPreprocessBoxErrorMessage(id, fileName, reason);
    }

    [Dispatched]
    void IImportJobUpdater.SetWeight(int id, double percentComplete)
    {
        this.GetService().SetPreprocessBoxProgress(id, percentComplete);
    }

    [Dispatched]
    void IImportJobUpdater.SetPreprocessState(int id,
                                              IDictionary<ImportPreprocessState, string> commandDisplayNamesByState,
                                              string fileDisplayName, ImportPreprocessState state,
                                              string outputFileDisplayNames)
    {
        this.GetService().CreatePreprocessBox(id, commandDisplayNamesByState,
                                              fileDisplayName, state,
                                              outputFileDisplayNames);
    }

    [Dispatched]
    void IImportJobUpdater.ClearPreprocessState(int id)
    {
        this.GetService().RemovePreprocessBox(id);
    }
}
