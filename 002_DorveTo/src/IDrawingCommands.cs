/// <summary>
/// The profile line overlay's commands: create the profile items, show the marker and measurement
/// at a position along the profile, fly the viewport along it, select and colour the profiles.
/// </summary>
internal interface IDrawingCommands {
    System.Threading.Tasks.Task CreateItems();
    System.Threading.Tasks.Task ShowMarker(double position);
    System.Threading.Tasks.Task ShowMeasurement(double position, double from, double to);
    System.Threading.Tasks.Task MoveSelection(double from, double to);
    System.Threading.Tasks.Task ClearOverlay();
    System.Threading.Tasks.Task SelectItem(int id);
    System.Threading.Tasks.Task SelectFirstItem();
    System.Threading.Tasks.Task SetItemColor(int index);
    System.Threading.Tasks.Task RemoveItem(int index);
    System.Threading.Tasks.Task SetColor(int index, DorveTo.Core.Common.Toolkit.Color.Color color);
}
