/// <summary>
/// Event delegate taking a sender and BeforeNavigateEventArgs, returning nothing.
/// </summary>
internal delegate void ItemChangedHandler(object sender, BeforeNavigateEventArgs e);
