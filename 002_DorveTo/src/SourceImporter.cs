/*
 * Imports drawable items from a location through OgrFeatureReader, handing the coordinate-system
 * factory on to the layer reader.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Toolkit.Validation;

internal sealed class SourceImporter : DataSourceBase, ICoordinateSystemResolver
{
    public override ImportResult Import(
        string location, Func<string, int?, HorizontalCoordinateSystem> coordinateSystemFactory)
    {
        var dataSource = OgrFeatureReader.TryOpenAlternateDataSource(location, out var errorMessage);
        // An open that fails still returns an ImportResult, with an empty item list and the
        // reader's error message, so the failure reaches the caller as a result and not as an
        // exception thrown here.
        if (dataSource == null)
        {
            return new ImportResult(new List<DrawableItem>(), errorMessage);
        }

        return OgrFeatureReader.ReadLayers(dataSource, coordinateSystemFactory);
    }
}
