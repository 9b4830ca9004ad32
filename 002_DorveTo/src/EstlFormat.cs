// Plain stand-in for EstlFormat, the file format whose two extensions FileBrowserService checks
// before it appends an extension (a trailing ".txt" is replaced for them). No file of this source
// names the format's extensions, and none of its save dialogs offers it, so the stand-in names none:
// both are null, no extension is taken for the format, and every other path of the check runs as
// written.
internal static class EstlFormat
{
    public static readonly string Ext = null;

    public static readonly string Ext2 = null;
}
