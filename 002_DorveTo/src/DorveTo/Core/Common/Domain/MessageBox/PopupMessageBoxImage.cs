namespace DorveTo.Core.Common.Domain.MessageBox
{
    /// <summary>The icon a message box shows beside its text.</summary>
    public enum PopupMessageBoxImage
    {
        None,
        Information,
        Question,
        Warning,
        Error
    }
}
