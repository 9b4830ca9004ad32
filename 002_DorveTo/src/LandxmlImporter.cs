/*
 * Reads a LandXML file and turns its surfaces, breaklines, boundaries, control points, plan
 * features and parcels into drawable items returned in an ImportResult. Import loads the file,
 * resolves the coordinate system through the caller's getHCS callback, then walks the sections in
 * a fixed order. Control points must be read before plan features and parcels, because their line
 * and curve ends can refer to points by name through the dictionary filled from the control
 * points. CreateSurface builds a triangle mesh from a surface definition, and
 * GetLinesFromCoordGeom chains line and curve elements into polylines. Validate only checks that
 * the file can be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.Engine.Logic.Impl.LandXML;
using DorveTo.Core.Resources.L10N.Biz;

// Note: This Landxml importer is only capable of dealing with a small number of landxml file format.
internal sealed partial class LandXmlImporter : IStringValidator, ICoordinateSystemResolver
{
    /// <summary>
    /// Builds every item with the same compound coordinate system. Sections that are absent are
    /// skipped, so a readable file with no supported data returns an empty list and no message.
    /// </summary>
    ImportResult ICoordinateSystemResolver.Import(string path, Func<string, int?, HorizontalCoordinateSystem> getHCS)
    {
        // Despite its name, this list collects the created drawing items. It is returned as the
        // first argument of ImportResult.
        var validationMessages = new List<DrawableItem>();
        LandXML landXml; 
        try
        {
            landXml = LandXmlReader.Read(path);
            if (landXml == null)
            {
                // A null result from the reader and any exception while reading both give an empty
                // item list plus the same cannot-open message.
                return new ImportResult(validationMessages, new ValidationMessage("", ImportExportResources.CannotOpenFileMessage, ImportExportResources.CannotOpenFile, ""));
            }
        }
        catch (Exception)
        {
            return new ImportResult(validationMessages, new ValidationMessage("", ImportExportResources.CannotOpenFileMessage, ImportExportResources.CannotOpenFile, ""));
        }

        // Defaults when the file has no coordinate system. An EPSG string that is not a plain
        // integer, such as "12a", leaves epsgCode null, and only the WKT text is passed on.
        string ogcWktCode = string.Empty;
        int? epsgCode = null;
        if (landXml.CoordinateSystem != null)
        {
            ogcWktCode = landXml.CoordinateSystem.OgcWktCode;
            if (int.TryParse(landXml.CoordinateSystem.EpsgCode, out var epcgIntCode))
            {
                epsgCode = epcgIntCode;
            }
        }

        // getHCS may return null. The null-conditional then leaves compoundCoordinateSystem null,
        // and every item below is created without a coordinate system.
        var hcs = getHCS(ogcWktCode, epsgCode);
        var compoundCoordinateSystem = hcs?.WithEllipsoidalHeight();
        
        Surfaces landXmlSurfaces = landXml.Surfaces;
        if (landXmlSurfaces != null)
        {
            foreach (Surface xmlSurface in landXmlSurfaces.Surface)
            {
                // The description is preferred as the label. The surface name is used only when
                // Desc is null or empty.
                var name = string.IsNullOrEmpty(xmlSurface.Desc) ? xmlSurface.Name : xmlSurface.Desc;

                // Surface Definitions.
                if (xmlSurface.Definition != null)
                {
                    // CreateSurface returns null when a point cannot be parsed or a face cannot be
                    // resolved. In that case no mesh is added for this surface, but its source
                    // data is still imported.
                    var surface1 = CreateSurface(xmlSurface.Definition.Pnts, xmlSurface.Definition.Faces);
                    if (null != surface1)
                    {
                       
                        MeshShape surfaceModel = new
                            MeshShape(name, null, string.Empty, compoundCoordinateSystem, null, null, surface1);
                        validationMessages.Add(surfaceModel);
                    }
                }

                // Surface SourceData.
                if (xmlSurface.SourceData != null)
                {
                    if (xmlSurface.SourceData.Breaklines != null)
                    {
                        // Every breakline of this surface shares this set name, for example
                        // "Ground - " followed by the localized breaklines label.
                        var sourceName = name + " - " + ImportExportResources.LandXml_Breaklines;
                        foreach (var xmlBreakline in xmlSurface.SourceData.Breaklines.Breakline)
                        {
                            string lineName = xmlBreakline.Desc;

                            // The 3D point list takes precedence. The 2D list is read only when
                            // the 3D conversion returns null. A non-null but empty 3D result adds
                            // nothing and does not fall back to 2D.
                            var points3d = PointPairListToPoints3d(xmlBreakline.PntList3D);

                            if (points3d != null)
                            {
                                if (points3d.Count > 0)
                                {
                                    Polyline3DFeature line3DrawingModel = new Polyline3DFeature(lineName, null, sourceName, compoundCoordinateSystem, null, null, points3d);
                                    validationMessages.Add(line3DrawingModel);

                                }
                            }
                            else
                            {
                                var points = PointPairListToPoints(xmlBreakline.PntList2D);
                                if (points != null && points.Count > 0)
                                {
                                    PolygonShape linePointDrawingModel = new PolygonShape(lineName, null, sourceName, compoundCoordinateSystem, null, null, points);
                                    validationMessages.Add(linePointDrawingModel);
                                }
                            }
                        }
                    }
                    if (xmlSurface.SourceData.Boundaries != null)
                    {
                        // Boundaries are grouped under a set name built the same way as for
                        // breaklines, but with the boundaries label.
                        var sourceName = name + " - " + ImportExportResources.LandXml_Boundaries;
                        foreach (var xmlBoundary in xmlSurface.SourceData.Boundaries.Boundary)
                        {
                            string lineName = xmlBoundary.Desc;

                            // Unlike breaklines, an empty 3D list here falls through to the 2D
                            // list.
                            var points3d = PointPairListToPoints3d(xmlBoundary.PntList3D);
                            if (points3d != null && points3d.Count > 0)
                            {
                                // Closes the boundary by repeating its first point. For example,
                                // A,B,C becomes A,B,C,A.
                                points3d.Add(points3d[0]);
                                Polyline3DFeature line3DrawingModel = new Polyline3DFeature(lineName, null, sourceName, compoundCoordinateSystem, null, null, points3d);
                                validationMessages.Add(line3DrawingModel);
                                // Skips the 2D list once a 3D boundary has been added.
                                continue;
                            }

                            var points = PointPairListToPoints(xmlBoundary.PntList2D);
                            if (points != null && points.Count > 0)
                            {
                                points.Add(points[0]);
                                PolygonShape linePointDrawingModel = new PolygonShape(lineName, null, sourceName, compoundCoordinateSystem, null, null, points);
                                validationMessages.Add(linePointDrawingModel);
                            }

                        }
                    }
                }
            }
        }

        // Control data
        List<CgPoints> cgPointsList = landXml.CgPoints;
        // A dictionary of point name and coordinate
        IDictionary<string, Vector32> pointDict = new Dictionary<string, Vector32>();
        // Another dictionary of point name and point description
        IDictionary<string, string> refDescDict = new Dictionary<string, string>();

        if (cgPointsList != null)
        {
            foreach (CgPoints cgPoints in cgPointsList)
            {
                foreach (CgPoint cgPoint in cgPoints.CgPoint)
                {
                    // A point is given either as inline coordinate text or as PntRef, a reference
                    // to an earlier point's Name. Inline text wins when both are present.
                    string pointText = cgPoint.Text;
                    string refText = cgPoint.PntRef;

                    Vector32? point = null;
                    // A reference resolves only to points already stored in pointDict. That means
                    // points that appear earlier in the file and have a non-empty Name; a forward
                    // reference yields no point.
                    bool hasValidRefText = !string.IsNullOrEmpty(refText) && pointDict.ContainsKey(refText);

                    if (string.IsNullOrEmpty(pointText))
                    {
                        if (hasValidRefText)
                            point = pointDict[refText];
                    }
                    else
                    {
                        // If the text cannot be parsed, point stays null and the control point is
                        // skipped entirely.
                        point = PointTextToPoint(pointText);
                    }

                    if (point.HasValue)
                    {
                        int? pointIndex = null;
                        bool isDigit = false;

                        // A purely numeric Name such as "17" becomes the item's index 17. A
                        // numeric Name is then never used as the label below.
                        if (!string.IsNullOrEmpty(cgPoint.Name) && int.TryParse(cgPoint.Name, out var index))
                        {
                            pointIndex = index;
                            isDigit = true;
                        }

                        string pointName = string.Empty;
                        // Label precedence is Code, then Desc, then the label stored for the
                        // referenced point, then a non-numeric Name. If none applies, the label is
                        // empty.
                        if (!string.IsNullOrEmpty(cgPoint.Code))
                        {
                            pointName = cgPoint.Code;
                        }
                        else if (!string.IsNullOrEmpty(cgPoint.Desc))
                        {
                            pointName = cgPoint.Desc;
                        }
                        else if(hasValidRefText && !string.IsNullOrEmpty(refDescDict[refText]))
                        {
                            pointName = refDescDict[refText];
                        }
                        else if(!isDigit && !string.IsNullOrEmpty(cgPoint.Name))
                        {
                            pointName = cgPoint.Name; // Set pointName back to cgPoint.Name if code is missing
                        }

                        // The enclosing CgPoints group name becomes the set name, or empty when
                        // the group has none.
                        string sourceName = cgPoints.Name ?? string.Empty;

                        PointFeature pointText2fDrawingModel = new PointFeature(pointName, pointIndex, sourceName, 
                            compoundCoordinateSystem, null, null, point.Value);
                        validationMessages.Add(pointText2fDrawingModel);


                        string key = cgPoint.Name;
                        // On duplicate names the first point wins. Later points with the same Name
                        // still produce items but do not change what references resolve to.
                        if (!string.IsNullOrEmpty(key) && !pointDict.ContainsKey(key))
                        {
                            pointDict.Add(key, point.Value);
                            refDescDict.Add(key, pointName);
                        }
                    }
                }
            }
        }

        // Plan features
        PlanFeatures planFeatures = landXml.PlanFeatures;
        if (planFeatures != null)
        {
            string planFeaturesDrawingSetName = ImportExportResources.LandXml_PlanFeatures;
            foreach (PlanFeature planFeature in planFeatures.PlanFeature)
            {

                string planFeatureName = planFeature.Name;
                // Each plan feature can yield several polylines. One item is created per polyline,
                // all under the same localized set name.
                foreach (List<Vector32> points in GetLinesFromCoordGeom(planFeature.CoordGeom, pointDict))
                {
                    Polyline3DFeature linePointDrawingModel = new Polyline3DFeature(planFeatureName, null, planFeaturesDrawingSetName, 
                        compoundCoordinateSystem, null, null, points);
                    validationMessages.Add(linePointDrawingModel);
                }
            }
        }


        Parcels landXmlParcels = landXml.Parcels;
        // Parcels need both the container and its list. Every parcel's polylines are grouped under
        // the container's Name.
        if (landXmlParcels != null && landXmlParcels.Parcel != null)
        {
            string parcelsName = landXmlParcels.Name;
            foreach (Parcel landXmlParcel in landXmlParcels.Parcel)
            {
                string parcelName = landXmlParcel.Name;
                foreach (List<Vector32> points in GetLinesFromCoordGeom(landXmlParcel.CoordGeom, pointDict))
                {
                    Polyline3DFeature linePointDrawingModel = new Polyline3DFeature(parcelName, null, parcelsName, compoundCoordinateSystem, null, null, points);
                    validationMessages.Add(linePointDrawingModel);
                }
            }
        }

        return new ImportResult(validationMessages, null);
    }

    bool IStringValidator.Validate(string path)
    {
        try
        {
            var xmlData = LandXmlReader.Read(path);
            if (xmlData == null)
            {
                return false;
            }
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Resolves a geometry end point. A non-empty PntRef is looked up in the control-point
    /// dictionary and throws when unknown. Otherwise the inline text is parsed, and .Value throws
    /// when parsing fails. GetLinesFromCoordGeom catches both exceptions.
    /// </summary>
    private static Vector32 PointToPoint(Start point, IDictionary<string, Vector32> dict)
    {
        if (!string.IsNullOrEmpty(point.PntRef))
            return dict[point.PntRef];

        return PointTextToPoint(point.Text).Value;
    }

    /// <summary>
    /// Same resolution rule as the Start overload, applied to an End element.
    /// </summary>
    private static Vector32 PointToPoint(End point, IDictionary<string, Vector32> dict)
    {
        if (!string.IsNullOrEmpty(point.PntRef))
            return dict[point.PntRef];

        return PointTextToPoint(point.Text).Value;
    }

    /// <summary>
    /// Same resolution rule as the Start overload, applied to a Center element.
    /// </summary>
    private static Vector32 PointToPoint(Center point, IDictionary<string, Vector32> dict)
    {
        if (!string.IsNullOrEmpty(point.PntRef))
            return dict[point.PntRef];

        return PointTextToPoint(point.Text).Value;
    }

    // The plan feature can be a combination of line or curve elements.
    // This method will break it into polylines. 
    private static List<List<Vector32>> GetLinesFromCoordGeom(CoordGeom coordGeom, IDictionary<string, Vector32> pointDict)
    {
        // A missing CoordGeom, or a missing line or curve list, is treated as empty, so the loop
        // ends at once with no polylines.
        List<Line> lineList = coordGeom?.Line;
        List<Curve> curveList = coordGeom?.Curve;

        if (null == lineList)
            lineList = new List<Line>();
        if (null == curveList)
            curveList = new List<Curve>();

        var ret = new List<List<Vector32>>();
        List<Vector32> points = new List<Vector32>();

        // Lines and curves are consumed strictly in list order, each list with its own cursor.
        // Chaining only ever looks at the next unconsumed line and the next unconsumed curve.
        int lineIndex = 0, curveIndex = 0;
        // NaN marks that no end point has been reached yet.
        Vector32 currentPoint = Vector32.GetNaN();

        try
        {
            // When points is empty, a new polyline is seeded from the next line, or failing that
            // the next curve. Otherwise the polyline grows while the next line or curve starts
            // exactly at currentPoint. When neither matches, the polyline is stored and a new one
            // begins. The loop ends when both lists are used up.
            while (true)
            {
                // If the point list is empty, find the starting point for a new polyline
                if (points.Count == 0)
                {
                    // Find the next line as a start
                    if (lineIndex < lineList.Count)
                    {
                        // A seed line contributes both of its end points.
                        Line line = lineList[lineIndex];
                        Vector32 start = PointToPoint(line.Start, pointDict);
                        Vector32 end = PointToPoint(line.End, pointDict);
                        points.Add(start);
                        points.Add(end);
                        currentPoint = end;
                        lineIndex++;
                        continue;
                    }

                    // Find the next curve as a start
                    if (curveIndex < curveList.Count)
                    {
                        Curve curve = curveList[curveIndex];
                        Vector32 start = PointToPoint(curve.Start, pointDict);
                        Vector32 center = PointToPoint(curve.Center, pointDict);
                        Vector32 end = PointToPoint(curve.End, pointDict);

                        Point2D point1 = GeometryHelper.ToPoint2D(start);
                        Point2D point2 = GeometryHelper.ToPoint2D(center);
                        Point2D point3 = GeometryHelper.ToPoint2D(end);
                        // Samples the arc around the center, with radius equal to the
                        // center-to-start distance. It runs clockwise when Rot is "cw" and
                        // counter-clockwise otherwise, and 60 is passed as a sampling argument.
                        var subpoints = new FrameSample(point2, GeometryHelper.Distance(point2, point1)).SampleArc(point1, point3, curve.Rot == "cw", 60);
                        // Every sample takes the start's height, then the final sample is replaced
                        // so that it carries the end's height.
                        var points3D = subpoints.Select(p => GeometryHelper.To3D(p, start.Z)).ToList();
                        points3D[points3D.Count - 1] = GeometryHelper.To3D(subpoints.Last(), end.Z);

                        // If MakeValidRing returns null, no arc points are added and points stays
                        // empty. The curve is still consumed, and the next pass seeds from the
                        // following element.
                        ItemList polyline3D = GeometryExtensions4.MakeValidRing(points3D);
                        if (polyline3D != null)
                        {
                            points.AddRange(points3D);
                            currentPoint = polyline3D.Last();
                        }

                        curveIndex++;
                        continue;
                    }

                    // Nothing to add ... finished
                    break;
                }

                // Add a line
                if (lineIndex < lineList.Count && PointToPoint(lineList[lineIndex].Start, pointDict) == currentPoint)
                {
                    // Continuing with a line adds only its end, since its start equals the last
                    // point already in the list.
                    currentPoint = PointToPoint(lineList[lineIndex].End, pointDict);
                    points.Add(currentPoint);
                    lineIndex++;
                    continue;
                }

                // Add a curve
                if (curveIndex < curveList.Count && PointToPoint(curveList[curveIndex].Start, pointDict) == currentPoint)
                {
                    // Continuing with a curve, sampled exactly as in the seed case.
                    Curve curve = curveList[curveIndex];
                    Vector32 start = PointToPoint(curve.Start, pointDict);
                    Vector32 center = PointToPoint(curve.Center, pointDict);
                    Vector32 end = PointToPoint(curve.End, pointDict);

                    Point2D point1 = GeometryHelper.ToPoint2D(start);
                    Point2D point2 = GeometryHelper.ToPoint2D(center);
                    Point2D point3 = GeometryHelper.ToPoint2D(end);
                    var subpoints = new FrameSample(point2, GeometryHelper.Distance(point2, point1)).SampleArc(point1, point3, curve.Rot == "cw", 60);
                    var points3D = subpoints.Select(p => GeometryHelper.To3D(p, start.Z)).ToList();
                    points3D[points3D.Count - 1] = GeometryHelper.To3D(subpoints.Last(), end.Z);

                    ItemList polyline3D = GeometryExtensions4.MakeValidRing(points3D);
                    if (polyline3D != null)
                    {
                        // Starts at 1 because the first arc point equals currentPoint, which is
                        // already the last point in the list.
                        for (int i = 1; i < polyline3D.Count; i++)
                        {
                            points.Add(polyline3D[i]);
                        }

                        currentPoint = polyline3D.Last();
                    }
                    curveIndex++;
                    continue;
                }

                // Nothing to add ... new list
                if (points.Count > 0)
                {
                    // A copy is stored because points is cleared and reused for the next polyline.
                    ret.Add(points.ToList());
                }

                // After clearing, the next pass either seeds a new polyline or breaks when no
                // elements remain.
                points.Clear();
            }
        }
        catch(Exception)
        {
        }
        
        // An exception, for example from an unknown reference, stops processing. Only the
        // polylines completed so far are returned, and the one in progress is dropped.
        return ret;
    }

    
    /// <summary>
    /// Builds a mesh from surface points and faces. Each point Id maps to its position in the
    /// points list, so face vertex ids become list indexes. Any unparsable point, unknown id or
    /// short face makes it return null instead of a mesh.
    /// </summary>
    private IndexedMesh CreateSurface(Pnts pnts, Faces faces)
    {
        var pointDict = new Dictionary<string, int>();

        var points = new List<Vector32>();
        foreach (var p in pnts.Points)
        {
            // A repeated point Id makes Dictionary.Add throw here. This is outside the try below,
            // so the exception passes to the caller.
            pointDict.Add(p.Id, points.Count);
            var point = PointTextToPoint(p.Text);
            // One bad point abandons the whole surface.
            if (point == null)
                return null;
            points.Add(point.Value);
        }

        var triangles = new List<LineRecord>();

        foreach (var f in faces.F)
        {
            // Faces marked with I = "v" are skipped, so they never appear in the mesh.
            if (f.I == "v")
            {
                //hide the triangle.
                continue;
            }
            // Splits on single spaces only. Two spaces in a row produce an empty token, which
            // fails the lookup below and makes the method return null.
            var texts = f.Text.Trim(new char[] { '\r', '\n', ' ' }).Split(new char[] { ' ' });
            try
            {
                // An id not present in the point list throws KeyNotFoundException, which the catch
                // turns into a null result.
                var indexes = texts.Select(t => pointDict[t]).ToArray();
                if (indexes.Length == 4)
                {
                    // LandXML use quad to do the cutout. 
                    var xyzCorders = indexes.Select(index => GeometryHelper.ToPoint2D(points[index]))
                                            .ToArray();
                    // A quad that fails the check is logged and thrown. The catch below then also
                    // makes the whole surface null.
                    if (!ValidateRectangle(xyzCorders))
                    {
                        var exception = new MeshException("LandXML rectangle should be a rectangle");
                        ExceptionReporter.LogException(exception, false);
                        throw exception;
                    }
                    // The quad is split along its 0–2 diagonal into (0,1,2) and (2,3,0). For
                    // vertices a,b,c,d this gives triangles abc and cda.
                    LineRecord triangle1 = new LineRecord(indexes[0], indexes[1], indexes[2]);
                    triangles.Add(triangle1);
                    LineRecord triangle2 = new LineRecord(indexes[2], indexes[3], indexes[0]);
                    triangles.Add(triangle2);
                }
                else
                {
                    // Only the first three indexes are used. A face with fewer than three vertices
                    // throws, and the method returns null.
                    LineRecord triangle = new LineRecord(indexes[0], indexes[1], indexes[2]);
                    triangles.Add(triangle);
                }
                
            }
            catch (Exception)
            {
                return null;
            }
        }

        return MeshExtensions.CreateMesh(points, triangles);
    }

    /// <summary>
    /// Passes when segment p0–p1 does not intersect segment p1–p3 according to IntersectsWith,
    /// called with its flag set to false. At least four points are expected.
    /// </summary>
    private static bool ValidateRectangle(Point2D[] points)
    {
        return !GeometryExtensions3.IntersectsWith(new PointPair2(points[0], points[1]), new PointPair2(points[1], points[3]), false);
    }
}
