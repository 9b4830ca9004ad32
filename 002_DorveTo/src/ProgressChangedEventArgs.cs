/*
 * Event data for a progress update: an integer progress and a completion flag, set through the
 * constructor or internal setters and read through public getters.
 */
using System;

internal sealed class ProgressChangedEventArgs : EventArgs
{
    private int _progress;
    private bool _isCompleted;

    internal ProgressChangedEventArgs(int progress, bool isCompleted)
    {
        SetProgress(progress);
        SetIsCompleted(isCompleted);
    }

    public int GetProgress()
    {
        return _progress;
    }

    internal void SetProgress(int value)
    {
        _progress = value;
    }

    public bool GetIsCompleted()
    {
        return _isCompleted;
    }

    internal void SetIsCompleted(bool value)
    {
        _isCompleted = value;
    }
}
