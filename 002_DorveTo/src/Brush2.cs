/// <summary>
/// The pointer shape that the window host shows; CreateDefault gives the system's own arrow.
/// </summary>
internal sealed class Brush2
{
    private static readonly Brush2 Default = new Brush2();

    public static Brush2 CreateDefault()
    {
        return Default;
    }
}
