/// <summary>
/// Delegate that takes one BackgroundJob and returns nothing.
/// </summary>
delegate void ItemHandler(BackgroundJob job);
