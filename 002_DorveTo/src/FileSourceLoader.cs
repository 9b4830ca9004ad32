/*
 * Imports a file through OGR. If the data source cannot be opened, it returns an empty item list
 * with the open message. Otherwise OgrFeatureReader.ReadLayers reads the layers using the caller's
 * coordinate-system resolver.
 */
using System;
using System.Collections.Generic;
using OSGeo.OGR;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Toolkit.Validation;

internal sealed class FileSourceLoader : FileLoaderBase, ICoordinateSystemResolver
{
	public override ImportResult Import(string path, Func<string, int?, HorizontalCoordinateSystem> resolveCoordinateSystem)
	{
		ValidationMessage message;
		DataSource dataSource = OgrFeatureReader.TryOpenDataSource(path, out message);

		if (dataSource == null)
		{
			return new ImportResult(new List<DrawableItem>(), message);
		}

		return OgrFeatureReader.ReadLayers(dataSource, resolveCoordinateSystem);
	}
}
