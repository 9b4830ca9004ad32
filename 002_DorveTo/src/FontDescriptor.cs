/// <summary>
/// The four-byte flags word that <see cref="NativeTextMetrics"/> lays out after its two leading
/// shorts, handed as is to the native pixel-format calls of mnp.cs. No caller names a flag.
/// </summary>
[System.Flags]
internal enum FontDescriptor : uint
{
}
