/*
 * Builds a ChangeSet holding one QueryOptions per holder item, in item order. Items whose layer is
 * the default PointStatus get only their key and layer. Other items also get elevation and
 * boundary data from the two caller-supplied functions, and the code waits on those results
 * synchronously.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
[SuppressMessage("ReSharper", "PossibleInvalidOperationException")]
internal static class PointTableBuilder
{
    public static ChangeSet BuildPointTable(TemplateItemsHolder holder, Func<Rectangle2, int, float, float, Task<ElevationResult>> transform, Func<Rectangle2, int, Task<BlobContentBase>> transformBoundary, CancellationToken cancellationToken)
    {
        IList<QueryOptions> retval = new List<QueryOptions>();

        foreach (var request in holder.GetItems())
        {
            if (cancellationToken.IsCancellationRequested)
            {
                // Cancellation yields null rather than a partial ChangeSet, so callers must handle
                // a null result.
                return null;
            }

            QueryOptions entry;
            if (request.Layer() == default(PointStatus))
            {
                entry = new QueryOptions(request.Key, request.Layer(), null, null, null, null, null);
            }
            else
            {
                var bounds = request.Bounds();
                // If the level or either height is null, Value throws InvalidOperationException.
                int level = request.Level().Value;
                float minimumHeight = (float)request.MinimumHeight().Value;
                float maximumHeight = (float)request.MaximumHeight().Value;
                // Both tasks start before either Result is read, so they can overlap; Result then
                // blocks this thread until each one completes.
                var elevationTask = transform(bounds, level, minimumHeight, maximumHeight);
                var boundaryTask = transformBoundary(bounds, level);
                var elevation = elevationTask.Result;
                var boundary = boundaryTask.Result;
                entry = new QueryOptions(request.Key, request.Layer(), request.Origin(), request.Projection(), elevation, boundary, level);
            }
            retval.Add(entry);
        }

        return new ChangeSet(retval.ToList());
    }
}
