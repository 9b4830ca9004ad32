using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// The undo and redo history. Each step holds the reversals of the changes made together: those
/// recorded inside one batch, or recorded outside a batch within the timeout of each other.
/// </summary>
internal sealed class BatchThrottle
{
    private readonly long timeoutMilliseconds;

    private readonly Stopwatch clock = Stopwatch.StartNew();

    private readonly List<List<Func<Func<object>>>> undoSteps = new List<List<Func<Func<object>>>>();

    private readonly List<List<Func<object>>> redoSteps = new List<List<Func<object>>>();

    private List<Func<Func<object>>> openBatch;

    private int batchDepth;

    private int suspensions;

    /// <summary>
    /// When the last change outside a batch was recorded, or null if the next one starts a step.
    /// </summary>
    private long? lastRecordTime;

    public BatchThrottle(int timeoutMilliseconds)
    {
        this.timeoutMilliseconds = timeoutMilliseconds;
    }

    /// <summary>
    /// Opens a batch; batches nest, and the outermost one, when disposed, makes one undo step of
    /// all that was recorded in it.
    /// </summary>
    public IDisposable BeginBatch()
    {
        if (this.batchDepth++ == 0)
        {
            this.openBatch = new List<Func<Func<object>>>();
        }

        return DisposableAction.Create(this.EndBatch);
    }

    /// <summary>
    /// Until the handle is disposed, recorded changes are dropped; suspensions nest.
    /// </summary>
    public IDisposable Suspend()
    {
        this.suspensions++;
        return DisposableAction.Create(() => this.suspensions--);
    }

    public void Record(Func<Func<object>> undo)
    {
        if (this.suspensions > 0)
        {
            return;
        }

        this.redoSteps.Clear();
        if (this.batchDepth > 0)
        {
            this.openBatch.Add(undo);
            return;
        }

        var now = this.clock.ElapsedMilliseconds;
        if (this.lastRecordTime.HasValue && now - this.lastRecordTime.Value <= this.timeoutMilliseconds && this.undoSteps.Count > 0)
        {
            this.undoSteps[this.undoSteps.Count - 1].Add(undo);
        }
        else
        {
            this.undoSteps.Add(new List<Func<Func<object>>> { undo });
        }

        this.lastRecordTime = now;
    }

    /// <summary>
    /// Undoes the last step, last change first; does nothing when there is nothing to undo.
    /// </summary>
    public void Undo()
    {
        if (this.undoSteps.Count == 0)
        {
            return;
        }

        var step = this.undoSteps[this.undoSteps.Count - 1];
        this.undoSteps.RemoveAt(this.undoSteps.Count - 1);
        var redo = new List<Func<object>>();
        for (var i = step.Count - 1; i >= 0; i--)
        {
            redo.Add(step[i]());
        }

        this.redoSteps.Add(redo);
        this.lastRecordTime = null;
    }

    /// <summary>
    /// Redoes the last undone step, in the order its changes were first made.
    /// </summary>
    public void Redo()
    {
        if (this.redoSteps.Count == 0)
        {
            return;
        }

        var step = this.redoSteps[this.redoSteps.Count - 1];
        this.redoSteps.RemoveAt(this.redoSteps.Count - 1);
        var undo = new List<Func<Func<object>>>();
        for (var i = step.Count - 1; i >= 0; i--)
        {
            undo.Add((Func<Func<object>>)step[i]());
        }

        this.undoSteps.Add(undo);
        this.lastRecordTime = null;
    }

    public void Clear()
    {
        this.undoSteps.Clear();
        this.redoSteps.Clear();
        this.lastRecordTime = null;
    }

    private void EndBatch()
    {
        if (--this.batchDepth > 0)
        {
            return;
        }

        if (this.openBatch.Count > 0)
        {
            this.undoSteps.Add(this.openBatch);
        }

        this.openBatch = null;
        this.lastRecordTime = null;
    }
}
