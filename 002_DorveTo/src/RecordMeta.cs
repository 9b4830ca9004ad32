/// <summary>
/// Holds the caller's arrays directly; readonly fields keep the references, not the contents,
/// unchanged.
/// </summary>
internal sealed class RecordMeta {
    public readonly bool     IsEnabled;
    public readonly ulong[]  Ids;
    public readonly string[] Names;
    public readonly string[] Aliases;

    public RecordMeta(bool isEnabled, ulong[] ids, string[] names, string[] aliases) {
        IsEnabled = isEnabled;
        Ids       = ids;
        Names     = names;
        Aliases   = aliases;
    }
}
