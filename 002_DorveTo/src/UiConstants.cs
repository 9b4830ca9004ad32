/// <summary>
/// Resource keys of the theme's colours (View/Style/Theme/Theme.xaml).
/// </summary>
internal static class UiConstants
{
    public const string ForegroundColorKey = "ForegroundColor";

    public const string BackgroundColorKey = "BackgroundColor";
}
