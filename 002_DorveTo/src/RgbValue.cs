/// <summary>
/// Holds red, green and blue as int fields, with no range constraint in the struct.
/// </summary>
internal struct RgbValue
{
    public int Red;
    public int Green;
    public int Blue;
}
