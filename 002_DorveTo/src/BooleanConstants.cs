/// <summary>
/// The two boolean nodes; the writer tells true from false by which instance it is given.
/// </summary>
internal static class BooleanConstants
{
    public static readonly BoundValue True = new BoundValue(true, NodeKind.Boolean);

    public static readonly BoundValue False = new BoundValue(false, NodeKind.Boolean);
}
