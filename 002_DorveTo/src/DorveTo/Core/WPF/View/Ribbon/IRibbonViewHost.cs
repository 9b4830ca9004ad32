namespace DorveTo.Core.WPF.View.Ribbon
{
    /// <summary>
    /// A ribbon view of one product tier, which the main view hosts above its content.
    /// </summary>
    public interface IRibbonViewHost
    {
    }
}
