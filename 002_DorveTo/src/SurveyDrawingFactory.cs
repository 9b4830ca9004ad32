/*
 * Builds drawable survey shapes (lines, areas, points, circles, text, arrows and dimensions). Each
 * create method converts the incoming location with the value converter and passes the result to
 * the gizmo factory. It then wraps the created object, usually together with the caller's original
 * location. Only lines, arrows and points can also be registered with the geometry editor. The
 * settings item fetched once in the constructor is shared state that only circle creation reads.
 */
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed class SurveyDrawingFactory : IDrawingFactory
{
    private readonly IValueConverter2 _monobehaviourToolkit;
    private readonly IGeometryEditor _graphicObjectContainer;
    private readonly GizmoFactory _unityObjectCreator;
    private readonly Document2 _settings;

    public SurveyDrawingFactory(
        IValueConverter2 monobehaviourToolkit,
        IItemLookup serializationToolkit,
        IGeometryEditor graphicObjectContainer,
        GizmoFactory unityObjectCreator)
    {
        _monobehaviourToolkit = monobehaviourToolkit;
        _graphicObjectContainer = graphicObjectContainer;
        _unityObjectCreator = unityObjectCreator;
        // The lookup runs once, here, because the item lookup itself is not stored; every later
        // circle reuses this item.
        _settings = serializationToolkit.FindItem(StringResolver.ResolveString(-1973125259));
    }

    IActiveSelectionView IDrawingFactory.CreateLine(ItemList location, bool isClosed, Color color, LineThickness lineThickness, bool isDorveToObject)
    {
        var actualLocation = _monobehaviourToolkit.ConvertItems(location);
        // The wrapper keeps the unconverted location together with the flag, not the converted
        // one.
        var result = new BoundaryData(_unityObjectCreator.CreateLine(actualLocation, isClosed, color, lineThickness), isDorveToObject, location);

        // Lines not flagged as DorveTo objects are still returned but stay unknown to the geometry
        // editor.
        if (isDorveToObject)
        {
            _graphicObjectContainer.Add(result);
        }

        return result;
    }

    IVisibleElement IDrawingFactory.CreateArea(ReadOnlyFrameList location, float opacity, Color color, LineThickness lineThickness, bool isDorveToObject, bool isFilled)
    {
        var actualLocation = _monobehaviourToolkit.ConvertFrames(location);
        // Areas are never added to the geometry editor, even when isDorveToObject is true.
        // The flag is only passed on to the created object.
        return new VisibilityAdapter(_unityObjectCreator.CreateArea(actualLocation, opacity, color, lineThickness, isDorveToObject, isFilled), location);
    }

    IPlottedItem IDrawingFactory.CreatePoint(Vector32 location, bool isDorveToObject, Color color, ColorValue fillColor, PointSymbolSize size, bool addToPanel)
    {
        var actualLocation = _monobehaviourToolkit.Convert(location);
        // Registration here depends on addToPanel, not isDorveToObject. A survey point
        // created with addToPanel false never reaches the geometry editor.
        var result = new SourceWrapper(_unityObjectCreator.CreatePoint(actualLocation, isDorveToObject, color, fillColor, size), addToPanel, location);

        if (addToPanel)
        {
            _graphicObjectContainer.Add(result);
        }

        return result;
    }

    CircleShape IDrawingFactory.CreateCircle(Vector32 point, Color color, double groundZ, double locationZ)
    {
        var actualLocation = _monobehaviourToolkit.Convert(point);
        // Circles get a fixed rotation and a Vector33 whose components are groundZ, locationZ and
        // 1. They are never registered, and their wrapper keeps no location.
        return new ScopeProvider(_unityObjectCreator.CreateCircle(actualLocation, Quaternion.Default2, new Vector33(groundZ, locationZ, 1d), color, _settings));
    }

    ChildItem IDrawingFactory.CreateText(Vector32 location, string text, Color color, TextSize size, FontStyle fontStyle, ITextStyle textStyle, bool stickToConstantSize)
    {
        var actualLocation = _monobehaviourToolkit.Convert(location);
        // Text follows the same convert-create-wrap path as circles, without registration or a
        // stored location.
        return new TextBoxWrapper(_unityObjectCreator.CreateText(actualLocation, text, color, size, fontStyle, textStyle, stickToConstantSize));
    }

    ILayerStyle IDrawingFactory.CreateArrow(Surface2 location, Color color, bool isFilled, bool isDorveToObject)
    {
        var actualLocation = _monobehaviourToolkit.ConvertSurface(location);
        var arrow = _unityObjectCreator.CreateArrow(actualLocation, color, isFilled);
        // The flag is the first constructor argument here, unlike the line wrapper, where it
        // follows the created object.
        var result = new AreaDrawable(isDorveToObject, arrow, location);

        if (isDorveToObject)
        {
            _graphicObjectContainer.Add(result);
        }

        return result;
    }

    IVisibleColorItem IDrawingFactory.CreateDimension(ItemGroup location, Color color, bool isDorveToObject)
    {
        // Three guards can each return null: a null input, a null conversion result or no shape
        // from the contour builder. Callers must handle null.
        if (location == null)
        {
            return null;
        }

        var actualLocation = _monobehaviourToolkit.ConvertPoints(location);

        if (actualLocation == null)
        {
            return null;
        }

        // Both leading lists are passed as null, so the shape is built only from the converted
        // primary point and items.
        IProjectCollections shape = ContourBuilder.BuildShape((IReadOnlyList<Point2D>)null, (IReadOnlyList<PointPair2>)null, actualLocation.GetPrimary(), actualLocation.GetItems());

        if (shape == null)
        {
            return null;
        }

        // This is the only wrapper that stores the converted location. The flag is passed on, but
        // dimensions are never added to the geometry editor.
        return new ItemWrapper(_unityObjectCreator.CreateDimension(shape, 0f, color, isDorveToObject), actualLocation);
    }
}
