/*
 * Scans point sources, merges nearby sources into surveys, and turns a survey into one or two
 * raster grid files. CreateInput reads one source once and records, per classification, a point
 * count and a 3D envelope, plus point counts per 50-unit cell; from these it picks the bounds and
 * an estimated resolution for a SurveyZone. ResolveInputs groups zones that share a coordinate
 * system and whose bounds overlap or lie near, giving one PointCloudSurvey per group. Validate
 * cuts the survey into tiles of up to 512 by 512 cells, fills them from every source file,
 * computes tile buffers on up to six tasks at once, writes them into the outputs, then runs a
 * sample pass and validates each file. Progress callbacks take a fraction of the whole job, and a
 * true return asks to cancel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Common.Toolkit.Validation;

internal sealed class SurveyMapBuilder
: IMeasurementValidator
{
  private readonly ICoordinateSystemService coordinateSystemService;

  private readonly IFileCleaner fileCleaner;

  private readonly IValidationRules validationRules;

  private readonly IItemLookup2 itemLookup;

  private readonly IBrowserInfo browserInfo;

  private readonly ICoordinateSystemFactory2 coordinateSystemFactory;

  /// <summary>
  /// Guards the counter below so that concurrent Validate calls each read and increment it as one
  /// step and so get different import indexes for their tile file names.
  /// </summary>
  private readonly object gridSplitByLevelImportDatCountLocker = new object();
  private int gridSplitByLevelImportDatCount;

  public SurveyMapBuilder(
    ICoordinateSystemService coordinateSystemService,
    IFileCleaner fileCleaner,
    IValidationRules validationRules,
    IItemLookup2 itemLookup,
    IBrowserInfo browserInfo,
    ICoordinateSystemFactory2 coordinateSystemFactory)
  {
    this.coordinateSystemService = coordinateSystemService;
    this.fileCleaner = fileCleaner;
    this.validationRules = validationRules;
    this.itemLookup = itemLookup;
    this.browserInfo = browserInfo;
    this.coordinateSystemFactory = coordinateSystemFactory;
  }

  /// <summary>
  /// Returns null both when it finishes and when it is cancelled. An empty or null file path turns
  /// that output off. Throws ArgumentException when coordinateSystem is null.
  /// </summary>
  ValidationMessage IMeasurementValidator.Validate(
    PointCloudSurvey points,
    string bathymetricGridFilePath,
    string topographicGridFilePath,
    HorizontalCoordinateSystem coordinateSystem,
    double? resolution,
    ISet<byte> qualities,
    bool createSplitByLevelGrids,
    Func<double, bool> progress)
  {
    if (coordinateSystem == null)
    {
      throw new ArgumentException(StringResolver.ResolveString(-1973056182));
    }

    // The weights split the progress range into phases. With a bathymetric path the weights are
    // 0.25, 0.35 and 0.35, which leaves 0.05 for loadWeight. Without one they are 0.4, 0.55 and 0,
    // which also leaves 0.05.
    var hasPrimaryOutput = !string.IsNullOrEmpty(bathymetricGridFilePath);
    var generateTopographicGrid = !string.IsNullOrEmpty(topographicGridFilePath);
    var topographicGridWeight = 0.25;
    var bathymetricGridWeight = 0.35;
    var rasterizedCloudsWeight = 0.35;
    if (!hasPrimaryOutput)
    {
      topographicGridWeight = 0.4;
      bathymetricGridWeight = 0.55;
      rasterizedCloudsWeight = 0.0;
    }

    var loadWeight = 1.0 - topographicGridWeight - bathymetricGridWeight - rasterizedCloudsWeight;

    // The phase start points are running sums of the weights. With both outputs: tile filling
    // takes 0 to 0.25, writing chunks 0.25 to 0.6, the sample pass 0.6 to 0.95, and file
    // validation 0.95 to 1.
    var topographicGridWeightStart = topographicGridWeight;
    var rasterizedCloudsWeightStart = topographicGridWeightStart + bathymetricGridWeight;
    var bathymetricGridWeightStart = rasterizedCloudsWeightStart + rasterizedCloudsWeight;

    if (!resolution.HasValue)
    {
      // With no resolution given, the average of the survey's coordinate values is taken and
      // raised by 10%. For example, an average of 2.0 gives 2.2.
      resolution = points.GetCoordinates().Average() * 1.1;
    }

    // Only classes that have points go into the bounds, and classes 7 and 18 are left out.
    var bounds = GeometryExtensions.UnionAll(points.GetOriginsByClass()
      .Where(t => points.GetCountsByClass()[t.Key] > 0 && t.Key != 18 && t.Key != 7)
      .Select(t => t.Value)
      .ToArray());
    var bathGridBbox = GeometryExtensions.Footprint(bounds);
    // Cell counts are truncated. For example, a 1000-unit wide footprint at resolution 2.2 gives
    // 454 columns.
    var widthLng = (int)(bathGridBbox.GetWidth() / resolution.Value);
    var heightLat = (int)(bathGridBbox.GetHeight() / resolution.Value);
    var meshChunkSize = 512;

    // Maps the tile-filling progress, from 0 to 1, onto the first phase, 0 to
    // topographicGridWeight.
    Func<double, bool> splitByLevelProgressChangedCallback = value =>
      progress(value * topographicGridWeight);
    var splitByLevelImportDatCount = 0;
    lock (gridSplitByLevelImportDatCountLocker)
    {
      splitByLevelImportDatCount = gridSplitByLevelImportDatCount;
      ++gridSplitByLevelImportDatCount;
    }

    // The unit comes from the measurement system when one is set. Otherwise it is degrees for
    // geographic systems and meters for the rest. The tiles get this unit, and the 20-meter
    // distance below is converted into it.
    var horizontalCoordinateSystemType =
      coordinateSystem.MeasurementSystem.HasValue
        ? MeasurementSystemFacade.DefaultLengthUnit(
          coordinateSystem.MeasurementSystem.Value)
        : coordinateSystem.Type == HorizontalCoordinateSystemType.Geographic
          ? LengthUnit.Degree
          : LengthUnit.Meter;

    // Tiles get an overlap of 2 cells. This call is outside the try below, so a cancellation while
    // tiles are being filled reaches the caller directly.
    var chunks = SplitToMeshChunks(
      points,
      hasPrimaryOutput,
      generateTopographicGrid,
      browserInfo.GetDescription(),
      heightLat,
      widthLng,
      bounds,
      horizontalCoordinateSystemType,
      meshChunkSize,
      2,
      qualities,
      splitByLevelProgressChangedCallback,
      splitByLevelImportDatCount);

    IProjectSession bathyBag = null;
    IImageWriter topoBag = null;
    if (hasPrimaryOutput)
    {
      bathyBag = coordinateSystemFactory.CreateProjection(
        widthLng,
        heightLat,
        coordinateSystem,
        -99999.0,
        bathymetricGridFilePath,
        bathGridBbox,
        false);
    }

    if (generateTopographicGrid)
    {
      topoBag = coordinateSystemFactory.CreateGeographicSystem(
        widthLng,
        heightLat,
        coordinateSystem,
        topographicGridFilePath,
        bathGridBbox,
        false);
    }

    try
    {
      var results = new List<Task<Tuple<IColorSurface, float[,], Color[,]>>>();
      var completedCount = 0;

      // Starts one task per chunk but keeps at most six pending. When six are pending, the list is
      // polled. Each finished result is written and removed, and the list is polled again every
      // 100 ms until at least one slot is free.
      for (var i = 0; i < chunks.Count; ++i)
      {
        var exitLoopRequired = false;
        if (results.Count >= 6)
        {
          exitLoopRequired = true;

          while (exitLoopRequired)
          {
            for (var j = 0; j < results.Count; ++j)
            {
              var r = results[j];

              if (r.IsFaulted)
              {
                if (r.Exception != null)
                {
                  // Task.Exception is an AggregateException, so the catch below does not take it.
                  // It goes to the caller after the finally block has disposed the chunks.
                  throw r.Exception;
                }
              }

              if (r.IsFaulted || !r.IsCompleted)
              {
                continue;
              }

              var res = r.Result;
              if (hasPrimaryOutput)
              {
                bathyBag?.WriteBlock(
                  res.Item1.GetWidth(),
                  res.Item1.GetHeight(),
                  res.Item1.GetStride(),
                  res.Item1.GetChannels(),
                  res.Item2);
              }

              if (generateTopographicGrid)
              {
                topoBag?.FillSheet(
                  res.Item1.GetWidth(),
                  res.Item1.GetHeight(),
                  res.Item1.GetStride(),
                  res.Item1.GetChannels(),
                  res.Item3);
              }

              // Moving j back after RemoveAt keeps the next task from being skipped.
              results.RemoveAt(j);
              j--;
              exitLoopRequired = false;
              completedCount++;
              // Example: with 10 chunks and 4 written, this reports 0.25 + 4 × 0.35 / 10 = 0.39. A
              // true return waits for the tasks still running before it cancels, so no task is
              // left touching a chunk that the finally block disposes.
              if (progress(topographicGridWeightStart +
                           (completedCount * bathymetricGridWeight) /
                           chunks.Count))
              {
                foreach (var t in results)
                {
                  t.Wait();
                }

                throw new OperationCanceledException();
              }
            }

            if (exitLoopRequired)
            {
              Thread.Sleep(100);
            }
          }
        }

        var chunk = chunks[i];

        // chunk is declared inside the loop, so each task captures its own tile. A task returns
        // the tile together with its two buffers, so the writer gets the width, height, stride and
        // channels from the same object.
        var currentResult =
          Task.Run<Tuple<IColorSurface, float[,], Color[,]>>(() =>
          {
            var buffers = chunk.ComputeBuffers(
              hasPrimaryOutput,
              generateTopographicGrid,
              createSplitByLevelGrids);
            return new Tuple<IColorSurface, float[,], Color[,]>(chunk, buffers.Item1, buffers.Item2);
          });
        results.Add(currentResult);
      }

      // Drains the remaining tasks in the order they were started. Result blocks until a task ends
      // and throws an AggregateException if it failed. The return value of progress is not checked
      // here.
      foreach (var r in results)
      {
        var res = r.Result;

        if (hasPrimaryOutput)
        {
          bathyBag?.WriteBlock(
            res.Item1.GetWidth(),
            res.Item1.GetHeight(),
            res.Item1.GetStride(),
            res.Item1.GetChannels(),
            res.Item2);
        }

        if (generateTopographicGrid)
        {
          topoBag?.FillSheet(
            res.Item1.GetWidth(),
            res.Item1.GetHeight(),
            res.Item1.GetStride(),
            res.Item1.GetChannels(),
            res.Item3);
        }

        completedCount++;
        progress(topographicGridWeightStart +
                 (completedCount * bathymetricGridWeight) /
                 chunks.Count);
      }
    }
    catch (OperationCanceledException)
    {
      if (hasPrimaryOutput)
      {
        bathyBag?.Dispose();
        File.Delete(bathymetricGridFilePath);
        fileCleaner.ReleaseFileName(bathymetricGridFilePath);
      }

      if (generateTopographicGrid)
      {
        topoBag?.Dispose();
        File.Delete(topographicGridFilePath);
        fileCleaner.ReleaseFileName(topographicGridFilePath);
      }

      return null;
    }
    finally
    {
      // Runs on success, on cancellation and on failure, so every tile is disposed once Validate
      // leaves the try block.
      foreach (var c in chunks)
      {
        c.Dispose();
      }
    }

    if (hasPrimaryOutput)
    {
      // Converts 20 meters into the grid unit and then into pixels. For example, in meters at
      // resolution 0.5 this gives 40 pixels.
      var spikePx = (int)(MeasurementSystemHelper.ConvertTo(
        LengthUnit.Meter,
        horizontalCoordinateSystemType,
        20) /
                          resolution.Value);

      Func<double, bool> spikeProgressChangedCallback =
        value => progress(rasterizedCloudsWeightStart + value * rasterizedCloudsWeight);
      bathyBag.ForEachSample(spikePx, spikeProgressChangedCallback);

      // Reports the end of the sample phase. Flush runs only when that report does not ask to
      // cancel, but the output is disposed in both cases.
      if (!spikeProgressChangedCallback(1))
      {
        bathyBag.Flush();
      }

      bathyBag.Dispose();
    }

    if (generateTopographicGrid)
    {
      topoBag.Dispose();
    }

    // When both files exist, each validation gets half of loadWeight. The bathymetric file reports
    // in 0.95 to 0.975 and the topographic file in 0.975 to 1.0.
    if (hasPrimaryOutput)
    {
      Func<double, bool> progressCallback = value =>
        progress(bathymetricGridWeightStart +
                 value * loadWeight);
      if (generateTopographicGrid)
      {
        progressCallback = value =>
          progress(
            bathymetricGridWeightStart +
            0.5 * value * loadWeight);
      }

      validationRules.ValidateValue(bathymetricGridFilePath, progressCallback);
    }

    if (generateTopographicGrid)
    {
      Func<double, bool> progressCallback = value =>
        progress(bathymetricGridWeightStart +
                 value * loadWeight);
      if (hasPrimaryOutput)
      {
        var offset = bathymetricGridWeightStart + 0.5 * loadWeight;
        progressCallback = value =>
          progress(
            offset +
            0.5 * value * loadWeight);
      }

      validationRules.ValidateValue(topographicGridFilePath, progressCallback);
    }

    progress(1);

    return null;
  }

  /// <summary>
  /// Reads the source once to the end. A null from ReadPoint stops the loop. The counter is still
  /// incremented for that final null read, so totalPointCount ends one above the number of points
  /// read.
  /// </summary>
  SurveyZone IMeasurementValidator.CreateInput(
    string sourceIndexPath,
    Action<double> progressChangedCallback)
  {
    var groupsDictionary =
      new Dictionary<byte, CellStats>();
    long totalPointCount = 0;
    var pointMap =
      new Dictionary<RenderRect, long>();
    var hasZ = false;
    long totalDatCount;
    string source;
    using (IDataReader reader = itemLookup.FindByName(sourceIndexPath))
    {
      var sinceLastProgress = 0;
      totalDatCount = reader.GetRecordId();
      var reading = true;
      hasZ = reader.HasZ();
      source = reader.GetRecordSource() ?? string.Empty;

      while (reading)
      {
        var point = reader.ReadPoint();

        if (point == null)
        {
          reading = false;
        }
        else
        {
          var quality = point.GetClassification();
          // A new CellStats starts with inverted extremes, so the first point of a class sets both
          // its minimum and its maximum.
          if (!groupsDictionary.ContainsKey(quality))
          {
            groupsDictionary.Add(quality,
              new CellStats(quality));
          }
          var group = groupsDictionary[quality];

          if (point.GetPosition().X < group.GetMinX())
          {
            group.SetMinX(point.GetPosition().X);
          }
          if (point.GetPosition().Y < group.GetMinY())
          {
            group.SetMinY(point.GetPosition().Y);
          }
          if (point.GetPosition().Z < group.GetMinZ())
          {
            group.SetMinZ(point.GetPosition().Z);
          }

          if (point.GetPosition().X > group.GetMaxX())
          {
            group.SetMaxX(point.GetPosition().X);
          }
          if (point.GetPosition().Y > group.GetMaxY())
          {
            group.SetMaxY(point.GetPosition().Y);
          }
          if (point.GetPosition().Z > group.GetMaxZ())
          {
            group.SetMaxZ(point.GetPosition().Z);
          }

          group.SetPointCount(group.GetPointCount() + 1);

          // Counts points per 50-unit cell. These counts drive both the bounds trimming and the
          // spacing estimate below.
          var cell = TileGrid.ToOctreeCell(point.GetPosition(), 50d);
          if (!pointMap.ContainsKey(cell))
          {
            pointMap.Add(cell, 1);
          }
          else
          {
            pointMap[cell]++;
          }
        }

        ++totalPointCount;
        ++sinceLastProgress;
        if (sinceLastProgress >= 10000)
        {
          sinceLastProgress = 0;
          // Progress is reported every 10,000 reads as a fraction of the reader's record count.
          // For example, 250,000 of 1,000,000 gives 0.25.
          var now = (double)totalPointCount / totalDatCount;
          progressChangedCallback(now);
        }
      }
    }

    // The dense-cell threshold is 90% of the mean number of points per occupied cell. For example,
    // 1,000,000 points in 400 cells gives a threshold of 2,250.
    var boundsChunkCount = (long)((double)totalPointCount / pointMap.Count * 0.9);

    var globalBounds = CreateGlobalBounds(groupsDictionary.Select(t => t.Value).ToList());
    // When the footprint passes CoordinateChecks.IsWithinBounds, the union of the class envelopes
    // is used as is. Otherwise the bounds are rebuilt from the dense cells, and the sparse cells
    // are added only through overlap with the result.
    var withinBounds = CoordinateChecks.IsWithinBounds(GeometryExtensions.Footprint(globalBounds));
    Envelope combinedBounds;
    if (withinBounds)
    {
      combinedBounds = globalBounds;
    }
    else
    {
      List<Envelope> bigBounds = new List<Envelope>();
      List<Envelope> smallBounds = new List<Envelope>();
      foreach (var point in pointMap)
      {
        // Each cell envelope is inflated by 1 before the overlap tests. Cells above the threshold
        // form the starting union.
        var cellBounds = GeometryExtensions.Inflate(TileGrid.ToBounds3D(point.Key, 50d), 1d);
        if (point.Value > boundsChunkCount)
        {
          bigBounds.Add(cellBounds);
        }
        else
        {
          smallBounds.Add(cellBounds);
        }
      }

      combinedBounds = GeometryExtensions.UnionAll(bigBounds.ToArray());
      var changed = true;
      // Repeats passes until one adds nothing. A sparse cell joins only once the growing envelope
      // reaches it, so groups of sparse cells cut off from the rest stay outside.
      while (changed && smallBounds.Count > 0)
      {
        changed = false;
        for (var i = 0; i < smallBounds.Count; ++i)
        {
          var next = smallBounds[i];

          if (!GeometryExtensions.Overlaps(combinedBounds, next))
          {
            continue;
          }

          combinedBounds = GeometryExtensions.UnionWith(combinedBounds, new[] { next });
          smallBounds.RemoveAt(i);
          --i;
          changed = true;
        }
      }
    }

    // A class whose envelope misses the combined bounds keeps its own envelope with a count of 0.
    // It then adds nothing to the point total used for the resolution.
    var groupBounds = new Dictionary<byte, Tuple<long, Envelope>>();
    foreach (var t in groupsDictionary)
    {
      var currentBoundary =
        new Envelope(t.Value.GetMinX(), t.Value.GetMinY(), t.Value.GetMinZ(),
          t.Value.GetMaxX(), t.Value.GetMaxY(), t.Value.GetMaxZ());
      var intersection = GeometryExtensions.Intersection(currentBoundary, combinedBounds);
      if (intersection != null)
      {
        groupBounds.Add(t.Key,
          new Tuple<long, Envelope>(t.Value.GetPointCount(), intersection));
      }
      else
      {
        groupBounds.Add(t.Key, new Tuple<long, Envelope>(0, currentBoundary));
      }
    }

    var spread = GeometryExtensions.Footprint(combinedBounds).GetArea();
    // The square root of area per point is the average spacing. For example, 10,000 square units
    // holding 2,500 points gives 2.
    var maxResolution = Math.Sqrt(spread /
                                  groupBounds.Values.Sum(x => x.Item1));

    double actualResolution;
    HorizontalCoordinateSystem sourceCoordinateSystem;
    if (withinBounds)
    {
      actualResolution = maxResolution;
      sourceCoordinateSystem = coordinateSystemService.GetDefaultHorizontalSystem();
    }
    else
    {
      // Within a 50 by 50 cell (2500 square units), sqrt(2500 / count) is the spacing. The sorted
      // list is read at its 20th percentile. For example, with 5 entries [0.5, 1, 2, 3, 4], index
      // (int)(5 × 0.2) = 1 gives 1.
      var distMap = GroupByTileIndex(pointMap)
        .Select(x => Math.Sqrt(2500d / x.Value))
        .ToList();

      distMap.Sort();

      var typicalSpread = distMap[(int)(distMap.Count * 0.2)];

      // The smaller of the overall spacing and the typical local spacing wins, and this branch
      // sets no coordinate system.
      actualResolution = Math.Min(maxResolution, typicalSpread);
      sourceCoordinateSystem = null;
    }

    return new SurveyZone(sourceIndexPath, groupBounds, actualResolution,
      hasZ, sourceCoordinateSystem, source);
  }

  /// <summary>
  /// Grows groups greedily. The first remaining zone is the seed, and each matching zone is folded
  /// in and removed. The scan then restarts at index 0, because the larger bounds may now reach a
  /// zone that was passed over earlier.
  /// </summary>
  IReadOnlyList<PointCloudSurvey> IMeasurementValidator.ResolveInputs(
    IEnumerable<SurveyZone> sources)
  {
    var unconsolidated =
      sources.ToList();
    var results = new List<PointCloudSurvey>();

    while (unconsolidated.Any())
    {
      var hasZ = false;
      var current = unconsolidated[0];
      unconsolidated.RemoveAt(0);
      var filenames = new List<string>
      {
        current.GetName()
      };
      // Per-class counts and envelopes are copied from the seed and then summed or unioned for
      // each merged zone. Classes seen only in later zones are added as they appear.
      var selectedQualities = current.GetBuckets()
        .ToDictionary(x => x.Key, x => x.Value.Item1);
      var selectedBounds = current.GetBuckets()
        .ToDictionary(x => x.Key, x => x.Value.Item2);
      var globalBounds = current.GetPoints();
      var totalPointCount = current.GetTotalCount();
      // The group name comes from the seed zone only, while filenames lists every merged zone.
      var consolidatedName = ProductSettings.TrimLeading(current.GetName());
      var currentCoordinateSystem = current.GetCoordinateSystem();
      if (current.GetIsActive())
      {
        hasZ = true;
      }

      var label = current.GetLabel();
      var centers = new List<double>
      {
        current.GetThreshold()
      };
      var coordinateSystem = coordinateSystemService.GetDefaultHorizontalSystem();
      for (var i = 0; i < unconsolidated.Count; ++i)
      {
        var next = unconsolidated[i];

        if (currentCoordinateSystem != next.GetCoordinateSystem())
        {
          continue;
        }

        var nextBounds = next.GetPoints();

        bool near;
        // Zones in the default system must have overlapping envelopes. Zones in any other system
        // need only have footprints within the tolerance margin of CheckBoundsNear.
        if (currentCoordinateSystem == coordinateSystem)
        {
          near = GeometryExtensions.Overlaps(globalBounds, nextBounds);
        }
        else
        {
          near = CheckBoundsNear(
            GeometryExtensions.Footprint(globalBounds),
            GeometryExtensions.Footprint(nextBounds),
            0.01);
        }

        if (!near)
        {
          continue;
        }

        var nextCount = next.GetTotalCount();
        centers.Add(next.GetThreshold());
        globalBounds = GeometryExtensions.UnionWith(globalBounds, new[] { nextBounds });
        totalPointCount += nextCount;
        filenames.Add(next.GetName());
        foreach (var s in next.GetBuckets())
        {
          if (selectedQualities.ContainsKey(s.Key))
          {
            selectedQualities[s.Key] += s.Value.Item1;
            selectedBounds[s.Key] =
              GeometryExtensions.UnionWith(selectedBounds[s.Key], new[] { s.Value.Item2 });
          }
          else
          {
            selectedQualities[s.Key] = s.Value.Item1;
            selectedBounds[s.Key] = s.Value.Item2;
          }
        }

        if (next.GetIsActive())
        {
          hasZ = true;
        }

        unconsolidated.RemoveAt(i);
        i = -1;
      }

      results.Add(new PointCloudSurvey(consolidatedName, currentCoordinateSystem, globalBounds,
        totalPointCount, centers, filenames, selectedQualities, selectedBounds, label, hasZ));
    }

    return results;
  }

  /// <summary>
  /// Takes the component-wise minimum and maximum over all groups. An empty list gives an inverted
  /// envelope, with double.MaxValue minimums and double.MinValue maximums.
  /// </summary>
  private static Envelope CreateGlobalBounds(List<CellStats> groups)
  {
    var minX = double.MaxValue;
    var maxX = double.MinValue;
    var minY = double.MaxValue;
    var maxY = double.MinValue;
    var minZ = double.MaxValue;
    var maxZ = double.MinValue;
    foreach (var group in groups)
    {
      if (group.GetMinX() < minX)
      {
        minX = group.GetMinX();
      }
      if (group.GetMinY() < minY)
      {
        minY = group.GetMinY();
      }
      if (group.GetMinZ() < minZ)
      {
        minZ = group.GetMinZ();
      }
      if (group.GetMaxX() > maxX)
      {
        maxX = group.GetMaxX();
      }
      if (group.GetMaxY() > maxY)
      {
        maxY = group.GetMaxY();
      }
      if (group.GetMaxZ() > maxZ)
      {
        maxZ = group.GetMaxZ();
      }
    }

    return new Envelope(minX, minY, minZ, maxX, maxY, maxZ);
  }

  /// <summary>
  /// Adds up the cell counts whose ToTileIndex keys are equal, so the cells sharing a key are
  /// measured as one unit.
  /// </summary>
  private static Dictionary<VersionTriple, long> GroupByTileIndex(IDictionary<RenderRect, long> pointMap)
  {
    var result = new Dictionary<VersionTriple, long>();
    foreach (var cell in pointMap)
    {
      var key = ToTileIndex(cell.Key);
      if (result.TryGetValue(key, out var count))
      {
        result[key] = count + cell.Value;
      }
      else
      {
        result.Add(key, cell.Value);
      }
    }

    return result;
  }

  private static bool CheckBoundsNear(Rectangle2 first, Rectangle2 second, double tolerance)
  {
    // The margin is half the sum of both widths and both heights, times the tolerance. For
    // example, 100×50 and 60×40 give (100 + 60 + 50 + 40) × 0.5 × 0.01 = 1.25 on each side of the
    // first rectangle.
    var margin = (first.GetWidth() + second.GetWidth() + first.GetHeight() + second.GetHeight()) * 0.5 * tolerance;
    return GeometryExtensions.Overlaps(
      new Rectangle2(first.GetMinX() - margin, first.GetMinY() - margin, first.GetMaxX() + margin, first.GetMaxY() + margin),
      second);
  }

  private static int CountTiles(int height, int width, int chunkSize)
  {
    // Adds one row and one column, so exact multiples are counted one too high. For example,
    // height 1024 and width 700 with chunk 512 give 3 × 2 = 6. The result bounds the tile-building
    // loop.
    var rows = height / chunkSize + 1;
    var columns = width / chunkSize + 1;
    return rows * columns;
  }

  /// <summary>
  /// Throws ArgumentException when neither output is asked for. With the primary only, points in
  /// qualities are skipped. With both, all points are kept and those in qualities are marked
  /// secondary. With the secondary only, every point is kept and none is marked.
  /// </summary>
  private static void RasterizePoints(
    IDataReader reader,
    IDictionary<VersionTriple, IColorSurface> tiles,
    Envelope bounds,
    int height,
    int width,
    int chunkSize,
    ISet<byte> qualities,
    bool generatePrimary,
    bool generateSecondary,
    Func<long, bool> progressChangedCallback)
  {
    if (!generatePrimary && !generateSecondary)
    {
      throw new ArgumentException(StringResolver.ResolveString(-1973056223));
    }

    var primaryOnly = generatePrimary && !generateSecondary;
    var both = generatePrimary & generateSecondary;
    reader.ResetReader();
    var reading = true;
    long readCount = 0;
    var sinceLastProgress = 0;
    double columnsPerUnit = width / bounds.GetWidth();
    double rowsPerUnit = height / bounds.GetHeight();
    while (reading)
    {
      var point = reader.ReadPoint();
      if (point != null)
      {
        var skip = false;
        var secondary = false;
        if (primaryOnly)
        {
          skip = qualities.Contains(point.GetClassification());
          secondary = false;
        }
        else if (both)
        {
          skip = false;
          secondary = qualities.Contains(point.GetClassification());
        }

        if (!skip && GeometryExtensions.ContainsPoint(bounds, point.GetPosition()))
        {
          var location = GeometryHelper.ToPoint2D(point.GetPosition());
          // Rows count downward from MaxY and columns rightward from MinX, then are divided by
          // chunkSize to find the tile. For example, with 2 columns per unit, X = 300 above MinX
          // gives cell 600 and tile column 1.
          var row = (int)((bounds.GetMaxY() - location.Y) * rowsPerUnit) / chunkSize;
          var column = (int)((location.X - bounds.GetMinX()) * columnsPerUnit) / chunkSize;
          if (tiles.TryGetValue(new VersionTriple(column, row, 0), out var tile))
          {
            var color = point.Color ?? Colors.Black;
            var z = (float)point.GetPosition().Z;
            tile.FillRegion(location, z, color, secondary);

            // A point within one tile scale of an edge is also written into the neighbouring tile,
            // including the diagonal one at a corner. This fills the padded overlap that each tile
            // carries.
            var nearLeft = location.X - tile.GetGrid().GetMinX() <= tile.GetScale();
            var nearRight = tile.GetGrid().GetMaxX() - location.X <= tile.GetScale();
            var nearBottom = location.Y - tile.GetGrid().GetMinY() <= tile.GetScale();
            var nearTop = tile.GetGrid().GetMaxY() - location.Y <= tile.GetScale();

            if (nearLeft)
            {
              FillNeighbor(tiles, column - 1, row, location, z, color, secondary);
            }
            if (nearRight)
            {
              FillNeighbor(tiles, column + 1, row, location, z, color, secondary);
            }
            if (nearTop)
            {
              FillNeighbor(tiles, column, row - 1, location, z, color, secondary);
            }
            if (nearBottom)
            {
              FillNeighbor(tiles, column, row + 1, location, z, color, secondary);
            }
            if (nearBottom & nearLeft)
            {
              FillNeighbor(tiles, column - 1, row + 1, location, z, color, secondary);
            }
            if (nearBottom & nearRight)
            {
              FillNeighbor(tiles, column + 1, row + 1, location, z, color, secondary);
            }
            if (nearTop & nearLeft)
            {
              FillNeighbor(tiles, column - 1, row - 1, location, z, color, secondary);
            }
            if (nearTop & nearRight)
            {
              FillNeighbor(tiles, column + 1, row - 1, location, z, color, secondary);
            }
          }
        }
      }
      else
      {
        reading = false;
      }

      readCount++;
      sinceLastProgress++;
      // Every 100,000 reads, the raw count of reads in this file is passed on. A true return
      // cancels with OperationCanceledException.
      if (sinceLastProgress == 100000)
      {
        if (progressChangedCallback(readCount))
        {
          throw new OperationCanceledException();
        }

        sinceLastProgress = 0;
      }
    }
  }

  private static void FillNeighbor(
    IDictionary<VersionTriple, IColorSurface> tiles,
    int column,
    int row,
    Point2D location,
    float z,
    Color color,
    bool secondary)
  {
    // A position with no tile, at the grid's outer edge, is ignored.
    if (tiles.TryGetValue(new VersionTriple(column, row, 0), out var neighbor))
    {
      neighbor.FillRegion(location, z, color, secondary);
    }
  }

  private List<IColorSurface> SplitToMeshChunks(
    PointCloudSurvey points,
    bool generatePrimary,
    bool generateSecondary,
    string directory,
    int height,
    int width,
    Envelope bounds,
    LengthUnit unit,
    int chunkSize,
    int overlap,
    ISet<byte> qualities,
    Func<double, bool> progressChangedCallback,
    int importIndex)
  {
    // The margin is the average cell size times overlap. For example, 1000×500 units over
    // 2000×1000 cells gives 0.5 × 2 = 1.0.
    var margin = (bounds.GetHeight() / height + bounds.GetWidth() / width) / 2d * overlap;
    var tiles = new Dictionary<VersionTriple, IColorSurface>();
    var row = 0;
    var column = 0;
    var tileCount = CountTiles(height, width, chunkSize);
    // Builds tiles one column at a time, walking down the rows before moving to the next column.
    // The last row and column are cut short by Math.Min. The loop breaks after the bottom-right
    // tile, and the tileCount guard stops it otherwise.
    while (tiles.Count <= tileCount)
    {
      var rowOffset = row * chunkSize;
      var columnOffset = column * chunkSize;
      var rowCount = Math.Min(chunkSize, height - rowOffset);
      var columnCount = Math.Min(chunkSize, width - columnOffset);
      var minX = bounds.GetMinX() + bounds.GetWidth() * ((double)columnOffset / width);
      var maxX = bounds.GetMinX() + bounds.GetWidth() * ((double)(columnOffset + columnCount) / width);
      var maxY = bounds.GetMaxY() - bounds.GetHeight() * ((double)rowOffset / height);
      var minY = bounds.GetMaxY() - bounds.GetHeight() * ((double)(rowOffset + rowCount) / height);
      var tileBounds = new Rectangle2(minX, minY, maxX, maxY);
      var paddedBounds = new Rectangle2(minX - margin, minY - margin, maxX + margin, maxY + margin);
      var key = new VersionTriple(column, row, 0);
      var primaryPath = Path.Combine(directory,
        string.Format(StringResolver.ResolveString(-1973055749), importIndex, column, row));
      var secondaryPath = string.Empty;
      var shadePath = string.Empty;
      // A secondary path exists only when a secondary output is asked for, and a shade path only
      // when both outputs are. The unused paths stay empty strings.
      if (generateSecondary)
      {
        secondaryPath = Path.Combine(directory,
          string.Format(StringResolver.ResolveString(-1973055851), importIndex, column, row));
        if (generatePrimary)
        {
          shadePath = Path.Combine(directory,
            string.Format(StringResolver.ResolveString(-1973055825), importIndex, column, row));
        }
      }

      tiles.Add(key, new PointDataRecorder(primaryPath, secondaryPath, shadePath, columnOffset, rowOffset,
        columnCount, rowCount, tileBounds, overlap, paddedBounds, unit));
      if (rowOffset + rowCount < height)
      {
        row++;
      }
      else
      {
        if (columnOffset + columnCount >= width)
        {
          break;
        }

        column++;
        row = 0;
      }
    }

    long processedCount = 0;
    // Progress is offset by the records of the files already read. The integer division rounds it
    // down to whole percents. For example, 345,678 of 1,000,000 points gives 34, and so 0.34.
    Func<long, bool> reportProgress = count =>
      progressChangedCallback((processedCount + count) * 100L / points.NumberOfPoints * 0.01);
    try
    {
      foreach (var path in points.GetTags())
      {
        using (IDataReader reader = itemLookup.FindByName(path))
        {
          var count = reader.GetRecordId();
          RasterizePoints(reader, tiles, bounds, height, width, chunkSize, qualities,
            generatePrimary, generateSecondary, reportProgress);
          processedCount += count;
        }
      }
    }
    catch
    {
      // On any failure, including cancellation, every tile built so far is disposed before the
      // exception is rethrown.
      foreach (var tile in tiles.Values)
      {
        tile.Dispose();
      }

      throw;
    }

    var result = tiles.Values.ToList();
    // Invalidate is called on every tile only after all source files have been read into them.
    foreach (var tile in result)
    {
      tile.Invalidate();
    }

    return result;
  }

  internal static VersionTriple ToTileIndex(RenderRect cell)
  {
    return new VersionTriple(cell.Left(), cell.Top(), cell.Height());
  }

  /// <summary>
  /// Holds the running point count and 3D extremes of one classification while CreateInput reads.
  /// </summary>
  private sealed class CellStats
  {
    private readonly byte id;
    private long pointCount;
    private double minX;
    private double maxX;
    private double minY;
    private double maxY;
    private double minZ;
    private double maxZ;

    /// <summary>
    /// Minimums start at double.MaxValue and maximums at double.MinValue, so the first comparison
    /// against any point replaces them.
    /// </summary>
    public CellStats(byte id)
    {
      SetMaxZ(double.MinValue);
      SetMinZ(double.MaxValue);
      SetMaxY(double.MinValue);
      SetMinY(double.MaxValue);
      SetMaxX(double.MinValue);
      SetMinX(double.MaxValue);
      SetPointCount(0L);
      this.id = id;
    }

    public byte GetId()
    {
      return id;
    }

    public long GetPointCount()
    {
      return pointCount;
    }

    public void SetPointCount(long value)
    {
      pointCount = value;
    }

    public double GetMinX()
    {
      return minX;
    }

    public void SetMinX(double value)
    {
      minX = value;
    }

    public double GetMaxX()
    {
      return maxX;
    }

    public void SetMaxX(double value)
    {
      maxX = value;
    }

    public double GetMinY()
    {
      return minY;
    }

    public void SetMinY(double value)
    {
      minY = value;
    }

    public double GetMaxY()
    {
      return maxY;
    }

    public void SetMaxY(double value)
    {
      maxY = value;
    }

    public double GetMinZ()
    {
      return minZ;
    }

    public void SetMinZ(double value)
    {
      minZ = value;
    }

    public double GetMaxZ()
    {
      return maxZ;
    }

    public void SetMaxZ(double value)
    {
      maxZ = value;
    }
  }
}
