/// <summary>
/// Creates an IDrawingWriter from a path, an ExportKind and a name.
/// </summary>
internal interface FileTask
{
    IDrawingWriter CreateQuery(
        string path,
        ExportKind kind,
        string name);
}
