/*
 * Builds an ExportedDocument by streaming a JsonReader through DocumentJsonWriter into an
 * in-memory string, with async and sync forms. Clone copies the document through its copy
 * constructor.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

internal sealed partial class ExportedDocument : DocumentBase
{
    public static async Task<ExportedDocument> ExportAsync(JsonReader source, CancellationToken cancellationToken)
    {
        // The writer's format provider is invariant, so formatting done through it does not change
        // with the thread culture. The text is read while both writers are still open.
        using (var r = new System.IO.StringWriter(CultureInfo.InvariantCulture))
        {
            using (var w = new DocumentJsonWriter(r))
            {
                await w.WriteAsync(source, cancellationToken).ConfigureAwait(false);
                return new ExportedDocument(r.ToString());
            }
        }
    }
    public static ExportedDocument Export(JsonReader source)
    {
        using (var r = new System.IO.StringWriter(CultureInfo.InvariantCulture))
        {
            using (var w = new DocumentJsonWriter(r))
            {
                w.Write(source);
                return new ExportedDocument(r.ToString());
            }
        }
    }
    internal override Item Clone()
    {
        return new ExportedDocument(this);
    }
}
