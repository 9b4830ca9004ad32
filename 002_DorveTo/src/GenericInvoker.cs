/*
 * Groups several small services: a registry mapping, a KML exporter, a point feature, a named
 * color, a legacy settings copier and an app version provider. KmlExporter builds one SharpKml
 * document in memory. Each write call except WriteTitle creates a placemark, gives it a style
 * shared per color and files it under a folder created on first use. WriteTitle saves the whole
 * tree to a file, so it must come after every entry it should contain. Coordinates pass through
 * the measurement session's Convert before being written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PostSharp.Aspects;
using PostSharp.Aspects.Internals;
using PostSharp.Reflection;

internal static class GenericInvoker
{
  /// <summary>
  /// Adds a single mapping to the given registry, so requests for IGeometryTransformer resolve to
  /// BoundaryExtractor.
  /// </summary>
  public static void Dispatch(ITypeRegistry registry)
  {
    registry.RegisterMapping<IGeometryTransformer, BoundaryExtractor>();
  }
}

/// <summary>
/// State accumulates per instance: one document holds every entry written so far, and each
/// WriteTitle call saves all of them, including those already saved by an earlier call.
/// </summary>
internal sealed class KmlExporter : ILegendWriter
{
  private readonly IMeasurementSession session;
  private readonly SharpKml.Dom.Kml kml;
  /// <summary>
  /// Keyed by folder name with the default comparer, so names are matched case-sensitively and
  /// equal names share one Folder; a null folderName makes the lookup throw.
  /// </summary>
  private readonly IDictionary<string, SharpKml.Dom.Folder> folders;
  /// <summary>
  /// One Style per distinct color, relying on the Color type's equality to find repeats.
  /// </summary>
  private readonly IDictionary<DorveTo.Core.Common.Toolkit.Color.Color, SharpKml.Dom.Style> styles;

  public KmlExporter(IMeasurementSession session)
  {
    this.session = session;
    this.kml = new SharpKml.Dom.Kml();
    // The root feature must stay a Document, because GetDocument casts it back on every folder and
    // style addition.
    this.kml.Feature = (SharpKml.Dom.Feature) new SharpKml.Dom.Document();
    this.styles = (IDictionary<DorveTo.Core.Common.Toolkit.Color.Color, SharpKml.Dom.Style>) new Dictionary<DorveTo.Core.Common.Toolkit.Color.Color, SharpKml.Dom.Style>();
    this.folders = (IDictionary<string, SharpKml.Dom.Folder>) new Dictionary<string, SharpKml.Dom.Folder>();
  }

  private SharpKml.Dom.Document GetDocument()
  {
    return (SharpKml.Dom.Document) this.kml.Feature;
  }

  void ILegendWriter.WriteTitle(string path)
  {
    SharpKml.Engine.KmlFile kmlFile = SharpKml.Engine.KmlFile.Create((SharpKml.Dom.Element) this.kml, false);
    // File.Create replaces any existing file at the path, and the using block closes the stream
    // even if Save throws.
    using (FileStream fileStream = File.Create(path))
      kmlFile.Save((Stream) fileStream);
  }

  void ILegendWriter.WriteEntry(
    string name,
    Vector32 position,
    DorveTo.Core.Common.Toolkit.Color.Color color,
    string folderName)
  {
    SharpKml.Dom.Placemark placemark = new SharpKml.Dom.Placemark();
    ((SharpKml.Dom.Feature) placemark).Name = name;
    ((SharpKml.Dom.Feature) placemark).StyleUrl = this.GetStyleUrl(color);
    SharpKml.Dom.Point point = new SharpKml.Dom.Point();
    // The three-dimensional overload keeps the converted Z as altitude.
    point.Coordinate = this.ToVector(position);
    placemark.Geometry = (SharpKml.Dom.Geometry) point;
    this.AddToFolder(placemark, folderName);
  }

  void ILegendWriter.WriteItem(
    string name,
    ItemList line,
    DorveTo.Core.Common.Toolkit.Color.Color color,
    string folderName)
  {
    SharpKml.Dom.Placemark placemark = new SharpKml.Dom.Placemark();
    ((SharpKml.Dom.Feature) placemark).Name = name;
    ((SharpKml.Dom.Feature) placemark).StyleUrl = this.GetStyleUrl(color);
    SharpKml.Dom.LineString lineString = new SharpKml.Dom.LineString();
    // The line's points are used as given, with no closing point added.
    lineString.Coordinates = this.ToCoordinates(line);
    placemark.Geometry = (SharpKml.Dom.Geometry) lineString;
    this.AddToFolder(placemark, folderName);
  }

  void ILegendWriter.WriteShape(
    string name,
    ItemSequence shape,
    DorveTo.Core.Common.Toolkit.Color.Color color,
    string folderName)
  {
    SharpKml.Dom.Placemark placemark = new SharpKml.Dom.Placemark();
    ((SharpKml.Dom.Feature) placemark).Name = name;
    ((SharpKml.Dom.Feature) placemark).StyleUrl = this.GetStyleUrl(color);
    SharpKml.Dom.LinearRing linearRing = new SharpKml.Dom.LinearRing();
    // Passes through ToClosedRing, so the written ring ends where it starts.
    linearRing.Coordinates = this.ToCoordinates(shape);
    placemark.Geometry = (SharpKml.Dom.Geometry) linearRing;
    this.AddToFolder(placemark, folderName);
  }

  void ILegendWriter.WriteGeometry(
    string name,
    ReadOnlyPointList polygon,
    DorveTo.Core.Common.Toolkit.Color.Color color,
    string folderName)
  {
    SharpKml.Dom.Placemark placemark = new SharpKml.Dom.Placemark();
    ((SharpKml.Dom.Feature) placemark).Name = name;
    ((SharpKml.Dom.Feature) placemark).StyleUrl = this.GetStyleUrl(color);
    SharpKml.Dom.LinearRing linearRing = new SharpKml.Dom.LinearRing();
    linearRing.Coordinates = this.ToCoordinates(polygon);
    // The polygon is written as a LinearRing outline, not as a filled KML Polygon.
    placemark.Geometry = (SharpKml.Dom.Geometry) linearRing;
    this.AddToFolder(placemark, folderName);
  }

  void ILegendWriter.WriteSymbol(
    string name,
    Surface2 surface,
    DorveTo.Core.Common.Toolkit.Color.Color color,
    string folderName)
  {
    SharpKml.Dom.Placemark placemark = new SharpKml.Dom.Placemark();
    ((SharpKml.Dom.Feature) placemark).Name = name;
    ((SharpKml.Dom.Feature) placemark).StyleUrl = this.GetStyleUrl(color);
    SharpKml.Dom.MultipleGeometry multipleGeometry = new SharpKml.Dom.MultipleGeometry();
    // Each face triangle becomes its own closed ring inside one MultipleGeometry; a surface with
    // no faces yields an empty MultipleGeometry.
    foreach (Triangle triangle in MeshExtensions.GetFaceTriangles(surface))
    {
      SharpKml.Dom.LinearRing linearRing = new SharpKml.Dom.LinearRing();
      linearRing.Coordinates = this.ToCoordinates(TriangleGeometry.ToEnvelope(triangle));
      multipleGeometry.AddGeometry((SharpKml.Dom.Geometry) linearRing);
    }
    placemark.Geometry = (SharpKml.Dom.Geometry) multipleGeometry;
    this.AddToFolder(placemark, folderName);
  }

  /// <summary>
  /// The two-dimensional overload writes no altitude; it serves the polygon path.
  /// </summary>
  private SharpKml.Base.Vector ToVector(Point2D point)
  {
    Point2D converted = this.session.Convert(point);
    // SharpKml's Vector takes latitude first, so converted Y becomes latitude and X longitude: a
    // converted point X=10.5, Y=59.9 becomes latitude 59.9, longitude 10.5.
    return new SharpKml.Base.Vector(converted.Y, converted.X);
  }

  private SharpKml.Base.Vector ToVector(Vector32 vector)
  {
    Vector32 converted = this.session.Convert(vector);
    return new SharpKml.Base.Vector(converted.Y, converted.X, converted.Z);
  }

  private SharpKml.Dom.CoordinateCollection ToCoordinates(ItemList line)
  {
    // Vertices are converted one by one in list order; an empty list gives an empty collection.
    return new SharpKml.Dom.CoordinateCollection(System.Linq.Enumerable.Select<Vector32, SharpKml.Base.Vector>((IEnumerable<Vector32>) line, new Func<Vector32, SharpKml.Base.Vector>(this.ToVector)));
  }

  private SharpKml.Dom.CoordinateCollection ToCoordinates(ItemSequence shape)
  {
    ItemList ring = GeometryExtensions5.ToClosedRing(shape);
    return new SharpKml.Dom.CoordinateCollection(System.Linq.Enumerable.Select<Vector32, SharpKml.Base.Vector>((IEnumerable<Vector32>) ring, new Func<Vector32, SharpKml.Base.Vector>(this.ToVector)));
  }

  private SharpKml.Dom.CoordinateCollection ToCoordinates(ReadOnlyPointList polygon)
  {
    // ToClosedPolygon yields Point2D values, so this path uses the two-dimensional ToVector and
    // carries no altitude.
    ReadOnlyFrameList closedPolygon = GeometryExtensions5.ToClosedPolygon(polygon);
    return new SharpKml.Dom.CoordinateCollection(System.Linq.Enumerable.Select<Point2D, SharpKml.Base.Vector>((IEnumerable<Point2D>) closedPolygon, new Func<Point2D, SharpKml.Base.Vector>(this.ToVector)));
  }

  /// <summary>
  /// A folder is attached to the document only when its name first appears, so folder order in the
  /// output follows the order of first use.
  /// </summary>
  private void AddToFolder(SharpKml.Dom.Placemark placemark, string folderName)
  {
    if (!this.folders.ContainsKey(folderName))
    {
      SharpKml.Dom.Folder folder = new SharpKml.Dom.Folder();
      ((SharpKml.Dom.Feature) folder).Name = folderName;
      ((SharpKml.Dom.Container) this.GetDocument()).AddFeature((SharpKml.Dom.Feature) folder);
      this.folders.Add(folderName, folder);
    }
    ((SharpKml.Dom.Container) this.folders[folderName]).AddFeature((SharpKml.Dom.Feature) placemark);
  }

  /// <summary>
  /// Creates the style once per color, with the same color on its line and label styles; its Id is
  /// the color's hex text without its first character.
  /// </summary>
  private Uri GetStyleUrl(DorveTo.Core.Common.Toolkit.Color.Color color)
  {
    if (!this.styles.ContainsKey(color))
    {
      SharpKml.Dom.Style style = new SharpKml.Dom.Style();
      style.Line = new SharpKml.Dom.LineStyle();
      ((SharpKml.Dom.ColorStyle) style.Line).Color = new SharpKml.Base.Color32?(KmlColorConverter.ToColor32(color));
      style.Label = new SharpKml.Dom.LabelStyle();
      ((SharpKml.Dom.ColorStyle) style.Label).Color = new SharpKml.Base.Color32?(KmlColorConverter.ToColor32(color));
      ((SharpKml.Dom.KmlObject) style).Id = DorveTo.Core.Common.Facade.ColorFacade.ToHex(color).Substring(1);
      // Cached before being added to the document, so later calls with an equal color reuse this
      // style instead of adding a duplicate.
      this.styles.Add(color, style);
      ((SharpKml.Dom.Feature) this.GetDocument()).AddStyle((SharpKml.Dom.StyleSelector) style);
    }
    // Builds a relative Uri from a resolved prefix and the style Id, so the placemark refers to a
    // style inside this same document.
    return new Uri(StringResolver.ResolveString(-1973358845) + ((SharpKml.Dom.KmlObject) this.styles[color]).Id, UriKind.Relative);
  }
}

/// <summary>
/// A feature at a single location; its origin and its grid both come from that stored point.
/// </summary>
internal sealed class PointItem : StyledCoordinateSystem
{
  private readonly Point2D location;

  public PointItem(
    string name,
    int? index,
    string description,
    DorveTo.Core.Common.Domain.CoordinateSystem.CompoundCoordinateSystem coordinateSystem,
    DorveTo.Core.Common.Toolkit.Color.Color? color,
    DorveTo.Core.Common.Domain.Drawing.PointSymbolSize? symbolSize,
    Point2D location)
    : base(name, index, description, coordinateSystem, color, symbolSize)
  {
    this.location = location;
  }

  public Point2D GetLocation()
  {
    return this.location;
  }

  public override Point2D GetOrigin()
  {
    return this.GetLocation();
  }

  /// <summary>
  /// The grid is a degenerate rectangle whose two corners coincide: a location (3, 4) gives
  /// Rectangle2(3, 4, 3, 4).
  /// </summary>
  public override Rectangle2 GetGrid()
  {
    double x = this.GetLocation().X;
    double y = this.GetLocation().Y;
    return new Rectangle2(x, y, this.GetLocation().X, this.GetLocation().Y);
  }

  /// <summary>
  /// Double dispatch: the visitor receives this object through its point-specific method.
  /// </summary>
  protected override void ProcessCore(IFeatureVisitor visitor)
  {
    visitor.VisitPoint(this);
  }
}

/// <summary>
/// Immutable pairing of a display name with a color; both are fixed at construction.
/// </summary>
internal sealed class NamedColor
{
  private readonly string name;
  private readonly DorveTo.Core.Common.Toolkit.Color.Color color;

  public NamedColor(string name, DorveTo.Core.Common.Toolkit.Color.Color color)
  {
    this.name = name;
    this.color = color;
  }

  public string Name
  {
    get
    {
      return this.name;
    }
  }

  public DorveTo.Core.Common.Toolkit.Color.Color GetColor()
  {
    return this.color;
  }
}

internal static class SettingsMigrator
{
  /// <summary>
  /// Outside the Release runtime environment a resolved suffix is appended, so non-release runs
  /// read and write differently named files.
  /// </summary>
  internal static string GetSettingsFileName()
  {
    string str = StringResolver.ResolveString(-1973039221);
    if (DorveTo.Core.Common.Facade.RunTimeEnvironmentHelper.ActiveRuntimeEnvironmentType != DorveTo.Core.Common.Domain.RuntimeEnvironment.RuntimeEnvironmentType.Release)
      str += StringResolver.ResolveString(-1973038290);
    return str;
  }

  internal static string GetConfigFileName()
  {
    string str = StringResolver.ResolveString(-1973039195);
    if (DorveTo.Core.Common.Facade.RunTimeEnvironmentHelper.ActiveRuntimeEnvironmentType != DorveTo.Core.Common.Domain.RuntimeEnvironment.RuntimeEnvironmentType.Release)
      str += StringResolver.ResolveString(-1973038290);
    return str;
  }

  /// <summary>
  /// Maps three legacy source paths under the base folder to their current destinations and copies
  /// each file only when the destination is absent and the source exists, so existing files are
  /// never overwritten.
  /// </summary>
  public static void CopyLegacySettings()
  {
    Dictionary<string, string> dictionary = new Dictionary<string, string>()
    {
      {
        System.IO.Path.Combine(AppPaths.GetBaseFolder(), StringResolver.ResolveString(-1973028474), StringResolver.ResolveString(-1973039179), SettingsMigrator.GetConfigFileName()),
        PathProvider.GetConfigFilePath()
      },
      {
        System.IO.Path.Combine(AppPaths.GetBaseFolder(), StringResolver.ResolveString(-1973028474), StringResolver.ResolveString(-1973039175), SettingsMigrator.GetSettingsFileName()),
        PathProvider.GetSettingsFilePath()
      },
      {
        System.IO.Path.Combine(AppPaths.GetBaseFolder(), StringResolver.ResolveString(-1973028474), StringResolver.ResolveString(-1973039175), StringResolver.ResolveString(-1973028015)),
        DorveTo.Core.Common.Facade.SpecialSettingsHelper.SpecialSettingsFileNameFull
      }
    };
    foreach (KeyValuePair<string, string> current in dictionary)
    {
      string source = current.Key;
      string destination = current.Value;
      if (File.Exists(destination) || !File.Exists(source))
        continue;
      // File.Copy without overwrite throws if the destination appears between the check and the
      // copy; the empty catch absorbs that and any other copy error, so one failure does not stop
      // the remaining copies.
      try
      {
        File.Copy(source, destination);
      }
      catch (Exception)
      {
      }
    }
  }
}

internal sealed class AppVersionProvider : IAppVersionService
{
  private readonly IObservable<DorveTo.Core.Common.Domain.ProductVersion.AppVersion> appVersion;

  public AppVersionProvider(IAppVersionSource source)
  {
    // The observable is fetched once here; the source is not consulted again after construction.
    this.appVersion = source.ObserveAppVersion();
  }

  /// <summary>
  /// Wraps this instance with empty arguments and the shared binding, then lets the location
  /// aspect's OnGetValue produce the value. The binding's GetValue returns GetAppVersionCore, so
  /// unless the aspect substitutes something else the caller gets the observable stored at
  /// construction.
  /// </summary>
  IObservable<DorveTo.Core.Common.Domain.ProductVersion.AppVersion> IAppVersionService.ObserveAppVersion()
  {
    Arguments aspectArguments = Arguments.Empty;
    LocationInterceptionArgsImpl<IObservable<DorveTo.Core.Common.Domain.ProductVersion.AppVersion>> interceptionArgs = new LocationInterceptionArgsImpl<IObservable<DorveTo.Core.Common.Domain.ProductVersion.AppVersion>>((object) this, aspectArguments);
    interceptionArgs.TypedBinding = AppVersionProvider.AppVersionBinding.Binding;
    ResourceLookup.LocationAspect.OnGetValue((LocationInterceptionArgs) interceptionArgs);
    IObservable<DorveTo.Core.Common.Domain.ProductVersion.AppVersion> appVersionObservable = interceptionArgs.TypedValue;
    return appVersionObservable;
  }

  private IObservable<DorveTo.Core.Common.Domain.ProductVersion.AppVersion> GetAppVersionCore()
  {
    return this.appVersion;
  }

  [DebuggerAspectGeneratedCode]
  private sealed class AppVersionBinding : LocationBinding<IObservable<DorveTo.Core.Common.Domain.ProductVersion.AppVersion>>
  {
    /// <summary>
    /// One shared binding instance serves every AppVersionProvider.
    /// </summary>
    public static AppVersionProvider.AppVersionBinding Binding = new AppVersionProvider.AppVersionBinding();
    private static LocationInfo locationInfo;

    public override DeclarationIdentifier DeclarationIdentifier
    {
      get
      {
        return new DeclarationIdentifier(2892243694534656000L);
      }
    }

    public override LocationInfo LocationInfo
    {
      get
      {
        return AppVersionProvider.AppVersionBinding.locationInfo;
      }
    }

    /// <summary>
    /// Casts the instance back to AppVersionProvider and reads its stored observable; the index and
    /// credentials are not used.
    /// </summary>
    public override IObservable<DorveTo.Core.Common.Domain.ProductVersion.AppVersion> GetValue(ref object instance, Arguments index, object instanceCredentials)
    {
      IObservable<DorveTo.Core.Common.Domain.ProductVersion.AppVersion> appVersionObservable = ((AppVersionProvider) instance).GetAppVersionCore();
      return appVersionObservable;
    }
  }
}
