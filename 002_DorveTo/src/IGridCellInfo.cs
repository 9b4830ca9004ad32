/// <summary>
/// Gives the position and span of a grid cell by row and column, plus a byte style code for a given
/// color.
/// </summary>
interface IGridCellInfo {
    int GetRowIndex();
    int GetColumnIndex();
    int GetRowSpan();
    int GetColumnSpan();
    byte GetCellStyle(ColorValue color);
}
