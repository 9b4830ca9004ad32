/*
 * Holds two sets of styling values: the ones the user has selected and the ones last applied as
 * the active style. Each nullable Selection property setter stores its value and then calls a
 * propagate method. That method runs only when _mustPropagateChangesToService is true and the
 * value is non-null; it copies the value into the matching non-nullable Active property and sends
 * it to the drawing-style editor service. The propagate methods are async void, so a setter
 * returns once the service call has started, without waiting for it to finish. Several properties
 * read and write fields declared elsewhere in the class.
 */
using System;
using System.Windows.Media;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.WPF.Common.Color;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel.ViewModel;

internal partial class StylingViewModel : ViewModelBase
{
    /// <summary>
    /// Backing fields for the nullable selection values. A null is stored as given and leaves both
    /// the active style and the service unchanged.
    /// </summary>
    Color? _selectionLineColor;
    LineThickness? optionalSecondaryLineThickness;
    Color? _selectionPointSymbolColor;
    Color? _selectionContourLineColor;
    Color? _selectionTinLineColor;
    PointSymbolSize? _selectionPointSymbolSize;
    PointSymbolShape? _selectionPointSymbolShape;



    /// <summary>
    /// Worked example: setting 2.5 while propagation is on stores 2.5 in optionalScale.
    /// PropagateContourInterval then copies it to ActiveContourInterval, and so into scale, and
    /// passes 2.5 to SetOpacity.
    /// </summary>
    public double? SelectionContourInterval
    {
        get => optionalScale;
        set
        {
            optionalScale = value;
            PropagateContourInterval();
        }
    }
    public Color? SelectionContourLineColor
    {
        get => _selectionContourLineColor;
        set
        {
            _selectionContourLineColor = value;
            PropagateContourLineColor();
        }
    }
    public Color? SelectionLineColor
    {
        get => _selectionLineColor;
        set
        {
            _selectionLineColor = value;
            PropagateLineColor();
        }
    }
    public LineThickness? SelectionLineThickness
    {
        get => optionalSecondaryLineThickness;
        set
        {
            optionalSecondaryLineThickness = value;
            PropagateLineThickness();
        }
    }
    public Color? SelectionPointSymbolColor
    {
        get => _selectionPointSymbolColor;
        set
        {
            _selectionPointSymbolColor = value;
            PropagatePointSymbolColor();
        }
    }

    /// <summary>
    /// Unlike the other selection setters, the TIN thickness and color setters call
    /// OnSelectionTinLine...Changed handlers instead of one of the Propagate methods below.
    /// </summary>
    public LineThickness? SelectionTinLineThickness
    {
        get => optionalPrimaryLineThickness;
        set
        {
            optionalPrimaryLineThickness = value;
            OnSelectionTinLineThicknessChanged();
        }
    }

    public Color? SelectionTinLineColor
    {
        get => _selectionTinLineColor;
        set
        {
            _selectionTinLineColor = value;
            OnSelectionTinLineColorChanged();
        }
    }

    // The toggles (StylingViewModel.SelectionAndToggles.cs) pass these on themselves.
    public bool SelectionShowSurfaceTin { get => isGridVisible; set => isGridVisible = value; }

    /// <summary>
    /// These flags are plain pass-throughs to their fields, so setting them triggers no propagation
    /// or service call.
    /// </summary>
    public bool SelectionShowSurfaceContours { get => isDashed; set => isDashed = value; }

    public bool ContextualPointStylingIsVisible { get => isRounded; set => isRounded = value; }

    public bool ContextualLineStylingIsVisible { get => isShadowed; set => isShadowed = value; }

    public bool ContextualLineColorIsVisible { get => isSmoothed; set => isSmoothed = value; }

    public bool ContextualSurfaceStylingIsVisible { get => isInteractive; set => isInteractive = value; }

    public PointSymbolSize? SelectionPointSymbolSize
    {
        get => _selectionPointSymbolSize;
        set
        {
            _selectionPointSymbolSize = value;
            PropagatePointSymbolSize();
        }
    }

    public PointSymbolShape? SelectionPointSymbolShape
    {
        get => _selectionPointSymbolShape;
        set
        {
            _selectionPointSymbolShape = value;
            PropagatePointSymbolShape();
        }
    }

    /// <summary>
    /// Both checks must pass. With propagation off, only the selection field changes, so the
    /// selection and active values can differ until one of them is set again.
    /// </summary>
    async void PropagateContourInterval()
    {
        if (_mustPropagateChangesToService && SelectionContourInterval != null)
        {
            // The active value is assigned before the await, so it changes during the setter call
            // even though the service call finishes later.
            ActiveContourInterval = SelectionContourInterval.Value;
            await _drawStylingService.SetOpacity(SelectionContourInterval.Value);
        }
    }

    async void PropagateContourLineColor()
    {
        if (_mustPropagateChangesToService && SelectionContourLineColor != null)
        {
            ActiveContourLineColor = SelectionContourLineColor.Value;
            // The media Color is converted with ToColor before it reaches the service; line and
            // point colors are converted the same way below.
            await _drawStylingService.SetHaloColor(SelectionContourLineColor.Value.ToColor());
        }
    }

    async void PropagateLineColor()
    {
        if (_mustPropagateChangesToService && SelectionLineColor != null)
        {
            ActiveLineColor = SelectionLineColor.Value;
            await _drawStylingService.SetStrokeColor(SelectionLineColor.Value.ToColor());
        }
    }

    async void PropagateLineThickness()
    {
        if (_mustPropagateChangesToService && SelectionLineThickness != null)
        {
            ActiveLineThickness = SelectionLineThickness.Value;
            // Thickness, size and shape values go to the service as they are, with no conversion.
            await _drawStylingService.SetLineThickness(SelectionLineThickness.Value);
        }
    }

    async void PropagatePointSymbolColor()
    {
        if (_mustPropagateChangesToService && SelectionPointSymbolColor != null)
        {
            ActivePointSymbolColor = SelectionPointSymbolColor.Value;
            await _drawStylingService.UpdateBaseFillColorAsync(SelectionPointSymbolColor.Value.ToColor());
        }
    }

    async void PropagatePointSymbolSize()
    {
        if (_mustPropagateChangesToService && SelectionPointSymbolSize != null)
        {
            ActivePointSymbolSize = SelectionPointSymbolSize.Value;
            await _drawStylingService.SetPointSize(SelectionPointSymbolSize.Value);
        }
    }

    async void PropagatePointSymbolShape()
    {
        if (_mustPropagateChangesToService && SelectionPointSymbolShape != null)
        {
            ActivePointSymbolShape = SelectionPointSymbolShape.Value;
            await _drawStylingService.SetPointShape(SelectionPointSymbolShape.Value);
        }
    }

    #region Active Drawing Style
    /// <summary>
    /// ActiveContourInterval uses a different field than SelectionContourInterval: the selection is
    /// stored in optionalScale and the active value in scale. The two only match after propagation.
    /// </summary>
    [Reference]
    public double ActiveContourInterval { get => scale; set => scale = value; }

    [Reference]
    public Color ActiveContourLineColor { get; set; }

    [Reference]
    public Color ActiveLineColor { get; set; }

    /// <summary>
    /// Line thickness follows the same pattern: secondaryLineThickness is active,
    /// optionalSecondaryLineThickness is selected. The TIN thickness below uses
    /// primaryLineThickness and optionalPrimaryLineThickness.
    /// </summary>
    [Reference]
    public LineThickness ActiveLineThickness { get => secondaryLineThickness; set => secondaryLineThickness = value; }

    [Reference]
    public LineThickness ActiveTinLineThickness { get => primaryLineThickness; set => primaryLineThickness = value; }

    [Reference]
    public Color ActiveTinLineColor { get; set; }

    /// <summary>
    /// The active TIN and contour visibility flags use their own fields, separate from the
    /// selection toggles above, and nothing in this class copies one set to the other.
    /// </summary>
    [Reference]
    public bool ActiveShowSurfaceTin { get => isOutlineVisible; set => isOutlineVisible = value; }

    [Reference]
    public bool ActiveShowSurfaceContours { get => isLabelVisible; set => isLabelVisible = value; }

    [Reference]
    public Color ActivePointSymbolColor { get; set; }

    [Reference]
    public PointSymbolSize ActivePointSymbolSize { get; set; }

    [Reference]
    public PointSymbolShape ActivePointSymbolShape { get; set; }

    /// <summary>
    /// Both services are stored before Initialize is called. Every propagate method here sends its
    /// value through _drawStylingService.
    /// </summary>
    public StylingViewModel(IViewModelObservables viewModelObservables, ILengthConverter contourLineService, IDrawingStyleEditor drawingStylingService)
        : base(viewModelObservables, false)
    {
        _contourLineService = contourLineService;
        _drawStylingService = drawingStylingService;
        Initialize();
    }
    #endregion
}
