using System.Windows.Controls;

namespace DorveTo.Vs.WPF.View.ProjectContent
{
    /// <summary>
    /// The pin of a project item: the grid that holds the pin toggle and takes its clicks, so the
    /// list can tell a click on the pin from a click on the item.
    /// </summary>
    public class PinButton : Grid
    {
    }
}
