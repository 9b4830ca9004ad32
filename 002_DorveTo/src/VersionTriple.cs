using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct VersionTriple
{
    private readonly int major;
    private readonly int minor;
    private readonly int patch;

    public VersionTriple(int a, int b, int c)
    {
        this.major = a;
        this.minor = b;
        this.patch = c;
    }

    public readonly int GetMajor() => major;
    public readonly int GetMinor() => minor;
    public readonly int GetPatch() => patch;

    public override string ToString()
    {
        return string.Format(StringResolver.ResolveString(-1973027776), GetMajor(), GetMinor(), GetPatch());
    }
}
