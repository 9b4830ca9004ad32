/*
 * Streams batches of rectangle-and-integer pairs, and returns a raster grid for an optional batch
 * index.
 */
using System;
using System.Collections.Generic;

internal interface IJobSource
{
    IObservable<IReadOnlyList<Tuple<Rectangle2, int>>> ObserveBatches();
    IRasterGrid GetBatch(int? index);
}
