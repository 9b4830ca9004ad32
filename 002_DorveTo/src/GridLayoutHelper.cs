using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Places an element in a grid cell, the column given before the row.
/// </summary>
internal static class GridLayoutHelper
{
    public static void AddChild(Grid grid, UIElement child, int column, int row)
    {
        Grid.SetColumn(child, column);
        Grid.SetRow(child, row);
        grid.Children.Add(child);
    }
}
