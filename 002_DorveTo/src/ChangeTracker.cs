/*
 * Collects document change commands into a buffer and publishes them as lists through a Subject,
 * while passing undo and redo work to a BatchThrottle. The commands cover item creation, removal,
 * loading, unloading and property edits, plus several index-and-text entries. A
 * CriticalSectionFlag decides when commands go out: while it is open, each recorded change is
 * published at once. DeferDocumentChanges closes the flag, so later changes pile up until the
 * returned handle is disposed; disposal publishes them together and reopens the flag. A nested
 * deferral gets an empty handle and leaves flushing to the outermost one, and Undo and Redo run
 * inside such a scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Domain.Property;


internal sealed class ChangeTracker : IObservableList, IUndoManager
{
    /// <summary>
    /// Only used as the BatchThrottle constructor argument; its meaning is defined by
    /// BatchThrottle.
    /// </summary>
    private const int k_Timeout = 30; // 30

    private readonly IOrderResolver _orderResolver;

    private readonly BatchThrottle _throttle;

    private readonly IObservable<IReadOnlyList<IPayloadReceiver>> _commands;

    /// <summary>
    /// Open means no deferral scope is active, so changes flush immediately. DeferDocumentChanges
    /// closes the flag, and disposing its handle reopens it. Every recording method reads this
    /// shared state.
    /// </summary>
    private readonly CriticalSectionFlag _isApplyingCommands = new CriticalSectionFlag(true);

    /// <summary>
    /// Each published list is a fresh copy of the buffer, so subscribers can keep it after later
    /// flushes empty the buffer.
    /// </summary>
    private readonly ISubject<IReadOnlyList<IPayloadReceiver>> _commandsPipe = new Subject<IReadOnlyList<IPayloadReceiver>>();

    /// <summary>
    /// Pending commands in arrival order; each flush that publishes empties it.
    /// </summary>
    private readonly List<IPayloadReceiver> _commandBuffer = new List<IPayloadReceiver>();


    public ChangeTracker(IOrderResolver orderResolver)
    {
        this._orderResolver = orderResolver;
        // Subscribers get the subject's emissions directly; this field only narrows the type to an
        // observable.
        this._commands = this._commandsPipe;
        this._throttle = new BatchThrottle(k_Timeout);
    }


    IObservable<IReadOnlyList<IPayloadReceiver>> IObservableList.ObserveChanges()
    {
        return this.ObserveCommands();
    }


    private IObservable<IReadOnlyList<IPayloadReceiver>> ObserveCommands()
    {
        return this._commands;
    }


    private bool CanFlushImmediately()
    {
        return this._isApplyingCommands.IsOpen();
    }


    IDisposable IObservableList.DeferChanges()
    {
        return this.DeferDocumentChanges(true);
    }


    bool IObservableList.IsDeferring()
    {
        // True while a DeferDocumentChanges scope holds the flag, i.e. whenever the flag is not
        // open.
        return !this.CanFlushImmediately();
    }


    void IObservableList.Undo()
    {
        // Passing false buffers the changes raised during the throttle's undo and publishes them
        // as one list when the scope ends, without opening a new throttle batch around the undo
        // itself.
        using (this.DeferDocumentChanges(false))
        {
            this._throttle.Undo();
        }
    }


    void IObservableList.Redo()
    {
        using (this.DeferDocumentChanges(false))
        {
            this._throttle.Redo();
        }
    }


    void IObservableList.Clear()
    {
        // Only the throttle is cleared; buffered commands and the flag are left as they are.
        this._throttle.Clear();
    }


    IDisposable IUndoManager.BeginChange()
    {
        return this.DeferDocumentChanges(true);
    }


    void IUndoManager.ItemCreated(IPropertyProvider item)
    {
        // The order is resolved when the change is recorded, so the command keeps the item's
        // position at that moment even if it is published later inside a deferral scope.
        var order = this._orderResolver.GetOrder(item);
        this._commandBuffer.Add(new CreateItemOperation(item, order));
        // Outside a deferral scope the buffer, now holding this command, is published at once;
        // inside one the command waits for the scope's disposal.
        if (this.CanFlushImmediately())
        {
            this.ProcessBufferedCommands();
        }
    }


    void IUndoManager.ItemRemoved(IPropertyProvider item)
    {
        var order = this._orderResolver.GetOrder(item);
        this._commandBuffer.Add(new RemoveItemOperation(item, order));
        if (this.CanFlushImmediately())
        {
            this.ProcessBufferedCommands();
        }
    }


    void IUndoManager.ItemLoaded(IPropertyProvider item)
    {
        var order = this._orderResolver.GetOrder(item);
        this._commandBuffer.Add(new LoadItemOperation(item, order));
        if (this.CanFlushImmediately())
        {
            this.ProcessBufferedCommands();
        }
    }


    void IUndoManager.ItemUnloaded(IPropertyProvider item)
    {
        var order = this._orderResolver.GetOrder(item);
        this._commandBuffer.Add(new UnloadProjectItem(item, order));
        if (this.CanFlushImmediately())
        {
            this.ProcessBufferedCommands();
        }
    }


    void IUndoManager.PropertyEdited(IPropertyProvider item, PropertyType propertyType)
    {
        var order = this._orderResolver.GetOrder(item);
        this._commandBuffer.Add(new PropertyEditOperation(item, order, propertyType));
        if (this.CanFlushImmediately())
        {
            this.ProcessBufferedCommands();
        }
    }


    void IUndoManager.VisibilityChanged(bool isVisible)
    {
        // This command and the ones below carry no item or order, only the values passed in.
        this._commandBuffer.Add(new VisibilityFlag(isVisible));
        if (this.CanFlushImmediately())
        {
            this.ProcessBufferedCommands();
        }
    }


    void IUndoManager.AddVisitable(int index, string text)
    {
        this._commandBuffer.Add(new VisitableItem(index, text));
        if (this.CanFlushImmediately())
        {
            this.ProcessBufferedCommands();
        }
    }


    void IUndoManager.WarningChanged(int index, string text)
    {
        this._commandBuffer.Add(new WarningChange(index, text));
        if (this.CanFlushImmediately())
        {
            this.ProcessBufferedCommands();
        }
    }


    void IUndoManager.AddVisitorTarget(int index, string text)
    {
        this._commandBuffer.Add(new VisitorTarget(index, text));
        if (this.CanFlushImmediately())
        {
            this.ProcessBufferedCommands();
        }
    }


    void IUndoManager.AddLabeledNode(int index, string label, string text)
    {
        this._commandBuffer.Add(new LabeledNode(index, label, text));
        if (this.CanFlushImmediately())
        {
            this.ProcessBufferedCommands();
        }
    }


    /// <summary>
    /// Forwarded to the throttle with no buffering and no flag check.
    /// </summary>
    void IUndoManager.Record(Func<Func<object>> action)
    {
        this._throttle.Record(action);
    }


    IDisposable IUndoManager.SuspendUndoRedo()
    {
        return this._throttle.Suspend();
    }


    // buffers commands during a larger action
    private IDisposable DeferDocumentChanges(bool deferCommands)
    {
        // A closed flag means an outer scope is active and its disposal will flush. The nested
        // caller therefore gets a no-op handle and does not start a throttle batch of its own.
        if (this._isApplyingCommands.IsClosed())
        {
            // reentrancy detected -- subsequent commands just use the existing buffer and skip the call to EndDeferring at the end
            return DisposableAction.Empty();
        }

        // there is no current reentrancy -- start buffering commands
        this._isApplyingCommands.Close();

        IDisposable throttleHandle = null;
        if (deferCommands)
        {
            // With true, changes made during the scope are grouped into one throttle batch; Undo
            // and Redo pass false to avoid this.
            throttleHandle = this._throttle.BeginBatch();
        }

        // begin deferring
        return DisposableAction.Create(() =>
        {
            // The finally block reopens the flag and ends the batch even if publishing throws, so
            // a failed flush cannot leave later changes deferred forever.
            try
            {
                this.ProcessBufferedCommands();
            }
            finally
            {
                this._isApplyingCommands.Open();
                throttleHandle?.Dispose();
            }
        });
    }


    // processes commands that were buffered in a larger action
    private void ProcessBufferedCommands()
    {
        // An empty buffer publishes nothing, so a scope that recorded no changes emits no list.
        if (this._commandBuffer.Any())
        {
            // snapshot the current buffer and clear it
            var commands = this._commandBuffer.ToList();
            // The buffer is cleared before OnNext because Subject observers run synchronously
            // inside it and may record more changes. Those changes must land in the emptied
            // buffer, not in the list being published.
            this._commandBuffer.Clear();

            // broadcast the buffered commands
            this._commandsPipe.OnNext(commands);
        }

        // error if we have buffered commands (probably due to reentrancy)
        if (this._commandBuffer.Any())
        {
            // gather the command descriptions for the error message
            var description = String.Empty;
            // Reaching here means subscribers recorded changes while the flag was closed, which
            // happens on the scope-end path. With the flag open, a nested call would have flushed
            // them already. One visitor is reused, and each description is read right after that
            // command accepts it.
            var visitor = new DescriptionVisitor();
            foreach (var c in this._commandBuffer)
            {
                c.Accept(visitor);
                // Descriptions are joined with a resolved separator. The buffer is not cleared
                // before throwing, so these commands stay pending for the next flush.
                description = description + StringResolver.ResolveString(-1973090293) + visitor.GetDescription();
            }

            // throw exception
            throw new InvalidOperationException(StringResolver.ResolveString(-1973093728) + description);
        }
    }
}
