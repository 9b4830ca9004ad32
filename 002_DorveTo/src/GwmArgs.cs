/*
 * Models a polygon as a list of geographic points plus display state: color, line width,
 * visibility and three selection flags. Each change is reported through one of four Rx subjects,
 * exposed as observables. Every setter stores the new value first and then pushes true, so a
 * subscriber that reads the property on notification sees the new value. IPolygonShape.GetVertices
 * converts the points into a fresh list of double vectors for consumers of the shape.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed class GwmArgs : IPolygonShape
{
    /// <summary>
    /// Assigned from the subjects in the constructor, so callers receive them only as IObservable.
    /// </summary>
    private readonly IObservable<bool> VisibilityAlterationStream;
    private readonly IObservable<bool> ColorAlterationStream;
    private readonly IObservable<bool> LineWidthAlterationStream;
    private readonly IObservable<bool> SelectionAlterationStream;

    /// <summary>
    /// A Subject replays nothing, so subscribers only get notifications raised after they
    /// subscribe. The pushed value is always true and carries no state; readers must query the
    /// properties.
    /// </summary>
    private readonly Subject<bool> VisibilityUpdated = new Subject<bool>();
    private readonly Subject<bool> ColorUpdated = new Subject<bool>();
    private readonly Subject<bool> LineWidthUpdated = new Subject<bool>();
    private readonly Subject<bool> SelectionUpdated = new Subject<bool>();

    public GwmArgs(IReadOnlyList<Vector34> geoPoints, bool isVisible, Color color, float lineWidth)
    {
        this.GeoPoints = geoPoints;

        this.Color = color;
        this.LineWidth = lineWidth;
        this.IsVisible = isVisible;
        // A new shape always starts unselected, not manually selected and not delineated, whatever
        // it is drawn with.
        this.IsSelected = false;
        this.IsManuallySelected = false;
        this.IsDelineated = false;

        this.VisibilityAlterationStream = this.VisibilityUpdated;
        this.ColorAlterationStream = this.ColorUpdated;
        this.LineWidthAlterationStream = this.LineWidthUpdated;
        this.SelectionAlterationStream = this.SelectionUpdated;
    }

    /// <summary>
    /// Получение потока обновления состояния видимости.
    /// </summary>
    public IObservable<bool> GetVisibilityAlterationStream()
    {
        return this.VisibilityAlterationStream;
    }

    /// <summary>
    /// Получение потока обновления цвета.
    /// </summary>
    public IObservable<bool> GetColorAlterationStream()
    {
        return this.ColorAlterationStream;
    }

    /// <summary>
    /// Получение потока обновления ширины линии.
    /// </summary>
    public IObservable<bool> GetLineWidthAlterationStream()
    {
        return this.LineWidthAlterationStream;
    }

    public IObservable<bool> GetSelectionAlterationStream()
    {
        return this.SelectionAlterationStream;
    }

    public IReadOnlyList<Vector34> GetGeoPointList()
    {
        return this.GeoPoints;
    }

    private void SetGeoPointList(IReadOnlyList<Vector34> geoPoints)
    {
        // Keeps the caller's list rather than copying it, so later changes to that list show up in
        // GetVertices.
        this.GeoPoints = geoPoints;
    }

    public Color Color { get; private set; }

    public float LineWidth { get; private set; }

    public bool IsVisible { get; private set; }

    public bool IsSelected { get; private set; }

    public bool IsManuallySelected { get; private set; }

    public bool IsDelineated { get; private set; }

    private IReadOnlyList<Vector34> GeoPoints { get; set; }

    ItemList IPolygonShape.GetVertices()
    {
        // Capacity is preset to the point count; an empty point list yields an empty ItemList.
        IList<Vector32> vertices = new List<Vector32>(this.GetGeoPointList().Count);

        for (int i = 0; i < this.GetGeoPointList().Count; i++)
        {
            vertices.Add(VectorExtensions.ToDoubleVector(this.GetGeoPointList()[i]));
        }

        return new ItemList(vertices);
    }

    /// <summary>
    /// Обновление содержахимого - переопределение точек и последующее 
    /// и последующей оповещение потребителей.
    /// </summary>
    /// <param name="geoPoints">Новый набор точек.</param>
    public void RefreshGeoSpatialPointList(IReadOnlyList<Vector34> geoPoints)
    {
        this.SetGeoPointList(geoPoints);

        // Replacing the points signals on the visibility stream; there is no separate stream for
        // geometry.
        this.VisibilityUpdated.OnNext(true);
    }

    public IReadOnlyList<Vector34> GetPointList()
    {
        return this.GetGeoPointList();
    }

    /// <summary>
    /// Задание цвета.
    /// </summary>
    /// <param name="color">Новое значение цвета.</param>
    public void SetColor(Color color)
    {
        this.Color = color;

        // No setter compares old and new values, so setting an unchanged value still notifies
        // subscribers.
        this.ColorUpdated.OnNext(true);
    }

    /// <summary>
    /// Задание ширины линии.
    /// </summary>
    /// <param name="lineWidth">New значение ширины линии.</param>
    public void SetLineWidth(float lineWidth)
    {
        this.LineWidth = lineWidth;

        this.LineWidthUpdated.OnNext(true);
    }

    /// <summary>
    /// Задание характеристики видимости.
    /// </summary>
    /// <param name="isVisible">Новая характеристика видимости.</param>
    public void SetVisibility(bool isVisible)
    {
        this.IsVisible = isVisible;

        this.VisibilityUpdated.OnNext(true);
    }

    public void SetSelection(bool isSelected)
    {
        this.IsSelected = isSelected;

        // IsSelected, IsManuallySelected and IsDelineated share SelectionUpdated. A subscriber
        // cannot tell which flag changed and must read all three.
        this.SelectionUpdated.OnNext(true);
    }

    public void SetManualSelection(bool isManuallySelected)
    {
        this.IsManuallySelected = isManuallySelected;

        this.SelectionUpdated.OnNext(true);
    }

    public void SetDelineation(bool isDelineated)
    {
        this.IsDelineated = isDelineated;

        this.SelectionUpdated.OnNext(true);
    }
}
