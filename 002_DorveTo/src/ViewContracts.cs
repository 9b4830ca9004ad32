/*
 * Declares view-side contracts: async display settings, viewport mode lookup, visible objects, a
 * listener registry, a visitor with a Remove overload per entity type, nested scalar settings, the
 * horizontal coordinate system, terrain sources, grid bounds, state observables and a tolerance
 * check. The aliases bind ViewportMode, HorizontalCoordinateSystem, TinTerrainModifierType,
 * ObservableBoolean and Color to the domain and toolkit types.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ViewportMode = DorveTo.Core.Common.Domain.ViewportMode.ViewportMode;
using HorizontalCoordinateSystem = DorveTo.Core.Common.Domain.CoordinateSystem.HorizontalCoordinateSystem;
using TinTerrainModifierType = DorveTo.Core.Common.Domain.Surface.TinTerrainModifierType;
using ObservableBoolean = DorveTo.Core.Common.Toolkit.Observable.ObservableBoolean;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal interface IDisplaySettingsWriter
{
    Task ClearSelection();

    Task ApplyDefaults();

    Task Refresh();

    Task Reload();

    Task SetBackground(Color color);

    /// <summary>
    /// A byte limits opacity to the range 0 through 255.
    /// </summary>
    Task SetOpacity(byte opacity);

    Task SetScale(float scale);
}

internal interface IViewportModeProvider
{
    ViewportMode GetViewportMode();
}

internal interface IVisibleObject
{
    float GetOpacity();

    /// <summary>
    /// Visibility is a read-only property, while opacity and position are read through methods.
    /// </summary>
    bool IsVisible { get; }

    Point2D GetPosition();
}

internal interface IListenerRegistry
{
    void Attach(VisibilityState state);

    void Detach(VisibilityState state);

    void Clear();

    void Activate();

    void Deactivate();
}

internal interface IEntityVisitor
{
    /// <summary>
    /// There is one Remove overload per visited type. Adding a visited type means adding an overload to every
    /// implementer.
    /// </summary>
    void Remove(PointElement item);

    void Remove(IStyledItem item);

    void Remove(IStrokeStyleProvider item);

    void Remove(IMarkerStyle item);

    void Remove(IScalableItem item);

    void Remove(IColorLayer item);

    void Remove(ITerrainSource item);

    void Remove(IDocumentModel2 item);

    void Remove(AccountEvent item);

    void Remove(PositionItem item);

    void Remove(ICompositeItem item);

    void Remove(IScopedItem item);

    void Remove(IPointSymbol item);

    void Remove(IStyledLayer item);

    void Remove(AreaResult item);

    void Remove(IPropertyProvider item);

    /// <summary>
    /// Overloads are chosen by static type. For example, an ITerrainSource argument binds to
    /// Remove(ITerrainSource) even though ITerrainSource also extends IPropertyProvider, because
    /// the more specific overload wins. A sequence of providers binds to this overload.
    /// </summary>
    void Remove(IEnumerable<IPropertyProvider> items);
}

internal interface IScalarSettings
{
    int GetWidth();

    void SetWidth(int width);

    int GetHeight();

    void SetHeight(int height);

    double GetScale();

    void SetScale(double scale);

    ScaledPoint GetLayer(int index);

    int MapIndex(int index);

    /// <summary>
    /// GetChild returns the same interface, so settings can form a tree that is walked index by
    /// index.
    /// </summary>
    IScalarSettings GetChild(int index);

    int ComputeOffset(int index);

    IFeatureSource GetItem(int index);
}

internal interface IHorizontalSystemSource
{
    HorizontalCoordinateSystem GetHorizontalSystem();

    IObservable<HorizontalCoordinateSystem> ObserveHorizontalSystem();
}

/// <summary>
/// Combines four interfaces, so an implementer must satisfy all of them, including
/// IPropertyProvider, which the visitor also handles through its own overload.
/// </summary>
internal interface ITerrainSource : IAttachable2, IDocumentPart, IVisibleItem, IPropertyProvider
{
    Surface2 GetTerrainSource();

    TinTerrainModifierType GetModifierType();
}

internal interface IBoundsProvider
{
    /// <summary>
    /// Emits ObservableBoolean values rather than plain bools.
    /// </summary>
    IObservable<ObservableBoolean> ObserveVisibility();

    double GetMinX();

    double GetMinY();

    double GetCellSize();

    Envelope GetOptions();

    int GetRowCount();

    int GetColumnCount();

    double GetRadius();

    IEnumerable<VersionTriple> GetItems();

    Vector33 GetPatternA();

    Vector33 GetPatternB();

    Vector33 GetPatternC();

    Rectangle2 GetCursor();

    double GetValueAt(int index);
}

internal interface IStateObservables
{
    IObservable<bool> StatusChanges();

    IObservable<bool> ObserveVisible();

    IObservable<bool> ObserveSelected();

    IObservable<bool> ObserveHighlighted();

    IObservable<bool> ObserveLocked();

    IObservable<bool> ObserveReady();
}

internal interface ITolerancePolicy
{
    double GetTolerance();

    /// <summary>
    /// The tolerance is exposed both as a value and through a test that takes a point and a
    /// distance.
    /// </summary>
    bool IsWithinTolerance(Point2D point, double distance);
}
