namespace DorveTo.Core.Common.Domain.MessageBox
{
    /// <summary>The buttons a message box offers.</summary>
    public enum PopupMessageBoxButton
    {
        Ok,
        OkCancel,
        YesNo,
        YesNoCancel
    }
}
