/*
 * Holds the current drawing style (point symbols, polylines, TIN and contour lines, text and
 * measurement styling) and ties each value to a keyed setting on an EventBus. The constructor
 * registers a default for each key with Cache and subscribes a private callback to the result.
 * Those callbacks are the only code that assigns the cached properties. The explicit DrawingStyle
 * setters leave the properties alone and write the new value back through SetCache, so a property
 * changes only when its subscription delivers the value. The contour interval is the exception: it
 * is held locally and assigned directly.
 */
#pragma warning disable

namespace DorveTo.Core.Engine.Logic.Impl.UserSetting
{
    using System;
    using DorveTo.Core.Common.Domain.Drawing;
    using DorveTo.Core.Common.Toolkit.Color;

    /// <summary>
    /// Provides DrawingStyle.
    /// </summary>
    /// <inheritdoc cref="DrawingStyle" />
    internal class DrawingStylingSettingService : DrawingStyle
    {
        /// <summary>
        /// Kept so the DrawingStyle setters can write values back later; the constructor subscribes
        /// through its parameter instead.
        /// </summary>
        private readonly EventBus _identitySettingService;

        #region DefaultValue

        /// <summary>
        /// Shared default for point symbols, polylines and TIN lines. It must stay declared above
        /// the three fields that copy it, because static initializers run in textual order. A field
        /// placed above it would copy the still-unassigned default value of Color.
        /// </summary>
        private static readonly Color DefaultSurveyObjectColor = Colors.Yellow;

        private static readonly Color _defaultPointSymbolColor = DefaultSurveyObjectColor;

        private static readonly PointSymbolShape _defaultPointSymbolShape = PointSymbolShape.Crosshair;

        private static readonly PointSymbolSize _defaultPointSymbolSize =
            PointSymbolSize.Normal;

        private static readonly Color _defaultPolylineColor = DefaultSurveyObjectColor;

        private static readonly LineThickness _defaultPolylineThickness = LineThickness.Normal;

        private static readonly Color _defaultTinLineColor = DefaultSurveyObjectColor;

        private static readonly Color _defaultContourLineColor = Colors.Black;

        /// <summary>
        /// Applied directly in the constructor and never registered with the bus, unlike every
        /// other default here.
        /// </summary>
        private static readonly double _defaultContourInterval = 1.0;

        /// <summary>
        /// A new style shows the TIN and hides contours until settings say otherwise.
        /// </summary>
        private static readonly bool _defaultShowSurfaceTin = true;

        private static readonly bool _defaultShowSurfaceContours = false;

        private static readonly LineThickness _defaultTinLineThickness = LineThickness.Normal;

        private static readonly Color _defaultTemporaryVertexColor = Colors.White;

        private static readonly Color _defaultTemporaryLineSegmentColor = Colors.White;

        private static readonly Color _defaultTextColor = Colors.Yellow;

        private static readonly TextSize _defaultTextSize = TextSize.Normal;

        private static readonly Color _defaultMeasurementLineColor = Colors.Yellow;

        private static readonly Color _defaultMeasurementTextColor = Colors.Yellow;

        private static readonly TextSize _defaultMeasurementTextSize = TextSize.Normal;


        /// <summary>
        /// The slope style defaults to showing both ratio and slope.
        /// </summary>
        private static readonly SlopeMeasurementStyle
            _defaultMeasurementSlopeStyle = SlopeMeasurementStyle.RatioAndSlope;


        #endregion

        #region Value

        /// <summary>
        /// Each property has a private setter. The callbacks in the IdentitySetter region assign
        /// them, except ContourInterval, which its own DrawingStyle setter assigns.
        /// </summary>
        public Color PointSymbolColor { get; private set; }

        public PointSymbolShape PointSymbolShape { get; private set; }

        public PointSymbolSize PointSymbolSize { get; private set; }

        public Color PolylineColor { get; private set; }

        public LineThickness PolyLineThickness { get; private set; }

        public Color TemporaryVertexColor { get; private set; }

        public Color TemporaryLineSegmentColor { get; private set; }

        public Color TinLineColor { get; private set; }

        public Color ContourLineColor { get; private set; }

        public Color MeasurementLineColor { get; private set; }

        public Color MeasurementTextColor { get; private set; }

        public TextSize MeasurementTextSize { get; private set; }

        public SlopeMeasurementStyle MeasurementSlopeStyle { get; private set; }

        /// <summary>
        /// This is the only value with no setting key. Changes to it stay inside this instance,
        /// never reach the bus, and each new instance starts again at 1.0.
        /// </summary>
        public double ContourInterval { get; private set; }

        public LineThickness TinLineThickness { get; private set; }

        public bool ShowSurfaceTin { get; private set; }

        public bool ShowSurfaceContours { get; private set; }

        public Color TextColor { get; private set; }

        public TextSize TextSize { get; private set; }

        #endregion

        /// <summary>
        /// Each style value follows its stored setting, and takes its default until one is stored.
        /// </summary>
        public DrawingStylingSettingService(EventBus identitySettingService)
        {
            // Stored before the subscriptions below so that the setters can write back as soon as
            // any callback runs.
            this._identitySettingService = identitySettingService;
            // Assigned here because no Cache call covers the contour interval.
            this.ContourInterval = _defaultContourInterval;

            // Each line pairs a setting key, its default and the callback that copies delivered
            // values into the matching property. When and in what order values reach the callbacks
            // is decided by Cache and Subscribe on the bus. Adding a style value needs a key, a
            // default field, a property, a setter and a callback, all kept in step with a line
            // here.
            identitySettingService.Cache(DrawingSettingKey.PointSymbolColor, _defaultPointSymbolColor).Subscribe(CreateNewPointSymbolColor);
            identitySettingService.Cache(DrawingSettingKey.PointSymbolShape, _defaultPointSymbolShape).Subscribe(CreateNewPointSymbolShape);
            identitySettingService.Cache(DrawingSettingKey.PointSymbolSize, _defaultPointSymbolSize).Subscribe(CreateNewPointSymbolSize);
            identitySettingService.Cache(DrawingSettingKey.PolylineColor, _defaultPolylineColor).Subscribe(CreateNewPolylineColor);
            identitySettingService.Cache(DrawingSettingKey.PolylineThickness, _defaultPolylineThickness).Subscribe(CreateNewPolylineThickness);
            identitySettingService.Cache(DrawingSettingKey.TemporaryVertexColor, _defaultTemporaryVertexColor).Subscribe(CreateNewTemporaryVertexColor);
            identitySettingService.Cache(DrawingSettingKey.TemporaryLineSegmentColor, _defaultTemporaryLineSegmentColor).Subscribe(CreateNewTemporaryLineSegmentColor);
            identitySettingService.Cache(DrawingSettingKey.TinLineColor, _defaultTinLineColor).Subscribe(CreateNewTinLineColor);
            identitySettingService.Cache(DrawingSettingKey.ContourLineColor, _defaultContourLineColor).Subscribe(CreateNewContourLineColor);
            identitySettingService.Cache(DrawingSettingKey.TinLineThickness, _defaultTinLineThickness).Subscribe(CreateNewTinLineThickness);
            identitySettingService.Cache(DrawingSettingKey.ShowSurfaceTin, _defaultShowSurfaceTin).Subscribe(CreateNewShowSurfaceTin);
            identitySettingService.Cache(DrawingSettingKey.ShowSurfaceContours, _defaultShowSurfaceContours).Subscribe(CreateNewShowSurfaceContours);
            identitySettingService.Cache(DrawingSettingKey.TextColor, _defaultTextColor).Subscribe(CreateNewTextColor);
            identitySettingService.Cache(DrawingSettingKey.TextSize, _defaultTextSize).Subscribe(CreateNewTextSize);
            identitySettingService.Cache(DrawingSettingKey.MeasurementLineColor, _defaultMeasurementLineColor).Subscribe(CreateNewMeasurementLineColor);
            identitySettingService.Cache(DrawingSettingKey.MeasurementTextColor, _defaultMeasurementTextColor).Subscribe(CreateNewMeasurementTextColor);
            identitySettingService.Cache(DrawingSettingKey.MeasurementTextSize, _defaultMeasurementTextSize).Subscribe(CreateNewMeasurementTextSize);
            identitySettingService.Cache(DrawingSettingKey.MeasurementSlopeStyle, _defaultMeasurementSlopeStyle).Subscribe(CreateNewMeasurementSlopeStyle);
        }


        /// <summary>
        /// This is an explicit interface implementation, so callers reach it only through a
        /// DrawingStyle reference. It writes the key and does not assign PointSymbolColor. For
        /// example, after SetPointSymbolColor(Colors.White), the property reads White only once the
        /// bus has passed the value to CreateNewPointSymbolColor.
        /// </summary>
        void DrawingStyle.SetPointSymbolColor(Color newPointSymbolColor)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.PointSymbolColor,
                                                               newPointSymbolColor);
        }

        void DrawingStyle.SetPointSymbolShape(PointSymbolShape newPointSymbolShape)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.PointSymbolShape,
                                                               newPointSymbolShape);
        }

        void DrawingStyle.SetPointSymbolSize(PointSymbolSize newPointSymbolSize)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.PointSymbolSize,
                                                               newPointSymbolSize);
        }

        void DrawingStyle.SetPolylineColor(Color newPolylineColor)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.PolylineColor,
                                                               newPolylineColor);
        }

        /// <summary>
        /// It writes the PolylineThickness key, and the subscription then updates
        /// PolyLineThickness, whose name is cased differently.
        /// </summary>
        void DrawingStyle.SetPolylineThickness(LineThickness newLineThickness)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.PolylineThickness,
                                                               newLineThickness);
        }

        void DrawingStyle.SetTemporaryVertexColor(Color newTemporaryVertexColor)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.TemporaryVertexColor,
                                                               newTemporaryVertexColor);
        }

        /// <summary>
        /// Like the other setters, this routes through the bus rather than assigning
        /// TemporaryLineSegmentColor here.
        /// </summary>
        void DrawingStyle.SetTemporaryLineSegmentColor(Color newTemporaryLineSegmentColor)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.TemporaryLineSegmentColor,
                                                               newTemporaryLineSegmentColor);
        }
        
        void DrawingStyle.SetTinLineColor(Color newTinLineColor)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.TinLineColor,
                                                               newTinLineColor);
        }

        void DrawingStyle.SetContourLineColor(Color newContourLineColor)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.ContourLineColor,
                                                               newContourLineColor);
        }

        /// <summary>
        /// This assigns the property immediately with no check, so zero or negative intervals are
        /// kept as given. The value is not passed to SetCache, so other listeners on the bus never
        /// see it.
        /// </summary>
        void DrawingStyle.SetContourInterval(double newContourInterval)
        {
            this.ContourInterval = newContourInterval;
        }

        /// <summary>
        /// It writes TinLineThickness to the bus; the property follows when the subscription
        /// registered in the constructor fires.
        /// </summary>
        void DrawingStyle.SetTinLineThickness(
                    LineThickness newTinLineThickness)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.TinLineThickness,
                                                               newTinLineThickness);
        }

        /// <summary>
        /// These two flags switch the TIN and contour display. Each goes through its own key, so
        /// they can be set independently.
        /// </summary>
        void DrawingStyle.SetShowSurfaceTin(bool newShowSurfaceTin)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.ShowSurfaceTin,
                                                               newShowSurfaceTin);
        }

        void DrawingStyle.SetShowSurfaceContours(bool newShowSurfaceContours)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.ShowSurfaceContours,
                                                               newShowSurfaceContours);
        }

        void DrawingStyle.SetTextColor(Color newTextColor)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.TextColor,
                                                               newTextColor);
        }

        void DrawingStyle.SetTextSize(TextSize newTextSize)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.TextSize,
                                                               newTextSize);
        }

        /// <summary>
        /// The measurement setters follow the same pattern: they store the value under its key and
        /// wait for the subscription to update the property.
        /// </summary>
        void DrawingStyle.SetMeasurementLineColor(
            Color newMeasurementLineColor)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.MeasurementLineColor,
                                                               newMeasurementLineColor);
        }

        void DrawingStyle.SetMeasurementTextColor(
            Color newMeasurementTextColor)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.MeasurementTextColor,
                                                               newMeasurementTextColor);
        }

        void DrawingStyle.SetMeasurementTextSize(TextSize newMeasurementTextSize)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.MeasurementTextSize,
                                                               newMeasurementTextSize);
        }

        /// <summary>
        /// The slope style is an enum value stored as is; no range is checked here.
        /// </summary>
        void DrawingStyle.SetMeasurementSlopeStyle(
            SlopeMeasurementStyle newMeasurementSlopeStyle)
        {
            this._identitySettingService.SetCache(DrawingSettingKey.MeasurementSlopeStyle,
                                                               newMeasurementSlopeStyle);
        }

        #region IdentitySetter

        /// <summary>
        /// The callbacks do nothing but assign. Each one receives every value the bus delivers for
        /// its key, including the first value obtained from Cache.
        /// </summary>
        private void CreateNewPointSymbolColor(Color newPointSymbolColor)
            => PointSymbolColor = newPointSymbolColor;

        private void CreateNewPointSymbolShape(PointSymbolShape newPointSymbolShape)
            => PointSymbolShape = newPointSymbolShape;

        private void CreateNewPointSymbolSize(PointSymbolSize newPointSymbolSize)
            => PointSymbolSize = newPointSymbolSize;

        private void CreateNewPolylineColor(Color newPolylineColor)
            => PolylineColor = newPolylineColor;

        /// <summary>
        /// It assigns PolyLineThickness, the property read by drawing code. It pairs with the
        /// PolylineThickness key.
        /// </summary>
        private void CreateNewPolylineThickness(LineThickness newLineThickness)
            => PolyLineThickness = newLineThickness;

        private void CreateNewTemporaryVertexColor(Color newTemporaryVertexColor)
            => TemporaryVertexColor = newTemporaryVertexColor;

        private void CreateNewTemporaryLineSegmentColor(Color newTemporaryLineSegmentColor)
            => TemporaryLineSegmentColor = newTemporaryLineSegmentColor;


        private void CreateNewTinLineColor(Color newTinLineColor)
            => TinLineColor = newTinLineColor;

        private void CreateNewContourLineColor(Color newContourLineColor)
            => ContourLineColor = newContourLineColor;

        private void CreateNewTinLineThickness(LineThickness newTinLineThickness)
            => TinLineThickness = newTinLineThickness;

        /// <summary>
        /// A true value shows the TIN and false hides it. Nothing here links this flag to
        /// ShowSurfaceContours.
        /// </summary>
        private void CreateNewShowSurfaceTin(bool newShowSurfaceTin)
            => ShowSurfaceTin = newShowSurfaceTin;

        private void CreateNewShowSurfaceContours(bool newShowSurfaceContours)
            => ShowSurfaceContours = newShowSurfaceContours;

        private void CreateNewTextColor(Color newTextColor)
            => TextColor = newTextColor;

        private void CreateNewTextSize(TextSize newTextSize)
            => TextSize = newTextSize;

        private void CreateNewMeasurementLineColor(Color newMeasurementLineColor)
            => MeasurementLineColor = newMeasurementLineColor;

        private void CreateNewMeasurementTextColor(Color newMeasurementTextColor)
            => MeasurementTextColor = newMeasurementTextColor;

        private void CreateNewMeasurementTextSize(TextSize newMeasurementTextSize)
            => MeasurementTextSize = newMeasurementTextSize;

        /// <summary>
        /// This is the last callback; its key was registered last in the constructor.
        /// </summary>
        private void CreateNewMeasurementSlopeStyle(SlopeMeasurementStyle newMeasurementSlopeStyle)
            => MeasurementSlopeStyle = newMeasurementSlopeStyle;

        #endregion
    }
}
