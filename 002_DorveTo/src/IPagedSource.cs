/*
 * Contract for paged measurement sources: observable rectangle counts, page lookup by point, and
 * item retrieval.
 */
using System;
using System.Collections.Generic;

internal interface IPagedSource
{
    IObservable<IReadOnlyList<Tuple<Rectangle2, int>>> ObserveCounts();
    Vector32 GetPage(Point2D point, int? pageSize);
    IMeasurementSource GetItemAt(int? page, int index);
    IMeasurementSource GetItem(ItemEntry entry);
}
