/*
 * Clears editing state on demand and reports it as an observable source: Reset cancels pending
 * batch work, resets geometry edits and clears annotations, then refreshes graphics, invalidates
 * extents and fires the refresh trigger, and finally pushes a default value to GetChanges
 * subscribers.
 */
using System;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Toolkit.Observable;

sealed class ProfileTarget : IObservableSource
{
    readonly IGeometryEditor geometryEditor;
    readonly IGraphicsController graphicsController;
    readonly IBatchControl batchControl;
    readonly AnnotationSource annotationSource;
    readonly ExtentSource extentSource;
    readonly IRefreshTrigger refreshTrigger;

    /// <summary>
    /// Shared by all subscribers; in this class it emits only from Reset and is never completed.
    /// </summary>
    readonly ISubject<ObservableBoolean> changes = new Subject<ObservableBoolean>();

    public ProfileTarget( IGeometryEditor geometryEditor, IGraphicsController graphicsController, IBatchControl batchControl, AnnotationSource annotationSource, ExtentSource extentSource, IRefreshTrigger refreshTrigger )
    {
        this.geometryEditor = geometryEditor;
        this.graphicsController = graphicsController;
        this.batchControl = batchControl;
        this.annotationSource = annotationSource;
        this.extentSource = extentSource;
        this.refreshTrigger = refreshTrigger;
    }

    IObservable<ObservableBoolean> IObservableSource.GetChanges()
    {
        return changes;
    }

    void IObservableSource.Reset()
    {
        // State is cleared before the views refresh so they show the emptied state; subscribers
        // are told last.
        batchControl.CancelBatch();
        geometryEditor.Reset();
        annotationSource.Clear();

        graphicsController.Refresh();
        extentSource.Invalidate();
        refreshTrigger.Trigger();

        changes.OnNext( ObservableBoolean.Default );
    }
}
