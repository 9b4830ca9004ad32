/*
 * Imports drawable items from a KML file, or from a KMZ archive chosen by the file extension,
 * using SharpKml. Only a Document root is read. Its named Style elements are collected by id, and
 * its features are then walked recursively through folders. Each placemark takes its label and
 * line colors from a shared style matched by its style URL, or else from its first inline style
 * map. Its geometry becomes 2D items when any coordinate lacks an altitude, and 3D items
 * otherwise. Every item shares the default horizontal system with ellipsoidal height. Any failure
 * while opening or parsing yields an empty list and a validation message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharpKml.Base;
using SharpKml.Dom;
using SharpKml.Engine;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.Resources.L10N.Biz;

internal sealed class KmlFileImporter : IDrawingImporter, ICoordinateSystemResolver
{
	private readonly ICoordinateSystemService coordinateSystemService;

	public KmlFileImporter(ICoordinateSystemService coordinateSystemMapper)
	{
		coordinateSystemService = coordinateSystemMapper;
	}

	ImportResult ICoordinateSystemResolver.Import(string filePath, Func<string, int?, DorveTo.Core.Common.Domain.CoordinateSystem.HorizontalCoordinateSystem> generateNewHorizontal)
	{
		List<DrawableItem> list = new List<DrawableItem>();
		try
		{
			System.IO.FileStream fileStream;
			using (fileStream = System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
			{
				Parser parser = new Parser();
				// The path is lowered before the extension test; a KMZ archive is opened first and
				// its KML text parsed as a string.
				if (filePath.ToLower().EndsWith(StringResolver.ResolveString(-1973050857)))
				{
					string rootXml = KmzFile.Open(fileStream).ReadKml();
					parser.ParseString(rootXml, false);
				}
				else
				{
					parser.Parse(fileStream, false);
				}
				// A root that is not a Kml element leaves the list empty, and the result still
				// carries no message.
				Kml kml = parser.Root as Kml;
				if (kml != null)
				{
					list = ReadFeatures(kml);
				}
			}
		}
		catch (Exception exception)
		{
			ExceptionReporter.LogException(exception, false);
			// Exceptions are logged and swallowed here, so callers see a failure only through the
			// validation message and an empty list.
			return new ImportResult(new List<DrawableItem>(), new ValidationMessage(StringResolver.ResolveString(-1973044920), ImportExportResources.CannotOpenFileMessage, ImportExportResources.CannotOpenFile, string.Empty));
		}
		return new ImportResult(list, null);
	}

	private List<DrawableItem> ReadFeatures(Kml feature)
	{
		// A root feature other than a Document, such as a lone Placemark, produces no items.
		Document document = feature.Feature as Document;
		if (document != null)
		{
			return ReadFeatures(document);
		}
		return new List<DrawableItem>();
	}

	private List<DrawableItem> ReadFeatures(Document document)
	{
		// Only Style elements with a non-empty id are kept, and the first one for a duplicate id
		// wins; StyleMaps at document level are ignored.
		Dictionary<string, Style> dictionary = new Dictionary<string, Style>();
		foreach (StyleSelector style in document.Styles)
		{
			if (!(style is Style item) || string.IsNullOrEmpty(item.Id) || dictionary.ContainsKey(item.Id))
			{
				continue;
			}
			dictionary.Add(item.Id, item);
		}
		// One coordinate system instance is built per document and shared by every item created
		// from it.
		DorveTo.Core.Common.Domain.CoordinateSystem.CompoundCoordinateSystem coordinateSystem = DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemFacade.WithEllipsoidalHeight(coordinateSystemService.GetDefaultHorizontalSystem());
		List<DrawableItem> list = new List<DrawableItem>();
		foreach (Feature feature in document.Features)
		{
			AddFeature(feature, list, dictionary, coordinateSystem);
		}
		return list;
	}

	private static void AddFeature(Feature feature, List<DrawableItem> entities, IReadOnlyDictionary<string, Style> styles, DorveTo.Core.Common.Domain.CoordinateSystem.CompoundCoordinateSystem coordinateSystem)
	{
		// Folders are flattened depth-first, so items keep document order.
		if (feature is Folder folder)
		{
			foreach (Feature feature2 in folder.Features)
			{
				AddFeature(feature2, entities, styles, coordinateSystem);
			}
			return;
		}
		Placemark placemark = feature as Placemark;
		if (placemark == null)
		{
			return;
		}
		string folderPath = GetFolderName(placemark);
		// A missing style URL gives an empty key; since empty ids were never stored, such
		// placemarks fall through to their inline styles.
		string key = GetStyleId(feature.StyleUrl?.OriginalString) ?? string.Empty;
		DorveTo.Core.Common.Toolkit.Color.Color? color = null;
		// Symbol size and line thickness are always Normal; only the two colors come from styles.
		PointSymbolSize? pointSymbolSize = PointSymbolSize.Normal;
		DorveTo.Core.Common.Toolkit.Color.Color? color2 = null;
		LineThickness? lineThickness = LineThickness.Normal;
		// A matching shared style takes precedence, and inline styles are consulted only when no
		// shared id matches.
		if (styles.ContainsKey(key))
		{
			Style style = styles[key];
			color2 = KmlColorConverter.FromColor32(style.Line?.Color);
			color = KmlColorConverter.FromColor32(style.Label?.Color);
		}
		else if (placemark.Styles != null && placemark.Styles.Any())
		{
			// Each Style in the first inline style map fills whichever color is still unset, and
			// the loop stops once both are known.
			StyleMapCollection styleMapCollection = placemark.Styles.FirstOrDefault(KmlGeometryHelpers.StyleMapPredicate ?? (KmlGeometryHelpers.StyleMapPredicate = KmlGeometryHelpers.Instance.IsStyleMap)) as StyleMapCollection;
			if (styleMapCollection != null)
			{
				foreach (Pair item in styleMapCollection)
				{
					if (!(item.Selector is Style style2))
					{
						continue;
					}
					if (!color.HasValue)
					{
						color = KmlColorConverter.FromColor32(style2.Label?.Color);
					}
					if (!color2.HasValue)
					{
						color2 = KmlColorConverter.FromColor32(style2.Line?.Color);
					}
					if (color.HasValue && color2.HasValue)
					{
						break;
					}
				}
			}
		}
		AddGeometry(placemark.Geometry, entities, color, pointSymbolSize, color2, lineThickness, placemark.Name, folderPath, coordinateSystem);
	}

	/// <summary>
	/// Drops the first character when the URL starts with the resolved prefix, otherwise returns
	/// the URL unchanged, including null.
	/// </summary>
	private static string GetStyleId(string styleUrl)
	{
		if (!string.IsNullOrEmpty(styleUrl) && styleUrl.StartsWith(StringResolver.ResolveString(-1973358845)))
		{
			return styleUrl.Substring(1);
		}
		return styleUrl;
	}

	/// <summary>
	/// Point items use only labelColor and line items only lineColor; geometry types not handled
	/// below add nothing.
	/// </summary>
	private static void AddGeometry(Geometry geometry, List<DrawableItem> entities, DorveTo.Core.Common.Toolkit.Color.Color? labelColor, PointSymbolSize? pointSymbolSize, DorveTo.Core.Common.Toolkit.Color.Color? lineColor, LineThickness? lineThickness, string name, string folderPath, DorveTo.Core.Common.Domain.CoordinateSystem.CompoundCoordinateSystem compoundCoordinateSystem)
	{
		if (geometry is MultipleGeometry multipleGeometry)
		{
			foreach (Geometry geometry2 in multipleGeometry.Geometry)
			{
				AddGeometry(geometry2, entities, labelColor, pointSymbolSize, lineColor, lineThickness, name, folderPath, compoundCoordinateSystem);
			}
			return;
		}
		if (geometry is LineString lineString)
		{
			// A single coordinate without altitude sends the whole line to the 2D shape,
			// discarding the altitudes of the others.
			if (HasMissingAltitude(lineString.Coordinates))
			{
				List<Point2D> positions = ToPoints(lineString.Coordinates);
				entities.Add(new PolygonShape(name, null, folderPath, compoundCoordinateSystem, lineColor, lineThickness, positions));
			}
			else
			{
				List<Vector32> positions2 = ToElevatedPoints(lineString.Coordinates);
				entities.Add(new Polyline3DFeature(name, null, folderPath, compoundCoordinateSystem, lineColor, lineThickness, positions2));
			}
			return;
		}
		if (geometry is LinearRing linearRing)
		{
			if (HasMissingAltitude(linearRing.Coordinates))
			{
				List<Point2D> list = ToPoints(linearRing.Coordinates);
				if (list.Count > 0)
				{
					// The ring is closed by appending its first point; an empty ring stays empty.
					list.Add(list[0]);
				}
				entities.Add(new PolygonShape(name, null, folderPath, compoundCoordinateSystem, lineColor, lineThickness, list));
			}
			else
			{
				List<Vector32> list2 = ToElevatedPoints(linearRing.Coordinates);
				if (list2.Count > 0)
				{
					list2.Add(list2[0]);
				}
				entities.Add(new Polyline3DFeature(name, null, folderPath, compoundCoordinateSystem, lineColor, lineThickness, list2));
			}
			return;
		}
		if (geometry is Point point)
		{
			if (!point.Coordinate.Altitude.HasValue)
			{
				entities.Add(new PointItem(name, null, folderPath, compoundCoordinateSystem, labelColor, pointSymbolSize, new Point2D(point.Coordinate.Longitude, point.Coordinate.Latitude)));
			}
			else
			{
				entities.Add(new PointFeature(name, null, folderPath, compoundCoordinateSystem, labelColor, pointSymbolSize, new Vector32(point.Coordinate.Longitude, point.Coordinate.Latitude, point.Coordinate.Altitude.Value)));
			}
			return;
		}
		if (geometry is Polygon polygon)
		{
			// The outer ring and each inner ring become separate items with the same name, with no
			// link marking the inner ones as holes.
			AddGeometry(polygon.OuterBoundary.LinearRing, entities, labelColor, pointSymbolSize, lineColor, lineThickness, name, folderPath, compoundCoordinateSystem);
			foreach (InnerBoundary item in polygon.InnerBoundary)
			{
				AddGeometry(item.LinearRing, entities, labelColor, pointSymbolSize, lineColor, lineThickness, name, folderPath, compoundCoordinateSystem);
			}
		}
	}

	/// <summary>
	/// An empty collection returns false, so empty lines and rings take the 3D path with an empty
	/// list.
	/// </summary>
	private static bool HasMissingAltitude(SharpKml.Dom.CoordinateCollection coordinates)
	{
		IEnumerable<Vector> source = coordinates;
		Func<Vector, bool> predicate;
		if ((predicate = KmlGeometryHelpers.VectorHasNoAltitude) == null)
		{
			predicate = (KmlGeometryHelpers.VectorHasNoAltitude = KmlGeometryHelpers.Instance.HasNoAltitude);
		}
		return source.Any(predicate);
	}

	private static List<Point2D> ToPoints(SharpKml.Dom.CoordinateCollection coordinates)
	{
		IEnumerable<Vector> source = coordinates;
		Func<Vector, Point2D> selector;
		if ((selector = KmlGeometryHelpers.ToPointSelector) == null)
		{
			selector = (KmlGeometryHelpers.ToPointSelector = KmlGeometryHelpers.Instance.ToPoint);
		}
		return source.Select(selector).ToList();
	}

	private static List<Vector32> ToElevatedPoints(SharpKml.Dom.CoordinateCollection coordinates)
	{
		IEnumerable<Vector> source = coordinates;
		Func<Vector, Vector32> selector;
		if ((selector = KmlGeometryHelpers.ToElevatedPointSelector) == null)
		{
			// ToElevatedPoints is reached only after HasMissingAltitude returned false, so
			// Altitude.Value is read only on coordinates that carry an altitude.
			selector = (KmlGeometryHelpers.ToElevatedPointSelector = KmlGeometryHelpers.Instance.ToElevatedPoint);
		}
		return source.Select(selector).ToList();
	}

	/// <summary>
	/// Walks up the parent chain to the nearest Folder and returns its name; Documents and other
	/// parents are passed over, and reaching the top gives an empty string.
	/// </summary>
	private static string GetFolderName(Feature placemark)
	{
		Element element = placemark;
		string result = string.Empty;
		bool flag = false;
		while (!flag)
		{
			element = element.Parent;
			if (element is Folder folder)
			{
				result = folder.Name;
				flag = true;
			}
			else if (element == null)
			{
				result = string.Empty;
				flag = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Holds lazily cached delegates to its instance's methods, so the LINQ calls above reuse one
	/// delegate per helper instead of creating a new one each time.
	/// </summary>
	[Serializable]
	private sealed class KmlGeometryHelpers
	{
		public static Func<StyleSelector, bool> StyleMapPredicate;

		public static Func<Vector, bool> VectorHasNoAltitude;

		public static Func<Vector, Point2D> ToPointSelector;

		public static Func<Vector, Vector32> ToElevatedPointSelector;

		public static readonly KmlGeometryHelpers Instance = new KmlGeometryHelpers();

		internal bool IsStyleMap(StyleSelector selector)
		{
			return selector is StyleMapCollection;
		}

		internal bool HasNoAltitude(Vector vector)
		{
			return !vector.Altitude.HasValue;
		}

		internal Point2D ToPoint(Vector vector)
		{
			return new Point2D(vector.Longitude, vector.Latitude);
		}

		internal Vector32 ToElevatedPoint(Vector vector)
		{
			return new Vector32(vector.Longitude, vector.Latitude, vector.Altitude.Value);
		}
	}
}
