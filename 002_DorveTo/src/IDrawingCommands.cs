/// <summary>
/// Drawing commands that work by element index; undo and redo are kept by the implementation.
/// </summary>
internal interface IDrawingCommands {
    System.Threading.Tasks.Task DrawAsync();
    System.Threading.Tasks.Task SetScaleAsync(double scale);
    System.Threading.Tasks.Task SetOriginAsync(double x, double y, double z);
    System.Threading.Tasks.Task SetExtentAsync(double width, double height);
    System.Threading.Tasks.Task UndoAsync();
    System.Threading.Tasks.Task SelectAsync(int index);
    System.Threading.Tasks.Task RedoAsync();
    System.Threading.Tasks.Task DeleteAsync(int index);
    System.Threading.Tasks.Task HighlightAsync(int index);
    System.Threading.Tasks.Task SetColorAsync(int index, DorveTo.Core.Common.Toolkit.Color.Color color);
}
