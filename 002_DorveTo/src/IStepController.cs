/*
 * Contract for a step controller. Callers set the page and priority, configure validation and
 * apply callbacks, and then load or save a page asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ImportPreprocess;
using DorveTo.Core.Common.Toolkit.Validation;

internal interface IStepController
{
    void SetPage(int page);

    /// <summary>
    /// The validate callback receives a predicate on doubles and returns a ValidationMessage;
    /// getLabels builds labels from an IFlagProvider.
    /// </summary>
    void Configure(
        Func<Func<double, bool>, ValidationMessage> validate,
        Func<Task> apply,
        bool isOptional,
        IDictionary<ImportPreprocessState, string> stateCaptions,
        IReadOnlyCollection<string> options,
        Func<IFlagProvider, List<string>> getLabels);

    /// <summary>
    /// Works like Configure, but each callback also takes an IFlagProvider context, and refresh
    /// produces a new context; it also sets a title.
    /// </summary>
    void ConfigureWithContext(
        Func<IFlagProvider, Func<double, bool>, ValidationMessage> validate,
        Func<IFlagProvider, Task> apply,
        bool isOptional,
        IDictionary<ImportPreprocessState, string> stateCaptions,
        IReadOnlyCollection<string> options,
        Func<IFlagProvider, List<string>> getLabels,
        IFlagProvider context,
        Func<IFlagProvider, Task<IFlagProvider>> refresh,
        string title);

    void SetPriority(int priority);
    Task LoadPageAsync(int page);
    Task SaveAsync(int page);
}
