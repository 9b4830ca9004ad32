namespace DorveTo.Core.Common.Domain.ToastNotification
{
    /// <summary>
    /// The kind of a toast message, which picks its icon.
    /// </summary>
    public enum ToastNotificationType
    {
        Success,
        Failure,
        Info
    }
}
