/// <summary>
/// The kind of a HID element (IOHIDElementType) as IOKit reports it: an input or a collection of
/// further elements.
/// </summary>
internal enum ElementType
{
    InputMisc = 1,
    InputButton = 2,
    InputAxis = 3,
    Collection = 513
}
