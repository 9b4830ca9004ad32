/// <summary>
/// Checks ScreenCell values alone or against a Viewport, and maps an ItemIndex to a ScreenCell.
/// </summary>
internal interface ICoordinateConverter {
    bool MatchItem(ScreenCell cell, Viewport viewport);
    bool IsValid(ScreenCell cell);
    ScreenCell GetItemAt(ItemIndex index);
}
