/// <summary>
/// Returns a new ShapefileExporter, built from the given arguments, as an IDrawingWriter.
/// </summary>
internal sealed class ResultFactory : FileTask
{
    public IDrawingWriter CreateQuery(string path, ExportKind kind, string name)
    {
        return new ShapefileExporter(path, kind, name);
    }
}
