/// <summary>
/// Two static readonly Brush2 values, assignable only during type initialization.
/// </summary>
internal static class ThemePalette
{
    public static readonly Brush2 PrimaryBrush;

    public static readonly Brush2 SecondaryBrush;
}
