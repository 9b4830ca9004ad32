/*
 * Observable streams about project content: a list of operation DTOs, their count, busy and
 * read-only flags, and a status.
 */
using DorveTo.Core.Common.Toolkit.Observable;

interface IProjectContentChanges {
    System.IObservable<System.Collections.Generic.List<DorveTo.Core.Common.Domain.ProjectContent.ProjectContentOperationDto>> OperationsChanges();
    System.IObservable<int> OperationCountChanges();
    System.IObservable<bool> IsBusyChanges();
    /// <summary>
    /// Emits ObservableBoolean objects from the imported toolkit namespace instead of plain bools.
    /// </summary>
    System.IObservable<ObservableBoolean> StatusChanges();
    System.IObservable<bool> IsReadOnlyChanges();
}
