/// <summary>
/// The WPF layer's display texts.
/// </summary>
internal static class Text_WPF
{
    /// <summary>A colour pair as its two channels, {0} and {1} from 0 to 1.</summary>
    internal static string Color_Tostring => "Color ({0}, {1})";
}
