/*
 * Tracks a nullable pair of values read through GetAzimuth and GetElevation, holding a minimum and
 * a maximum respectively. ApplyStyle takes them from a terrain source's Z range and ApplyInput
 * from an elevation grid. ApplyLayout clears both, and ApplyInput also clears them when the
 * block's validated-file flag is false.
 */
using System;

using DorveTo.Core.Common.Domain.CoordinateSystem;

internal sealed class RangeAccumulator : RenderBase
{
	private readonly ICoordinateSystemFactory2 coordinateSystemFactory;

	private readonly HorizontalCoordinateSystem coordinateSystem;

	private Nullable<double> azimuth;

	private Nullable<double> elevation;

	public RangeAccumulator(ICoordinateSystemFactory2 factory, HorizontalCoordinateSystem coordinateSystem)
	{
		coordinateSystemFactory = factory;
		this.coordinateSystem = coordinateSystem;
	}

	public Nullable<double> GetAzimuth()
	{
		return azimuth;
	}

	private void SetAzimuth(Nullable<double> value)
	{
		azimuth = value;
	}

	public Nullable<double> GetElevation()
	{
		return elevation;
	}

	private void SetElevation(Nullable<double> value)
	{
		elevation = value;
	}

	public override void ApplyStyle(ITerrainSource source)
	{
		// The lower Z bound goes into azimuth and the upper into elevation.
		SetAzimuth(MeshExtensions.GetMinZ(source.GetTerrainSource()));
		SetElevation(MeshExtensions.GetMaxZ(source.GetTerrainSource()));
	}

	public override void ApplyLayout(IDocumentModel2 block)
	{
		SetAzimuth(null);
		SetElevation(null);
	}

	public override void ApplyInput(IScalableItem block)
	{
		if (block.GetValidatedFileFlag())
		{
			// The grid is disposed right after its minimum and maximum are read, so only those two
			// numbers outlive it. The block's Z offset is narrowed to float.
			using (IElevationGrid elevationGrid = coordinateSystemFactory.CreateCoordinateSystem(block.GetValidatedFileText(), CoordinateSystemFacade.WithEllipsoidalHeight(coordinateSystem), (float)block.GetOffsetZ()))
			{
				SetAzimuth(elevationGrid.GetMinimum2());
				SetElevation(elevationGrid.GetMaximum2());
			}
		}
		else
		{
			SetAzimuth(null);
			SetElevation(null);
		}
	}
}
