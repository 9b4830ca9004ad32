/// <summary>
/// Two-component float vector with X and Y as public fields.
/// </summary>
internal struct Vector2F
{
    public float X;
    public float Y;
}
