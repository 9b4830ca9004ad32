namespace DorveTo.Core.WPF.Common.Win32
{
    /// <summary>
    /// How a simple MAPI recipient receives the message.
    /// </summary>
    public enum RecipientClass
    {
        MAPI_TO = 1,
        MAPI_CC = 2,
        MAPI_BCC = 3,
    }
}
