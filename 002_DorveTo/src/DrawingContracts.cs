/*
 * Declares the drawing-side contracts: item visibility and styling, renderable positions and
 * bounds, raster and colour surfaces, shape and mesh building, async move commands, an indexed
 * collection, a renderer with a lifecycle, drag handling, flag sources, and coordinate-system and
 * unit settings exposed as observables. Color and MeasurementSystem are aliased in the using
 * directives, so they resolve to the DorveTo toolkit and domain types rather than to any
 * same-named type in the other imported namespaces.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;
using MeasurementSystem = DorveTo.Core.Common.Domain.MeasurementSystem.MeasurementSystem;

internal interface IVisibleItem : IPropertyProvider
{
    bool IsVisible { get; }
}

/// <summary>
/// IScopedItem and ICompositeItem both combine HighlightFeature, IVisibleItem, IStyleOverride and
/// AnchorSource; IPropertyProvider is already inherited through IVisibleItem, so listing it again
/// adds no member.
/// </summary>
internal interface IScopedItem : HighlightFeature, IVisibleItem, IPropertyProvider, IStyleOverride, AnchorSource
{
    int? GetOptionalIndex();
}

internal interface IStyledItem : IVisibleItem, IPropertyProvider, IStyleOverride
{
    ItemList GetStyle();
    Color GetColor();
    LineThickness Width { get; }
}

internal interface ICompositeItem : HighlightFeature, IVisibleItem, IPropertyProvider, IStyleOverride, AnchorSource, ILabelSource, IDocumentPart
{
    Color GetMinCutColor();
    Color GetMaxCutColor();
    double GetTransparency();
    double GetMaxCutDifference();
    Color GetMinFillColor();
    Color GetMaxFillColor();
    double GetMinFillDifference();
    double GetMaxFillDifference();
    bool ShowsSpotHeightAnnotations();
    double GetSpotHeightSpacing();
    double GetMinCutDifference();
}

internal interface IRenderable
{
    bool IsVisible { get; }
    float GetX();
    float GetY();
    bool IsSelected();
    ReadOnlyFrameList GetBounds();
    bool IsSizeScaled { get; }
}

internal interface IRasterSource : IPropertyBag, IDisposable
{
    Color[,] ReadPixels(Rectangle2 region, int width, int height);
    int GetPixelCount();
}

/// <summary>
/// ComputeBuffers returns a tuple of a float grid and a Color grid, and passes its three flags
/// straight to the implementation.
/// </summary>
internal interface IColorSurface : IDisposable
{
    int GetWidth();
    int GetHeight();
    int GetStride();
    int GetChannels();
    Rectangle2 GetGrid();
    double GetScale();
    void FillRegion(Point2D center, float radius, Color color, bool blend);
    void Invalidate();
    (float[,], Color[,]) ComputeBuffers(bool heights, bool colors, bool normalize);
}

internal interface IShapeFactory
{
    /// <summary>
    /// Group and colour are nullable, so a point can be created without either of them.
    /// </summary>
    PointElement CreatePoint(Vector32 position, int index, string label, int? group, Color? color);
}

internal interface IMeshBuilder
{
    /// <summary>
    /// BuildMesh takes a HashSet, so any IFlagProvider2 appears at most once in its input.
    /// </summary>
    ITreeNode BuildMesh(HashSet<IFlagProvider2> items);
    Task RebuildAsync();
    string[,] GetLabels();
}

internal interface IMoveCommands
{
    /// <summary>
    /// Every command returns a Task that callers can await; undo, redo and reset take no arguments,
    /// so the implementation keeps any move history.
    /// </summary>
    Task MoveByOffset(double x, double y);
    Task MoveTo(double x, double y);
    Task ScaleBy(double x, double y);
    Task UndoMove();
    Task RedoMove();
    Task ResetMove();
}

internal interface IIndexedCollection : IDisposable
{
    int Count { get; }
    int GetCapacity();
    void Add(VisibilityState item);
    void Remove(VisibilityState item);
    int IndexOf();
    int GetFirstIndex();
    int GetLastIndex();
    int GetNextIndex();
    int GetPrevIndex();
}

internal interface IRenderer
{
    bool IsReady();
    /// <summary>
    /// CreateFrame takes positions, colours, normals and coordinates as flat arrays, together with
    /// a count and four Vector34 values, and returns an IdleMessage of the type DrawFrame accepts.
    /// </summary>
    IdleMessage CreateFrame(int count, float[] positions, byte[] colors, float[] normals, float[] coordinates, Vector34 first, Vector34 second, Vector34 third, Vector34 fourth, bool transparent);
    void DrawFrame(IdleMessage frame);
    void SetViewport(int width, int height);
    void Clear();
    void Present();
    void Resize(int width, int height);
}

internal interface IRenderLifecycle
{
    void Initialize();
    void Start();
    void Stop();
}

internal interface IDragHandler
{
    void AddDragListener(ShapeRenderer renderer);
    void RemoveDragListener(ShapeRenderer renderer);
    void EndDrag();
    void CancelDrag();
}

internal interface IFlagSource
{
    bool IsFlagSet();
    bool IsPending();
    bool IsEnabled();
    float GetScale();
    void Refresh();
    void SetRange(int start, int end);
}

internal interface IHorizontalSystemProvider
{
    HorizontalCoordinateSystem GetHorizontalSystem();
}

internal interface ICoordinateSource
{
    IObservable<CompoundCoordinateSystem> ObserveCompound();
    Task<IReadOnlyCollection<HorizontalCoordinateSystem>> GetHorizontalSystemsAsync();
    /// <summary>
    /// The vertical code is nullable, so a system can be set from a horizontal code alone.
    /// </summary>
    Task SetSystemAsync(int horizontalCode, int? verticalCode);
}

internal interface IUnitSettings
{
    /// <summary>
    /// The observable yields nullable UnitSet values and SetMeasurementSystem accepts null, so
    /// subscribers need to handle the absent case.
    /// </summary>
    IObservable<UnitSet?> ObserveUnitSet();
    Task SetMeasurementSystem(MeasurementSystem? measurementSystem);
}
