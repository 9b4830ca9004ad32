/// <summary>
/// Notifies with a sender, a property name and a value boxed as object.
/// </summary>
internal delegate void ValueChangedHandler(
    object sender,
    string propertyName,
    object value);
