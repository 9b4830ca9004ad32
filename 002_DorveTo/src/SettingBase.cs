/// <summary>
/// The untyped base of a named setting (Setting&lt;T&gt;).
/// </summary>
internal abstract class SettingBase
{
}
