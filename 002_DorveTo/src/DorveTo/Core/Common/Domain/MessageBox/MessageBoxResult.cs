namespace DorveTo.Core.Common.Domain.MessageBox
{
    /// <summary>The button a user closed a message box with; Cancel when it was closed otherwise.</summary>
    public enum MessageBoxResult
    {
        Cancel,
        Ok,
        Yes,
        No
    }
}
