namespace DorveTo.Core.Common.Toolkit.Validation
{
    /// <summary>
    /// How severe a validation message is; a higher value is more severe.
    /// </summary>
    public enum Validationlevel
    {
        Info = 0,
        Warning = 1,
        Error = 2,
    }
}
