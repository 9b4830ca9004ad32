/*
 * Keeps a snapshot of what lies under the pointer and the camera. Release recomputes it, and the
 * IItemSelectionState getters read it back. Release gets the viewpoint from the map controller and
 * turns the camera's selected origin into a screen position and then a ray. It resolves that ray
 * into a selected item, or failing that a ground hit, or a point along the ray. It also resolves
 * the screen centre and the ground under the eye, then pushes a thickness to the palette settings.
 * The getters only return fields, so they reflect the latest Release; before the first call every
 * field holds its default.
 */
using System;

internal sealed class BlockLayerTarget : BlockSource, IItemSelectionState
{
    private readonly IValueConverter2 valueConverter;
    private readonly ICameraState cameraState;
    private readonly IMapController mapController;
    private readonly IPaletteSettings paletteSettings;
    private readonly IConverterResolver converterResolver;

    private Measurement2? originPoint;
    private Measurement2? targetPoint;
    private Point2D? cursorPosition;
    private Vector32? selectedItem;
    private Vector32? hoveredItem;
    private Vector32 anchorPoint;
    private Vector32? centerPoint;
    private double zoomLevel;

    public BlockLayerTarget(IValueConverter2 valueConverter, ICameraState cameraState, IMapController mapController,
        IPaletteSettings paletteSettings, IConverterResolver converterResolver)
    {
        this.valueConverter = valueConverter;
        this.cameraState = cameraState;
        this.mapController = mapController;
        this.paletteSettings = paletteSettings;
        this.converterResolver = converterResolver;
    }

    Vector32? IItemSelectionState.GetSelectedItem()
    {
        return this.selectedItem;
    }

    Vector32? IItemSelectionState.GetHoveredItem()
    {
        return this.hoveredItem;
    }

    /// <summary>
    /// Returns anchorPoint, which Release always assigns, so unlike the other results it is never
    /// null.
    /// </summary>
    Vector32 IItemSelectionState.GetCurrentItem()
    {
        return this.anchorPoint;
    }

    /// <summary>
    /// Returns centerPoint, the item resolved under the screen centre in the latest Release, not an
    /// earlier selection.
    /// </summary>
    Vector32? IItemSelectionState.GetPreviousItem()
    {
        return this.centerPoint;
    }

    double IItemSelectionState.GetZoomLevel()
    {
        return this.zoomLevel;
    }

    Measurement2? IItemSelectionState.GetOriginPoint()
    {
        return this.originPoint;
    }

    Measurement2? IItemSelectionState.GetTargetPoint()
    {
        return this.targetPoint;
    }

    Point2D? IItemSelectionState.GetCursorPosition()
    {
        return this.cursorPosition;
    }

    void BlockSource.Release()
    {
        IPoint view = this.mapController.GetViewpoint();

        // Without a camera selection there is no cursor, and each pointer-based result below then
        // becomes null in turn.
        if (this.cameraState.IsSelected())
        {
            this.cursorPosition = this.cameraState.Transform(this.cameraState.GetOrigin());
        }
        else
        {
            this.cursorPosition = null;
        }

        // Each result needs the one before it: a ray only with a cursor, a converted measurement
        // only with a ray.
        this.originPoint = this.cursorPosition.HasValue
            ? view.CreateRay(this.cursorPosition.Value)
            : default(Measurement2?);

        this.targetPoint = this.originPoint.HasValue
            ? this.valueConverter.ConvertMeasurement(this.originPoint.Value)
            : default(Measurement2?);

        if (this.originPoint.HasValue)
        {
            Vector32? resolved = this.converterResolver.Resolve(this.originPoint.Value);

            if (resolved.HasValue)
            {
                this.selectedItem = resolved;
                this.anchorPoint = this.selectedItem.Value;
            }
            else
            {
                this.selectedItem = null;

                // Intersects the ray with the plane at height 0 whose normal is the Z axis.
                Vector32? groundPoint = FindGroundPoint(0d, this.originPoint.Value);

                if (groundPoint.HasValue)
                {
                    this.anchorPoint = groundPoint.Value;
                }
                else
                {
                    // When the ray misses that plane, the anchor falls back to the ray's Origin
                    // plus its Bounds vector scaled by 500.
                    this.anchorPoint = this.originPoint.Value.Origin
                        + VectorExtensions2.Scale(this.originPoint.Value.Bounds, 500d);
                }
            }
        }
        else
        {
            this.selectedItem = null;
            // With no pointer ray at all, the anchor is placed ahead of the viewpoint: its
            // location plus its forward vector scaled by 500.
            this.anchorPoint = view.GetLocation() + VectorExtensions2.Scale(view.GetForward(), 500d);
        }

        // hoveredItem is the selected item converted back through the value converter, and is null
        // whenever nothing is selected.
        this.hoveredItem = this.selectedItem.HasValue
            ? this.valueConverter.ConvertBack(this.selectedItem.Value)
            : default(Vector32?);

        Vector32 position = view.GetLocation();
        // Casts a ray through screen point (0.5, 0.5); centerPoint is null when CreateRay yields
        // no ray.
        Measurement2? center = view.CreateRay(new Point2D(0.5, 0.5));

        this.centerPoint = center.HasValue
            ? this.converterResolver.Resolve(center.Value)
            : default(Vector32?);

        // Resolves the terrain point under the eye from its X and Y only; that point's Z becomes
        // zoomLevel.
        Vector32 ground = this.converterResolver.Resolve(new Point2D(position.X, position.Y));
        this.zoomLevel = ground.Z;

        Color2 color = view as Color2;
        // A viewpoint that is a Color2 supplies its own view height. Otherwise thickness is the
        // eye's vertical distance to the ground: eye Z 120 over ground Z 20 gives 100, and Abs
        // keeps it positive if the eye is below.
        float thickness = color != null
            ? color.GetViewHeight()
            : (float)Math.Abs(position.Z - ground.Z);

        this.paletteSettings.SetThickness(thickness);
    }

    /// <summary>
    /// Builds a plane through (0, 0, height) with a Z-axis normal and returns the ray's hit on it,
    /// or whatever FindOrigin returns when there is none.
    /// </summary>
    private static Vector32? FindGroundPoint(double height, Measurement2 measurement)
    {
        var facet = new Facet(new Vector32(0d, 0d, height), Direction3D.UnitZ());

        return measurement.FindOrigin(facet);
    }
}
