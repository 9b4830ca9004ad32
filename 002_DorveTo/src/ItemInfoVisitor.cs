/*
 * Builds the rows of name, value and dirty flag that describe one selected item, choosing the rows
 * by the item's runtime type through the Visit overloads inherited from ItemVisitor2. A caller
 * passes an item to one Visit overload, then reads the result with GetItemInfos and
 * GetNeedsRefresh; each Visit replaces both values, so they describe only the most recent item.
 * Lengths, areas and volumes are converted from the unit set implied by the horizontal coordinate
 * system to the target unit set before formatting. Volume-type items also look up stored cut and
 * fill records by the event stream's current index and can raise a dirty warning, depending on the
 * active category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.SelectionInfo;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

internal sealed class ItemInfoVisitor : ItemVisitor2
{
    private readonly ICoordinateSystemService _coordinateSystemService;
    private readonly IEventStreamProvider _eventStreamProvider;
    private readonly IListSelection _idService;
    private readonly IMaterialPalette _materialsRepo;
    private readonly ICoordinateSystemFactory2 _tinContainerSpatialFacade;
    private readonly IReadOnlyCollection<IFlagProvider2> _commitCollection;
    /// <summary>
    /// Set only in the constructor, from the default unit set of the horizontal coordinate system's
    /// measurement system. It stays null when that system or its measurement system is null, and
    /// then no unit conversion happens anywhere in this class.
    /// </summary>
    private readonly UnitSet? _sourceUnitSet;
    /// <summary>
    /// Display unit set. When null, values are formatted unconverted with an empty unit
    /// abbreviation, and the fallback number format is used.
    /// </summary>
    private readonly UnitSet? _targetUnitSet;
    private readonly HorizontalCoordinateSystem _horizontalCoordinateSystem;
    /// <summary>
    /// Only Volume, Stockpile and Inventory let the per-row dirty flags stay set and can turn the
    /// dirty warning on.
    /// </summary>
    private readonly LogCategory2 _activeCategory;

    /// <summary>
    /// Null until the first Visit call, and set back to null by the IPointSymbol branch that
    /// handles a commit collection with other than one element.
    /// </summary>
    private List<ItemInfoRecord> _itemInfoRecords;
    private bool _showDirtyWarning;

    public ItemInfoVisitor(ICoordinateSystemService coordinateSystemService,
        IEventStreamProvider eventStreamProvider,
        IListSelection idService,
        IMaterialPalette materialsRepo,
        ICoordinateSystemFactory2 tinContainerSpatialFacade,
        IReadOnlyCollection<IFlagProvider2> commitCollection,
        UnitSet? targetUnitSet,
        HorizontalCoordinateSystem horizontalCoordinateSystem,
        LogCategory2 activeCategory)
    {
        _coordinateSystemService = coordinateSystemService;
        _eventStreamProvider = eventStreamProvider;
        _idService = idService;
        _materialsRepo = materialsRepo;
        _tinContainerSpatialFacade = tinContainerSpatialFacade;
        _commitCollection = commitCollection;
        _targetUnitSet = targetUnitSet;
        _horizontalCoordinateSystem = horizontalCoordinateSystem;
        _activeCategory = activeCategory;

        // The null-conditional tolerates a null coordinate system; a null measurement system then
        // leaves _sourceUnitSet unset.
        var measurementSystem = _horizontalCoordinateSystem?.MeasurementSystem;

        if (measurementSystem != null)
        {
            _sourceUnitSet = MeasurementSystemFacade.GetDefaultUnitSet(measurementSystem.Value);
        }
    }

    /// <summary>
    /// Returns the stored list itself, not a copy, so Visit(AccountEvent) can append rows to it
    /// through this getter after SetSelectionInfo.
    /// </summary>
    public List<ItemInfoRecord> GetItemInfos()
    {
        return _itemInfoRecords;
    }

    private void SetSelectionInfo(List<ItemInfoRecord> value)
    {
        _itemInfoRecords = value;
    }

    /// <summary>
    /// True only after Visit(ICompositeItem) or Visit(IScopedItem) computes it so; every other
    /// Visit resets it to false.
    /// </summary>
    public bool GetNeedsRefresh()
    {
        return _showDirtyWarning;
    }

    private void SetShowDirtyWarning(bool value)
    {
        _showDirtyWarning = value;
    }

    public override void Visit(PointElement point)
    {
        // Each coordinate goes through GetDistanceString, so X, Y and Z are converted and labelled
        // as lengths like any other distance.
        SetSelectionInfo(new List<ItemInfoRecord>
        {
            new ItemInfoRecord(StringResources.Layer,
                _idService.GetNameAt(point.GetLayerId()), false),
            new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(point), false),
            new ItemInfoRecord(StringResources.Number, GetNumberString(point), false),
            new ItemInfoRecord(StringResolver.ResolveString(-1973331365),
                GetDistanceString(point.GetLocation().X), false),
            new ItemInfoRecord(StringResolver.ResolveString(-1973204360),
                GetDistanceString(point.GetLocation().Y), false),
            new ItemInfoRecord(StringResolver.ResolveString(-1973092050),
                GetDistanceString(point.GetLocation().Z), false)
        });

        SetShowDirtyWarning(false);
    }

    public override void Visit(IStyledItem styledItem)
    {
        var points = styledItem.GetStyle();
        // The 2D length is measured on the path returned by ToPath, while the 3D length is
        // measured on the raw style points.
        var length2d = GeometryExtensions4.GetLength(GeometryExtensions4.ToPath(points));
        var length3d = GeometryExtensions4.GetLength(points);
        var itemInfoRecords = new List<ItemInfoRecord>
        {
            new ItemInfoRecord(StringResources.Layer,
                _idService.GetNameAt(styledItem.GetLayerId()), false),
            new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(styledItem), false),
            new ItemInfoRecord(StringResources.Number, GetNumberString(styledItem), false),
            new ItemInfoRecord(ItemDisplayInfoResources.Length3DHeader,
                GetDistanceString(length3d), false),
            new ItemInfoRecord(ItemDisplayInfoResources.Length2DHeader,
                GetDistanceString(length2d), false)
        };

        // Azimuth and slope both start as text resolved from the same id, and they keep it unless
        // the style has exactly two points.
        var azimuthString = StringResolver.ResolveString(-1973303491);
        var slopeString = StringResolver.ResolveString(-1973303491);
        // A direction and grade are only defined here for a single segment; with any other point
        // count the default text is shown.
        if (points.Count == 2)
        {
            var horizontalAzimuth = GeometryHelper.GetAzimuth(points[0], points[1]).ToDegrees();
            // The tangent of the inclination is scaled by 100. For example, a tangent of 0.05
            // gives 5.
            var verticalAngle = GeometryHelper.GetInclination(points[0], points[1]).Tangent() * 100;
            azimuthString = GetAzimuthString(horizontalAzimuth);
            slopeString = GetSlopeString(verticalAngle);
        }

        itemInfoRecords.Add(new ItemInfoRecord(StringResources.Azimuth, azimuthString, false));
        itemInfoRecords.Add(new ItemInfoRecord(StringResources.Slope, slopeString, false));
        SetSelectionInfo(itemInfoRecords);

        SetShowDirtyWarning(false);
    }

    public override void Visit(IStrokeStyleProvider strokeStyleProvider)
    {
        var sequence = strokeStyleProvider.GetStrokeStyle();
        // The polygon from ToPolygon supplies both the 2D perimeter and the 2D area, while the 3D
        // perimeter uses the raw sequence.
        var perimeter2d = GeometryExtensions5.GetPerimeter(GeometryExtensions5.ToPolygon(sequence));
        var perimeter3d = GeometryExtensions5.GetPerimeter(sequence);
        var area2d = GeometryExtensions5.ComputeArea(GeometryExtensions5.ToPolygon(sequence));
        SetSelectionInfo(new List<ItemInfoRecord>
        {
            new ItemInfoRecord(StringResources.Layer,
                _idService.GetNameAt(strokeStyleProvider.GetLayerId()), false),
            new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(strokeStyleProvider), false),
            new ItemInfoRecord(StringResources.Number, GetNumberString(strokeStyleProvider), false),
            new ItemInfoRecord(ItemDisplayInfoResources.Perimeter3DHeader,
                GetDistanceString(perimeter3d), false),
            new ItemInfoRecord(ItemDisplayInfoResources.Perimete2DHeader,
                GetDistanceString(perimeter2d), false),
            new ItemInfoRecord(ItemDisplayInfoResources.Area2DHeader,
                GetAreaString(area2d), false)
        });

        SetShowDirtyWarning(false);
    }

    public override void Visit(IMarkerStyle markerStyle)
    {
        var tin = markerStyle.Tin;
        var area3d = MeshExtensions.ComputeArea3D(tin);
        // The 2D area is the sum of TriangleGeometry.Area over a TripleSet built from each face's
        // three vertices, each converted by GeometryHelper.ToVertex.
        var area2d = MeshExtensions.GetFaceTriangles(tin)
            .Select(triangle => new TripleSet(GeometryHelper.ToVertex(triangle.GetVertex0()),
                GeometryHelper.ToVertex(triangle.GetVertex1()),
                GeometryHelper.ToVertex(triangle.GetVertex2())))
            .Select(tripleSet => TriangleGeometry.Area(tripleSet))
            .Sum();
        // Select is deferred, so the point sequence is enumerated once by Min and once more by
        // Max.
        var heights = tin.GetPoints().Select(p => p.Z);
        var minZ = heights.Min();
        var maxZ = heights.Max();
        SetSelectionInfo(new List<ItemInfoRecord>
        {
            new ItemInfoRecord(StringResources.Layer,
                _idService.GetNameAt(markerStyle.GetLayerId()), false),
            new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(markerStyle), false),
            new ItemInfoRecord(StringResources.Number, GetNumberString(markerStyle), false),
            new ItemInfoRecord(ItemDisplayInfoResources.Area3DHeader, GetAreaString(area3d), false),
            new ItemInfoRecord(ItemDisplayInfoResources.Area2DHeader, GetAreaString(area2d), false),
            new ItemInfoRecord(ItemDisplayInfoResources.MinimumZHeader, GetDistanceString(minZ), false),
            new ItemInfoRecord(ItemDisplayInfoResources.MaximumZHeader, GetDistanceString(maxZ), false)
        });

        SetShowDirtyWarning(false);
    }

    public override void Visit(ITerrainSource terrainSource)
    {
        SetSelectionInfo(new List<ItemInfoRecord>
        {
            new ItemInfoRecord(StringResources.Layer,
                _idService.GetNameAt(terrainSource.GetLayerId()), false),
            new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(terrainSource), false),
            new ItemInfoRecord(StringResources.Number, GetNumberString(terrainSource), false),
            new ItemInfoRecord(ItemDisplayInfoResources.OrderHeader,
                terrainSource.GetReadOrder().ToString(), false)
        });

        SetShowDirtyWarning(false);
    }

    public override void Visit(IDocumentModel2 breakpoint)
    {
        // The tolerance value is formatted as a distance and shown under the OffsetZ label.
        var offsetZ = GetDistanceString(breakpoint.GetTolerance());
        SetSelectionInfo(new List<ItemInfoRecord>
        {
            new ItemInfoRecord(StringResources.Layer,
                _idService.GetNameAt(breakpoint.GetLayerId()), false),
            new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(breakpoint), false),
            new ItemInfoRecord(StringResources.Number, GetNumberString(breakpoint), false),
            new ItemInfoRecord(ItemDisplayInfoResources.OrderHeader,
                breakpoint.GetReadOrder().ToString(), false),
            new ItemInfoRecord(StringResources.OffsetZ, offsetZ, false)
        });
        SetShowDirtyWarning(false);
    }

    public override void Visit(IScalableItem pc)
    {
        List<ItemInfoRecord> itemInfoRecords;
        // Without a validated file, only the three common rows are shown and no report is created.
        if (pc.GetValidatedFileFlag())
        {
            // The report is disposed when the using block ends. The offset is narrowed to float
            // for the factory, while the displayed offset below uses the original value.
            using (var report = _tinContainerSpatialFacade.CreateCoordinateSystem(pc.GetValidatedFileText(),
                CoordinateSystemFacade.WithEllipsoidalHeight(_horizontalCoordinateSystem), (float)pc.GetOffsetZ()))
            {
                // All three values keep this default text when the factory returns null.
                var minHeightString = StringResolver.ResolveString(-1973157820);
                var maxHeightString = StringResolver.ResolveString(-1973157820);
                var detailString = StringResolver.ResolveString(-1973157820);
                if (report != null)
                {
                    // Detail is the smaller absolute value of the report's two bounds. For
                    // example, -0.5 and 0.25 give 0.25.
                    var detail = Math.Min(Math.Abs(report.GetMinimum()), Math.Abs(report.GetMaximum()));
                    var minHeight = report.GetMinimum2();
                    var maxHeight = report.GetMaximum2();

                    // Report values are converted from the report's unit into the source unit set
                    // only. GetDistanceString then converts source to target, so a chain such as
                    // feet to meters to target runs in two steps.
                    var distanceUnit = _coordinateSystemService.ParseUnitSet(report.GetUnitText());
                    // If the report's unit text does not parse, or there is no source unit set,
                    // the raw report values are formatted as they are.
                    if (distanceUnit != null && _sourceUnitSet != null)
                    {
                        var sourceUnit = distanceUnit.Value.LengthUnit;
                        detail = MeasurementSystemHelper.ConvertTo(sourceUnit,
                            _sourceUnitSet.Value.LengthUnit, detail);
                        minHeight = MeasurementSystemHelper.ConvertTo(sourceUnit,
                            _sourceUnitSet.Value.LengthUnit, minHeight);
                        maxHeight = MeasurementSystemHelper.ConvertTo(sourceUnit,
                            _sourceUnitSet.Value.LengthUnit, maxHeight);
                    }

                    minHeightString = GetDistanceString(minHeight);
                    maxHeightString = GetDistanceString(maxHeight);
                    detailString = GetDistanceString(detail);
                }

                // The offset is read again here unconverted, so it is treated as already being in
                // source units.
                var offsetZ = GetDistanceString(pc.GetOffsetZ());
                itemInfoRecords = new List<ItemInfoRecord>
                {
                    new ItemInfoRecord(StringResources.Layer,
                        _idService.GetNameAt(pc.GetLayerId()), false),
                    new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(pc), false),
                    new ItemInfoRecord(StringResources.Number, GetNumberString(pc), false),
                    new ItemInfoRecord(ItemDisplayInfoResources.OrderHeader,
                        pc.GetReadOrder().ToString(), false),
                    new ItemInfoRecord(StringResources.OffsetZ, offsetZ, false),
                    new ItemInfoRecord(ItemDisplayInfoResources.MinimumZHeader, minHeightString,
                        false),
                    new ItemInfoRecord(ItemDisplayInfoResources.MaximumZHeader, maxHeightString,
                        false),
                    new ItemInfoRecord(ItemDisplayInfoResources.TerrainDetailHeader,
                        detailString, false)
                };
            }
        }
        else
        {
            itemInfoRecords = new List<ItemInfoRecord>
            {
                new ItemInfoRecord(StringResources.Layer,
                    _idService.GetNameAt(pc.GetLayerId()), false),
                new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(pc), false),
                new ItemInfoRecord(StringResources.Number, GetNumberString(pc), false)
            };
        }

        SetSelectionInfo(itemInfoRecords);
        SetShowDirtyWarning(false);
    }

    public override void Visit(IColorLayer colorLayer)
    {
        List<ItemInfoRecord> itemInfoRecords;
        if (colorLayer.GetValidatedFileFlag())
        {
            // Same flow as the IScalableItem case, but through CreateCompoundCoordinateSystem with
            // no height offset, and only the detail value is reported.
            using (var report = _tinContainerSpatialFacade.CreateCompoundCoordinateSystem(colorLayer.GetValidatedFileText(),
                _horizontalCoordinateSystem))
            {
                var detailString = StringResolver.ResolveString(-1973157820);
                if (report != null)
                {
                    // Detail is the smaller absolute bound, as in the IScalableItem case. For
                    // example, -3 and 2 give 2.
                    var detail = Math.Min(Math.Abs(report.GetMinimum()), Math.Abs(report.GetMaximum()));
                    var unit = _coordinateSystemService.ParseUnitSet(report.GetUnitText());
                    double convertedDetail;
                    // Conversion targets the source unit set; GetDistanceString later converts
                    // source to target.
                    if (unit != null && _sourceUnitSet != null)
                    {
                        convertedDetail = MeasurementSystemHelper.ConvertTo(unit.Value.LengthUnit,
                            _sourceUnitSet.Value.LengthUnit, detail);
                    }
                    else
                    {
                        convertedDetail = detail;
                    }

                    detailString = GetDistanceString(convertedDetail);
                }

                itemInfoRecords = new List<ItemInfoRecord>
                {
                    new ItemInfoRecord(StringResources.Layer,
                        _idService.GetNameAt(colorLayer.GetLayerId()), false),
                    new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(colorLayer), false),
                    new ItemInfoRecord(StringResources.Number, GetNumberString(colorLayer), false),
                    new ItemInfoRecord(ItemDisplayInfoResources.OrderHeader,
                        colorLayer.GetReadOrder().ToString(), false),
                    new ItemInfoRecord(ItemDisplayInfoResources.TerrainDetailHeader, detailString, false)
                };
            }
        }
        else
        {
            itemInfoRecords = new List<ItemInfoRecord>
            {
                new ItemInfoRecord(StringResources.Layer,
                    _idService.GetNameAt(colorLayer.GetLayerId()), false),
                new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(colorLayer), false),
                new ItemInfoRecord(StringResources.Number, GetNumberString(colorLayer), false)
            };
        }

        SetSelectionInfo(itemInfoRecords);
        SetShowDirtyWarning(false);
    }

    public override void Visit(AccountEvent multiLine)
    {
        // The three common rows are stored first, and the switch below appends measurement rows to
        // the same list through GetItemInfos.
        SetSelectionInfo(new List<ItemInfoRecord>
        {
            new ItemInfoRecord(StringResources.Layer,
                _idService.GetNameAt(multiLine.GetLayerId()), false),
            new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(multiLine), false),
            new ItemInfoRecord(StringResources.Number, GetNumberString(multiLine), false)
        });

        // Height difference, slope and azimuth use only the first and last vertices, whatever lies
        // between them.
        var point1 = multiLine.Polyline3D[0];
        var point2 = multiLine.Polyline3D[multiLine.Polyline3D.Count - 1];

        // For example, end heights of 12.5 and 10.0 give dz = 2.5.
        var dz = Math.Abs(point1.Z - point2.Z);
        var verticalAngle = GeometryHelper.GetInclination(point1, point2).Tangent() * 100;

        // Both distances sum over all edges, so they follow the whole polyline rather than the
        // straight line between its ends.
        var edges = GeometryExtensions4.GetEdges(multiLine.Polyline3D);
        var distance2d = edges.Sum(edge => GeometryExtensions3.ProjectTo2D(edge).Length());
        var distance3d = edges.Sum(edge => edge.ComputeDistance());
        var horizontalAzimuth = GeometryHelper.GetAzimuth(point1, point2).ToDegrees();

        // All values above are computed for every kind; the switch only decides which of them
        // become rows.
        switch (multiLine.MeasurementType)
        {
            case MeasurementKind.Slope:
                GetItemInfos().Add(new ItemInfoRecord(StringResources.Slope,
                    GetSlopeString(verticalAngle), false));
                GetItemInfos().Add(new ItemInfoRecord(ItemDisplayInfoResources.HeightHeader,
                    GetDistanceString(dz), false));
                GetItemInfos().Add(new ItemInfoRecord(ItemDisplayInfoResources.Distance2DHeader,
                    GetDistanceString(distance2d), false));
                break;
            case MeasurementKind.Distance:
                GetItemInfos().Add(new ItemInfoRecord(ItemDisplayInfoResources.Distance3DHeader,
                    GetDistanceString(distance3d), false));
                GetItemInfos().Add(new ItemInfoRecord(ItemDisplayInfoResources.Distance2DHeader,
                    GetDistanceString(distance2d), false));
                GetItemInfos().Add(new ItemInfoRecord(StringResources.Slope,
                    GetSlopeString(verticalAngle), false));
                GetItemInfos().Add(new ItemInfoRecord(StringResources.Azimuth,
                    GetAzimuthString(horizontalAzimuth), false));
                break;
            case MeasurementKind.Height:
                GetItemInfos().Add(new ItemInfoRecord(ItemDisplayInfoResources.HeightHeader,
                    GetDistanceString(dz), false));
                break;
            default:
                // Any measurement kind other than Slope, Distance or Height throws, and the list
                // then keeps only the three common rows.
                throw new ArgumentOutOfRangeException();
        }

        SetShowDirtyWarning(false);
    }

    public override void Visit(PositionItem positionItem)
    {
        SetSelectionInfo(new List<ItemInfoRecord>
        {
            new ItemInfoRecord(StringResources.Layer,
                _idService.GetNameAt(positionItem.GetLayerId()), false),
            new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(positionItem), false),
            new ItemInfoRecord(StringResources.Number, GetNumberString(positionItem), false)
        });
        SetShowDirtyWarning(false);
    }

    public override void Visit(ICompositeItem surface)
    {
        var referenceName = GetReferenceString(surface);
        // Area and the stored record are found by GridFilterFactory, the record for the event
        // stream's current index.
        var area = GridFilterFactory.GetArea(surface);
        var index = _eventStreamProvider.GetIndex();
        var record = GridFilterFactory.FindRecord(surface, index);
        string cutString;
        string fillString;
        string netLabel;
        string netString;
        bool isDirty;
        // With no stored record, the volume texts use the default text and the rows are flagged
        // dirty.
        if (record == null)
        {
            cutString = StringResolver.ResolveString(-1973157820);
            fillString = StringResolver.ResolveString(-1973157820);
            netLabel = StringResources.Net_Fill;
            netString = StringResolver.ResolveString(-1973157820);
            isDirty = true;
        }
        else
        {
            // The record holds two values whose roles depend on which index the record was stored
            // from. If the record's first index is the current index, cut = Y and fill = X;
            // otherwise they swap. For example, with X=30, Y=50 and matching indexes, cut is 50
            // and fill is 30.
            var cut = record.GetY();
            var fill = record.GetX();
            if (record.GetFirstIndex() != index)
            {
                cut = record.GetX();
                fill = record.GetY();
            }

            // Net is fill minus cut. Its sign picks the label and its magnitude is shown: fill 30
            // and cut 50 give net -20, the NetCut label and a displayed 20.
            var net = fill - cut;
            var netMagnitude = Math.Abs(net);
            netLabel = net < 0 ? StringResources.NetCut : StringResources.Net_Fill;
            cutString = GetVolumeString(cut);
            fillString = GetVolumeString(fill);
            netString = GetVolumeString(netMagnitude);
            isDirty = record.IsDirty;
        }

        // Outside Volume, Stockpile and Inventory, rows are never flagged dirty, whatever the
        // record says.
        if (!(_activeCategory == LogCategory2.Volume || _activeCategory == LogCategory2.Stockpile ||
              _activeCategory == LogCategory2.Inventory))
        {
            isDirty = false;
        }

        // && binds tighter than ||, so this is true for Stockpile or Inventory whatever the
        // surface is, and true for Volume only when GetSurface() is non-null.
        var showDirtyWarning = surface.GetSurface() != null && _activeCategory == LogCategory2.Volume ||
                               _activeCategory == LogCategory2.Stockpile ||
                               _activeCategory == LogCategory2.Inventory;

        var itemInfoRecords = new List<ItemInfoRecord>
        {
            new ItemInfoRecord(StringResources.Layer,
                _idService.GetNameAt(surface.GetLayerId()), false),
            new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(surface), false),
            new ItemInfoRecord(StringResources.Number, GetNumberString(surface), false),
            new ItemInfoRecord(StringResources.Reference, referenceName, false),
            new ItemInfoRecord(netLabel, netString, isDirty),
            new ItemInfoRecord(GetVolumeNumberDisplayText(StringResources.Cut_VolumeContext),
                cutString, isDirty),
            new ItemInfoRecord(GetVolumeNumberDisplayText(StringResources.Fill_VolumeContext),
                fillString, isDirty),
            new ItemInfoRecord(ItemDisplayInfoResources.Area2DHeader,
                GetAreaString(area), false)
        };
        SetSelectionInfo(itemInfoRecords);
        SetShowDirtyWarning(showDirtyWarning);
    }

    public override void Visit(IScopedItem materialBoundary)
    {
        // This name from the material palette is appended to the value text below.
        var unitabstract = _materialsRepo.GetName();
        var area = GridFilterFactory.GetArea(materialBoundary);
        var material = _materialsRepo.GetMaterial(materialBoundary.GetOptionalIndex());
        var record = GridFilterFactory.FindRecord(materialBoundary, _eventStreamProvider.GetIndex());
        var tonnageString = StringResolver.ResolveString(-1973157820);
        var densityString = StringResolver.ResolveString(-1973157820);
        var pricedisplay = StringResolver.ResolveString(-1973157820);
        var volumedisplay = StringResolver.ResolveString(-1973157820);
        // Starts dirty so that a missing record shows the default texts flagged dirty, unless the
        // category check below clears the flag.
        var isDirty = true;
        if (record != null)
        {
            isDirty = record.IsDirty;
            // Volume is Y minus X, negated when the record was stored from another index. For
            // example, Y=120 and X=80 give 40, or -40 if the indexes differ.
            var volume = record.GetY() - record.GetX();
            if (record.GetFirstIndex() != _eventStreamProvider.GetIndex())
            {
                volume = -volume;
            }

            volumedisplay = GetVolumeString(volume);

            double mass;
            // With a source unit set, the volume is converted to mass in the source mass unit
            // using the material density.
            if (_sourceUnitSet != null)
            {
                var sourceUnit = _sourceUnitSet.Value;
                mass = MeasurementSystemHelper.ConvertToMass(sourceUnit.VolumeUnit, sourceUnit.DensityUnit,
                    volume, material.Density, sourceUnit.MassUnit);
                // With a target unit set too, mass and density are converted to target units and
                // labelled with target abbreviations; without one, they stay in source units with
                // source abbreviations.
                if (_targetUnitSet != null)
                {
                    var unitSet = _targetUnitSet.Value;
                    var targetMass = MeasurementSystemHelper.ConvertTo(sourceUnit.MassUnit, unitSet.MassUnit, mass);
                    tonnageString = GetDoublePrecisionString(targetMass) + StringResolver.ResolveString(-1973307195) +
                                    MeasurementSystemHelper.Abbreviation(unitSet.MassUnit);
                    var targetDensity = MeasurementSystemHelper.ConvertTo(sourceUnit.DensityUnit,
                        unitSet.DensityUnit, material.Density);
                    densityString = GetDoublePrecisionString(targetDensity) + StringResolver.ResolveString(-1973307195) +
                                    MeasurementSystemHelper.Abbreviation(unitSet.DensityUnit);
                }
                else
                {
                    tonnageString = GetDoublePrecisionString(mass) + StringResolver.ResolveString(-1973307195) +
                                    MeasurementSystemHelper.Abbreviation(sourceUnit.MassUnit);
                    densityString = GetDoublePrecisionString(material.Density) +
                                    StringResolver.ResolveString(-1973307195) +
                                    MeasurementSystemHelper.Abbreviation(sourceUnit.DensityUnit);
                }
            }
            else
            {
                // With no source unit set, mass is the plain product volume times density, and the
                // texts carry no unit abbreviation.
                mass = volume * material.Density;
                tonnageString = GetDoublePrecisionString(mass);
                densityString = GetDoublePrecisionString(material.Density);
            }

            // Value uses mass in source units, or the plain product, times the material price. It
            // is not converted to target mass units.
            var value = mass * material.Price;
            pricedisplay = GetDoublePrecisionString(value) + StringResolver.ResolveString(-1973307195) + unitabstract;
        }

        if (!(_activeCategory == LogCategory2.Volume || _activeCategory == LogCategory2.Stockpile ||
              _activeCategory == LogCategory2.Inventory))
        {
            isDirty = false;
        }

        // Same precedence as in the surface case: Stockpile or Inventory alone make this true,
        // while Volume also needs a reference state id.
        var showDirtyWarning = materialBoundary.GetReferenceStateId() != null &&
                               _activeCategory == LogCategory2.Volume ||
                               _activeCategory == LogCategory2.Stockpile ||
                               _activeCategory == LogCategory2.Inventory;
        var referenceName = GetReferenceString(materialBoundary);

        var itemInfoRecords = new List<ItemInfoRecord>
        {
            new ItemInfoRecord(StringResources.Layer,
                _idService.GetNameAt(materialBoundary.GetLayerId()), false),
            new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(materialBoundary), false),
            new ItemInfoRecord(StringResources.Number, GetNumberString(materialBoundary), false),
            new ItemInfoRecord(StringResources.Material, material.Name, false),
            new ItemInfoRecord(StringResources.Volume, volumedisplay, isDirty)
        };
        // Tonnage and density rows appear only for materials with density enabled, and the value
        // row only when price is also enabled.
        if (material.EnableDensity)
        {
            itemInfoRecords.Add(new ItemInfoRecord(StringResources.Tonnage, tonnageString, isDirty));
            itemInfoRecords.Add(new ItemInfoRecord(StringResources.Density, densityString, false));

            if (material.EnablePrice)
            {
                itemInfoRecords.Add(new ItemInfoRecord(StringResources.Value, pricedisplay, isDirty));
            }
        }

        itemInfoRecords.Add(new ItemInfoRecord(ItemDisplayInfoResources.Area2DHeader,
            GetAreaString(area), false));
        itemInfoRecords.Add(new ItemInfoRecord(StringResources.Reference, referenceName, false));

        SetSelectionInfo(itemInfoRecords);
        SetShowDirtyWarning(showDirtyWarning);
    }

    public override void Visit(IPointSymbol intermediateContainer)
    {
        // Three cases: no commit collection shows a layer count, exactly one commit shows its
        // point, and any other count stores null as the result.
        if (_commitCollection == null)
        {
            SetSelectionInfo(new List<ItemInfoRecord>
            {
                new ItemInfoRecord(StringResources.Layer,
                    _idService.GetNameAt(intermediateContainer.GetLayerId()), false),
                new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(intermediateContainer),
                    false),
                new ItemInfoRecord(StringResources.Number, GetNumberString(intermediateContainer), false),
                new ItemInfoRecord(ItemDisplayInfoResources.CountHeader,
                    intermediateContainer.GetLayers().Count.ToString(), false)
            });
        }
        else if (_commitCollection.Count == 1)
        {
            // This is a direct cast, so a first element that is not IPlottedItem throws
            // InvalidCastException. Its geometry's X, Y and Z are formatted as distances.
            var p = ((IPlottedItem)_commitCollection.First()).GetGeometry();
            SetSelectionInfo(new List<ItemInfoRecord>
            {
                new ItemInfoRecord(StringResources.Layer,
                    _idService.GetNameAt(intermediateContainer.GetLayerId()), false),
                new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(intermediateContainer),
                    false),
                new ItemInfoRecord(StringResources.Number, GetNumberString(intermediateContainer), false),
                new ItemInfoRecord(StringResolver.ResolveString(-1973331365),
                    GetDistanceString(p.X), false),
                new ItemInfoRecord(StringResolver.ResolveString(-1973204360),
                    GetDistanceString(p.Y), false),
                new ItemInfoRecord(StringResolver.ResolveString(-1973092050),
                    GetDistanceString(p.Z), false)
            });
        }
        else
        {
            // GetItemInfos returns null after this, so callers must handle a null list.
            SetSelectionInfo(null);
        }
        SetShowDirtyWarning(false);
    }

    public override void Visit(AreaResult waterline)
    {
        var itemInfoRecords = new List<ItemInfoRecord>
        {
            new ItemInfoRecord(StringResources.Layer,
                _idService.GetNameAt(waterline.GetLayerId()), false),
            new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(waterline), false),
            new ItemInfoRecord(StringResources.Number, GetNumberString(waterline), false),
            new ItemInfoRecord(StringResources.WaterLevel,
                GetDistanceString(waterline.GetWaterLevel()), false)
        };
        SetSelectionInfo(itemInfoRecords);
        SetShowDirtyWarning(false);
    }

    public override void Visit(IStyledLayer styledLayer)
    {
        // The value from GetLayerKind is measured with GetLength and shown only as a 2D length.
        var length = GeometryExtensions4.GetLength(styledLayer.GetLayerKind());
        var itemInfoRecords = new List<ItemInfoRecord>
        {
            new ItemInfoRecord(StringResources.Layer,
                _idService.GetNameAt(styledLayer.GetLayerId()), false),
            new ItemInfoRecord(StringResources.Descriptor, GetDescriptorString(styledLayer), false),
            new ItemInfoRecord(StringResources.Number, GetNumberString(styledLayer), false),
            new ItemInfoRecord(ItemDisplayInfoResources.Length2DHeader, GetDistanceString(length), false)
        };
        SetSelectionInfo(itemInfoRecords);
        SetShowDirtyWarning(false);
    }

    private static string GetVolumeNumberDisplayText(string text)
    {
        // Prepends a fixed resolved string to the given label text.
        var volumeNumber = StringResolver.ResolveString(-1973157814);
        return volumeNumber + text;
    }

    private static string GetDescriptorString(IPropertyProvider item)
    {
        var name = item.GetName();
        // An empty or null name is shown as the same resolved default text used for a missing
        // order number.
        if (string.IsNullOrEmpty(name))
        {
            return StringResolver.ResolveString(-1973303491);
        }
        return item.GetName();
    }

    private static string GetNumberString(IPropertyProvider item)
    {
        // Items without an order show the same default text as an unnamed descriptor.
        if (item.GetOrder().HasValue)
        {
            return item.GetOrder().Value.ToString();
        }
        return StringResolver.ResolveString(-1973303491);
    }

    private static string GetAzimuthString(double d)
    {
        // Uses the fixed resolved format and suffix, never the target unit set's NumberFormat.
        return d.ToString(StringResolver.ResolveString(-1973035297)) + StringResolver.ResolveString(-1973157807);
    }

    private string GetDoublePrecisionString(double d)
    {
        // The target unit set's format is used when one is set and its NumberFormat is non-null;
        // otherwise the fixed resolved format is used. Every distance, area, volume, mass, density
        // and value text is formatted through here.
        var format = _targetUnitSet?.NumberFormat ?? StringResolver.ResolveString(-1973035297);
        return d.ToString(format);
    }

    private string GetDistanceString(double d)
    {
        double value;
        // Conversion needs both unit sets. If either is missing, the number passes through
        // unchanged, though a target set still supplies its format and abbreviation.
        if (_sourceUnitSet == null || _targetUnitSet == null)
        {
            value = d;
        }
        else
        {
            value = MeasurementSystemHelper.ConvertTo(_sourceUnitSet.Value.LengthUnit,
                _targetUnitSet.Value.LengthUnit, d);
        }

        var posvalue = GetDoublePrecisionString(value);
        var abbreviation = _targetUnitSet == null
            ? string.Empty
            : MeasurementSystemHelper.Abbreviation(_targetUnitSet.Value.LengthUnit);
        // The result is the number, then a resolved separator, then the abbreviation. With no
        // target unit set, it ends in the separator followed by an empty abbreviation.
        return posvalue + StringResolver.ResolveString(-1973307195) + abbreviation;
    }

    /// <summary>
    /// Same steps as GetDistanceString, but using the area units of both unit sets.
    /// </summary>
    private string GetAreaString(double d)
    {
        double value;
        if (_sourceUnitSet == null || _targetUnitSet == null)
        {
            value = d;
        }
        else
        {
            value = MeasurementSystemHelper.ConvertTo(_sourceUnitSet.Value.AreaUnit,
                _targetUnitSet.Value.AreaUnit, d);
        }

        var posvalue = GetDoublePrecisionString(value);
        var abbreviation = _targetUnitSet == null
            ? string.Empty
            : MeasurementSystemHelper.Abbreviation(_targetUnitSet.Value.AreaUnit);
        return posvalue + StringResolver.ResolveString(-1973307195) + abbreviation;
    }

    /// <summary>
    /// Same steps as GetDistanceString, but using the volume units of both unit sets. Cut, fill,
    /// net and material volume texts are formatted here.
    /// </summary>
    private string GetVolumeString(double d)
    {
        double value;
        if (_sourceUnitSet == null || _targetUnitSet == null)
        {
            value = d;
        }
        else
        {
            value = MeasurementSystemHelper.ConvertTo(_sourceUnitSet.Value.VolumeUnit,
                _targetUnitSet.Value.VolumeUnit, d);
        }

        var posvalue = GetDoublePrecisionString(value);
        var abbreviation = _targetUnitSet == null
            ? string.Empty
            : MeasurementSystemHelper.Abbreviation(_targetUnitSet.Value.VolumeUnit);
        return posvalue + StringResolver.ResolveString(-1973307195) + abbreviation;
    }

    private string GetSlopeString(double d)
    {
        // Slope values are already scaled by 100 by the callers; this only applies the fixed
        // format and a resolved suffix.
        return d.ToString(StringResolver.ResolveString(-1973035297)) + StringResolver.ResolveString(-1973157786);
    }

    private string GetReferenceString(HighlightFeature volumeOp)
    {
        var refId = volumeOp.GetReferenceStateId();
        // A missing reference id shows the unknown reference name; otherwise the name comes from
        // the event stream provider.
        var referenceName = refId == null
            ? VolumeOperationsResources.UnknownVolumeReferenceName
            : _eventStreamProvider.GetNameAt(refId.Value);
        // A surface, when present, overrides the name found above.
        if (volumeOp.GetSurface() != null)
        {
            var minZ = MeshExtensions.GetMinZ(volumeOp.GetSurface());
            var maxZ = MeshExtensions.GetMaxZ(volumeOp.GetSurface());
            // A surface whose minimum and maximum Z are exactly equal counts as a flat plane and
            // shows that elevation as a distance. For example, both at 100 gives the distance text
            // for 100. Any difference shows the generic Surface label.
            referenceName = minZ == maxZ
                ? GetDistanceString(minZ)
                : StringResources.Surface;
        }
        return referenceName;
    }
}
