/*
 * Draws one or more profile lines (Y over distance X) in a ScottPlot WPF control, with a
 * mouse-following marker and export to bitmaps. A change to Profiles runs RefreshPlot, which
 * rebuilds the scatter plots, the legend, the X range used for clamping and the axis limits. Mouse
 * moves, wheel and right-button events run UpdateFocus, which draws a vertical line, a distance
 * label and one interpolated Y label per profile. It then reports focus and viewport to the
 * ProfileLineViewModel, as AxesChanged also does unless _ignoreAxisChangedFlag is set.
 * RenderPlotAndLegendToBitmap renders from a separate Plot copy, so exporting leaves the on-screen
 * plot untouched.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ScottPlot;
using ScottPlot.Plottable;
using ScottPlot.WPF;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.WPF.Common.Color;
using DorveTo.Core.WPF.ViewModel;
using DorveTo.Core.WPF.ViewModel.Helper;
using DorveTo.Core.WPF.ViewModel.ViewModel;
using Color = System.Drawing.Color;

namespace DorveTo.Vs.WPF.View.ProfileLine;

/// <summary>
/// Interaction logic for ProfileLineView.xaml
/// </summary>
public partial class ProfileLineView
{
    /// <summary>
    /// Theme colors are converted from WPF resources into System.Drawing colors because ScottPlot
    /// styling and plottables take System.Drawing colors.
    /// </summary>
    private readonly Color _foregroundColor;
    private readonly Color _gridLineColor;
    private readonly Color _backgroundColor;

    /// <summary>
    /// Created on the first UpdateFocus that shows a marker and set back to null by
    /// ClearFocusObjects, so null means no marker is on the plot.
    /// </summary>
    private VLine? _verticalMouseLine;
    private Annotation? _distanceAnnotation;
    /// <summary>
    /// First and last X of the first profile, set in RefreshPlot; GetCroppedMouseXCoordinates
    /// clamps the mouse position to this range.
    /// </summary>
    private double _plotMinX;
    private double _plotMaxX;
    /// <summary>
    /// One annotation per profile, in the order of GetSortedElevationAnnotationInfo; UpdateFocus
    /// updates them by index, so both lists must keep the same length.
    /// </summary>
    private readonly List<Annotation> _elevationAnnotations = new();
    /// <summary>
    /// Scatter plots in profile order, rebuilt on every RefreshPlot; the first one's Xs drive
    /// interpolation for all of them.
    /// </summary>
    private readonly List<ScatterPlot> _profilePlots = new();

    /// <summary>
    /// Makes the first RefreshPlot with profiles schedule one more full refresh.
    /// </summary>
    private bool _isFirstRender = true;

    /// <summary>
    /// ctor
    /// </summary>
    public ProfileLineView()
    {
        // The resource must exist and be a System.Windows.Media.Color, otherwise FindResource or
        // the cast throws.
        var resultColor = (System.Windows.Media.Color)this.FindResource(UiConstants.ForegroundColorKey);
        _foregroundColor = Color.FromArgb(resultColor.A, resultColor.R, resultColor.G, resultColor.B);
        // Alpha 32 of 255 gives the grid about 12.5% opacity of the foreground color.
        _gridLineColor = Color.FromArgb(32, _foregroundColor);
        
        var backgroundColor = (System.Windows.Media.Color)this.FindResource(UiConstants.BackgroundColorKey);
        _backgroundColor = Color.FromArgb(backgroundColor.A, backgroundColor.R, backgroundColor.G, backgroundColor.B);

        // InitPlot needs PlotControl, which exists only after InitializeComponent.
        InitializeComponent();
        InitPlot();
    }

    #region Scottplot

    private static readonly float DisplayScaleRatio = (float)DpiScaling.GetDpiScale();
    private static readonly float LabelSpacing = DisplayScaleRatio * 2;
    private static readonly float TickLabelFontSize = DisplayScaleRatio * 12;
    private static readonly float AxisLabelFontSize = DisplayScaleRatio * 16;
    private static readonly float NormalLineWidth = DisplayScaleRatio * 1;
    private static readonly float ThickLineWidth = DisplayScaleRatio * 2;
    /// <summary>
    /// Format used for every annotation number; it is resolved once through StringResolver.
    /// </summary>
    private static readonly string LabelNumberFormat = StringResolver.ResolveString(-1973035297);

    #endregion

    #region DepencyProperties

    /// <summary>
    /// <see cref="Profiles"/>
    /// </summary>
    public static readonly DependencyProperty ProfilesProperty =
        DependencyProperty.Register(nameof(Profiles),
            typeof(PlotableProfileInfo), typeof(ProfileLineView),
            new PropertyMetadata(new PlotableProfileInfo(true, new List<PlotableProfileLineItem>()), ProfilesPropertyChanged));

    /// <summary>
    /// Profiles to plot
    /// </summary>
    public PlotableProfileInfo Profiles
    {
        get => (PlotableProfileInfo)GetValue(ProfilesProperty);
        set => SetValue(ProfilesProperty, value);
    }

    private static void ProfilesPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
        // A null new value is ignored, leaving the previous plot on screen.
        if (source is not ProfileLineView profileLineView) return;
        if (e.NewValue is not PlotableProfileInfo plotableProfileInfo) return;

        // ResetToOverview decides whether the axes are autoscaled or the current limits are kept.
        profileLineView.RefreshPlot(plotableProfileInfo.ResetToOverview);
    }

    /// <summary>
    /// <see cref="LabelX"/>
    /// </summary>
    public static readonly DependencyProperty LabelXProperty =
        DependencyProperty.Register(nameof(LabelX),
            typeof(string), typeof(ProfileLineView),
            new PropertyMetadata(string.Empty, LabelXPropertyPropertyChanged));

    /// <summary>
    /// Sets label of x-Axis
    /// </summary>
    public string LabelX
    {
        get => (string)GetValue(LabelXProperty);
        set => SetValue(LabelXProperty, value);
    }

    private static void LabelXPropertyPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
        if (source is ProfileLineView profileLineView)
        {
            // The label is applied and rendered right away; the font size is pre-scaled for DPI.
            profileLineView.PlotControl.Plot.XAxis.Label(profileLineView.LabelX, fontSize: AxisLabelFontSize);
            profileLineView.PlotControl.Plot.Render();
        }
    }

    /// <summary>
    /// <see cref="LabelY"/>
    /// </summary>
    public static readonly DependencyProperty LabelYProperty =
        DependencyProperty.Register(nameof(LabelY),
            typeof(string), typeof(ProfileLineView),
            new PropertyMetadata(string.Empty, LabelYPropertyPropertyChanged));

    /// <summary>
    /// Sets label of y-Axis
    /// </summary>
    public string LabelY
    {
        get => (string)GetValue(LabelYProperty);
        set => SetValue(LabelYProperty, value);
    }

    private static void LabelYPropertyPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
        if (source is ProfileLineView profileLineView)
        {
            profileLineView.PlotControl.Plot.YAxis.Label(profileLineView.LabelY, fontSize: AxisLabelFontSize);
            profileLineView.PlotControl.Plot.Render();
        }
    }

    /// <summary>
    /// <see cref="DistanceUnit"/>
    /// </summary>
    public static readonly DependencyProperty DistanceUnitProperty =
        DependencyProperty.Register(nameof(DistanceUnit),
            typeof(string), typeof(ProfileLineView),
            new PropertyMetadata(string.Empty, DistanceUnitPropertyPropertyChanged));

    /// <summary>
    /// Sets Unit for bottom part of tooltip
    /// </summary>
    public string DistanceUnit
    {
        get => (string)GetValue(DistanceUnitProperty);
        set => SetValue(DistanceUnitProperty, value);
    }

    private static void DistanceUnitPropertyPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
        if (source is not ProfileLineView profileLineView) return;

        // A full rebuild also removes the focus labels, so they reappear with the new unit on the
        // next mouse move.
        profileLineView.RefreshPlot(true);
    }

    /// <summary>
    /// Returns a tuple with (plot, legend) rendered into bitmap
    /// </summary>
    /// <returns></returns>
    public (Bitmap? plot, Bitmap? legend) RenderPlotAndLegendToBitmap(bool showWatermark)
    {
        // Nothing to plot gives (null, null), and callers must handle both nulls.
        if (Profiles?.Profiles == null || Profiles.Profiles.Count == 0) return (null, null);
        
        // The copy gets normal line widths and an optional watermark without changing the
        // on-screen plot; Render(false) renders at full quality.
        var drawingPlot = GetPlotCopyForRenderingExternally(showWatermark);
        var drawingPlotImage = drawingPlot.Render(false);
        var legendImage = drawingPlot.RenderLegend(false);
        
        return (drawingPlotImage, legendImage);
    }

    #endregion

    #region Private Methods

    private void InitPlot()
    {
        var plot = PlotControl.Plot;
        var configuration = PlotControl.Configuration;

        // Tick labels use the UI number culture for decimal separators.
        plot.SetCulture(CultureHelper.GetNumberFormatUICulture());
        plot.Style(figureBackground: _backgroundColor, dataBackground: _backgroundColor, grid: _gridLineColor,
            tick: _foregroundColor, tickLabel: _foregroundColor, axisLabel: _foregroundColor);
        plot.Grid();
        plot.Legend(false, Alignment.LowerRight);
        // Keeps one X unit and one Y unit at the same pixel size, resolving mismatches by zooming
        // out.
        plot.AxisScaleLock(true, EqualScaleMode.ZoomOut);
        plot.XAxis.TickLabelStyle(fontSize: TickLabelFontSize);
        plot.XAxis.PixelSnap(true);
        plot.XAxis.Line(width: NormalLineWidth);
        plot.YAxis.TickLabelStyle(fontSize: TickLabelFontSize);
        plot.YAxis.PixelSnap(true);
        plot.YAxis.Line(width: NormalLineWidth);

        configuration.Quality = QualityMode.High;
        // The right button is used by EmitProfileViewInfoToViewModel to sync the viewport, so it
        // must not zoom.
        configuration.RightClickDragZoom = false;
        configuration.AllowDroppedFramesWhileDragging = true;
        configuration.DoubleClickBenchmark = false;
        // Sizes are already DPI-scaled by hand, so ScottPlot must not stretch them again.
        configuration.DpiStretch = false;

        // Starting with an empty list means the legend control never receives null.
        LegendControl.ProfileLegend = new List<ProfileLegendEntryDataModel>();

        FollowInViewportToggleButton.IsChecked = false;

        plot.AxisAuto();
        plot.Render();
    }

    /// <summary>
    /// Scales the watermark to a third of the plot's limiting side, keeping its aspect ratio.
    /// Example: image 200x100 (ratio 2) on a 600x400 plot (ratio 1.5) takes the else branch, giving
    /// width 198 and height 99. Returns null when a side truncates to 0.
    /// </summary>
    private Bitmap? GetWatermark(double plotWidth, double plotHeight)
    {
        var watermarkImage =
            new Bitmap(ResourceFacade.ReadResourceAsStream(PathConfiguration.DorveToBatchModeWatermark));
        var imageRatio = (double)watermarkImage.Width / watermarkImage.Height;
        var plotRatio = plotWidth / plotHeight;

        double newHeight, newWidth;
        // A relatively taller image is limited by height, a relatively wider one by width.
        if (imageRatio < plotRatio)
        {
            newHeight = plotHeight * .33;
            newWidth = ((double)watermarkImage.Width / watermarkImage.Height) * newHeight;
        }
        else
        {
            newWidth = plotWidth * .33;
            newHeight = ((double)watermarkImage.Height / watermarkImage.Width) * newWidth;
        }

        var height = (int)newHeight;
        var width = (int)newWidth;
        if (width > 0 && height > 0)
        {
            var bitmap = new Bitmap(watermarkImage, width, height);
            for (var x = 0; x < bitmap.Width; x++)
            for (var y = 0; y < bitmap.Height; y++)
            {
                var color = bitmap.GetPixel(x, y);
                // Each pixel keeps 30% of its alpha; a fully opaque pixel becomes 76.
                var additionalAlpha = (byte)(0.3 * color.A);
                bitmap.SetPixel(x, y, Color.FromArgb(additionalAlpha, color));
            }

            return bitmap;
        }

        return null;
    }

    /// <summary>
    /// Rebuilds all plottables from Profiles. When the current limits are kept, the flag suppresses
    /// AxesChanged so the rebuild is not reported to the view model as a user pan or zoom; a reset
    /// to overview is reported.
    /// </summary>
    private void RefreshPlot(bool resetToOverview)
    {
        _ignoreAxisChangedFlag = resetToOverview == false;
        var plot = PlotControl.Plot;
        // Captured before Clear so the same limits can be restored after the rebuild.
        var xAxisLimits = plot.GetAxisLimits();
        plot.Clear();
        _profilePlots.Clear();
        // Clear removed the focus plottables too, so their references are dropped here to make
        // UpdateFocus create new ones.
        ClearFocusObjects();

        if (Profiles?.Profiles != null && Profiles.Profiles.Count > 0)
        {
            var profileLineViewModel = this.DataContext as ProfileLineViewModel;

            var profiles = Profiles.Profiles;
            var maxY = float.MinValue;
            var minY = float.MaxValue;

            foreach (var profile in profiles)
            {
                // Each profile needs at least one point; Min on an empty array throws.
                var xValues = profile.Profile.Select(p => p.X).ToArray();
                var yValues = profile.Profile.Select(p => p.Y).ToArray();

                minY = Math.Min(minY, (float)yValues.Min());
                maxY = Math.Max(maxY, (float)yValues.Max());

                var drawColor = ToDrawColor(profile.Color);
                // Profiles that cannot be removed are drawn with the thick width.
                var lineWidth = profile.AllowRemove ? NormalLineWidth : ThickLineWidth;
                var plotProfileLine =
                    plot.AddScatter(xValues, yValues, drawColor, lineWidth, 5, MarkerShape.none, label: profile.StateName);
                _profilePlots.Add(plotProfileLine);
            }

            // The X range comes from the first profile only and assumes ascending X, so First and
            // Last are its minimum and maximum.
            var firstProfile = profiles[0].Profile;
            var minX = (float)firstProfile.First().X;
            var maxX = (float)firstProfile.Last().X;
            _plotMinX = minX;
            _plotMaxX = maxX;

            if (resetToOverview == false)
            {
                plot.SetAxisLimits(xAxisLimits);
            }
            else
            {
                plot.AxisAuto();
            }

            NoProfileMessage.Visibility = Visibility.Collapsed;
            PlotControl.Visibility = Visibility.Visible;
            // Applies the new plottables and limits to the control immediately.
            PlotControl.Refresh();

            if (profileLineViewModel != null)
            {
                // Every legend entry gets the full theme palette.
                var themeColors = ThemeColorHelper.DrawThemeColors.Select(color => color.ToMediaColor()).ToArray();

                LegendControl.ProfileLegend = profiles
                    .Select(profile =>
                        new ProfileLegendEntryDataModel(profile.StateId, profile.StateName, profile.AllowRemove,
                            new Microsoft.Expression.Interactivity.Core.ActionCommand(() => profileLineViewModel.RemoveState(profile.StateId)),
                            profile.Color.ToMediaColor(), themeColors))
                    .ToList();
            }

            // On the first render a second full refresh is queued at Input priority, so it runs
            // after pending layout and render work and the autoscale can use the control's real
            // size. Returning early leaves the flag set until that refresh clears it.
            if (_isFirstRender)
            {
                _isFirstRender = false;
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new System.Threading.ThreadStart(() => RefreshPlot(true)));
                return;
            }
        }
        else
        {
            NoProfileMessage.Visibility = Visibility.Visible;
            LegendControl.ProfileLegend = new List<ProfileLegendEntryDataModel>();
            PlotControl.Visibility = Visibility.Collapsed;
        }

        _ignoreAxisChangedFlag = false;
    }

    /// <summary>
    /// While true, PlotControl_OnAxesChanged does not forward axis changes to the view model.
    /// </summary>
    private bool _ignoreAxisChangedFlag;

    /// <summary>
    /// Sets the suppress flag for its own render calls and clears it afterwards, but only if it was
    /// the one that set it. A flag already held by RefreshPlot stays untouched.
    /// </summary>
    private void UpdateFocus()
    {
        var ignoreAxisChangedPreviously = _ignoreAxisChangedFlag == false;
        if (ignoreAxisChangedPreviously)
            _ignoreAxisChangedFlag = true;
        var plot = PlotControl.Plot;
        var xCoord = GetCroppedMouseXCoordinates();
        // Annotation positions are pixels inside the data area, so the data-area offset is removed
        // and LabelSpacing moves the text right of the line.
        var pixelX = plot.GetPixelX(xCoord) + LabelSpacing - plot.XAxis.Dims.DataOffsetPx;

        // A NaN position is treated as 0, which takes the branch that removes the marker.
        if (float.IsNaN(pixelX))
        {
            pixelX = 0;
        }

        if (pixelX > 0)
        {
            if (_verticalMouseLine != null)
            {
                _verticalMouseLine.X = xCoord;

                //update distance annotation
                _distanceAnnotation.X = pixelX;
                // The distance label sits at a negative Y, which places it LabelSpacing pixels
                // above the bottom of the data area.
                _distanceAnnotation.Label = xCoord.ToString(LabelNumberFormat) + " " + DistanceUnit;

                //update elevation annotations
                var elevationLabelInfo = GetSortedElevationAnnotationInfo(_profilePlots, xCoord);
                // Counts match the annotations made in the else branch, because a RefreshPlot that
                // changes the profiles also clears those annotations.
                for (int i = 0; i < elevationLabelInfo.Count; i++)
                {
                    var elevationInfo = elevationLabelInfo[i];
                    var elevationAnnotation = _elevationAnnotations[i];
                    elevationAnnotation.Label = elevationInfo.Item1.ToString(LabelNumberFormat) + " " + DistanceUnit;
                    elevationAnnotation.Font.Color = elevationInfo.Item2;
                    elevationAnnotation.X = pixelX;
                }

                PlotControl.Render();
            }
            else
            {
                _verticalMouseLine = plot.AddVerticalLine(xCoord, _foregroundColor);
                _distanceAnnotation =
                    plot.AddAnnotation(xCoord.ToString(LabelNumberFormat) + " " + DistanceUnit, pixelX, -LabelSpacing);
                _distanceAnnotation.Border = false;
                _distanceAnnotation.Background = false;
                _distanceAnnotation.Shadow = false;
                _distanceAnnotation.Font.Color = _foregroundColor;
                _distanceAnnotation.Font.Size = TickLabelFontSize;

                //add elevation annotations
                var elevationLabelInfo = GetSortedElevationAnnotationInfo(_profilePlots, xCoord);
                // Y labels are stacked from the top; at scale 1 they sit at 2, 16, 30 pixels and
                // so on.
                var y = LabelSpacing;

                foreach (var elevationInfo in elevationLabelInfo)
                {
                    var elevationAnnotation =
                        plot.AddAnnotation(elevationInfo.Item1.ToString(LabelNumberFormat) + " " + DistanceUnit, pixelX, y);
                    elevationAnnotation.Border = false;
                    elevationAnnotation.Background = false;
                    elevationAnnotation.Shadow = false;
                    elevationAnnotation.Font.Color = elevationInfo.Item2;
                    elevationAnnotation.Font.Size = TickLabelFontSize;
                    _elevationAnnotations.Add(elevationAnnotation);
                    y += TickLabelFontSize + LabelSpacing;
                }

                PlotControl.Render();
            }
        }
        else
        {
            ClearFocusObjects();
        }

        // Runs on every call, so the view model also learns when the marker was removed.
        EmitProfileViewInfoToViewModel();

        if (ignoreAxisChangedPreviously) _ignoreAxisChangedFlag = false;
    }

    /// <summary>
    /// Clamps the mouse X into the plotted range; with a range of 0..500, -20 becomes 0 and 700
    /// becomes 500.
    /// </summary>
    private double GetCroppedMouseXCoordinates()
    {
        var mouseCoordinates = PlotControl.GetMouseCoordinates();
        var max = Math.Max(_plotMinX, Math.Min(mouseCoordinates.x, _plotMaxX));
        return max;
    }

    /// <summary>
    /// Treats a pressed right button, or an axis change with the follow toggle on, as "down". Over
    /// and down sends focus point and viewport together. Otherwise it sends either a focus point or
    /// focus lost, and, if down (follow while the mouse is outside), only the viewport. NaN axis
    /// bounds skip the viewport update.
    /// </summary>
    private void EmitProfileViewInfoToViewModel(bool axesChanged = false)
    {
        if (DataContext is not ProfileLineViewModel profileLineViewModel) return;

        var mouseIsOver = PlotControl.IsMouseOver;
        var follow = axesChanged && FollowInViewportToggleButton.IsChecked == true;
        var mouseDown = Mouse.RightButton == MouseButtonState.Pressed || follow;
        if (mouseIsOver && mouseDown)
        {
            var plot = PlotControl.Plot;
            var min = plot.XAxis.Dims.Min;
            var max = plot.XAxis.Dims.Max;
            if (!double.IsNaN(min) && !double.IsNaN(max))
            {
                var xCoord = GetCroppedMouseXCoordinates();
                profileLineViewModel.UpdateViewportFocusPointAndPosition(xCoord, min, max);
            }
        }
        else
        {
            if (mouseIsOver)
            {
                var xCoord = GetCroppedMouseXCoordinates();
                profileLineViewModel.UpdateViewportFocusPoint(xCoord);
            }
            else
            {
                profileLineViewModel.HandleFocusLost();
            }

            if (mouseDown)
            {
                var plot = PlotControl.Plot;
                var min = plot.XAxis.Dims.Min;
                var max = plot.XAxis.Dims.Max;
                if (!double.IsNaN(min) && !double.IsNaN(max))
                {
                    profileLineViewModel.UpdateViewportPosition(min, max);
                }
            }
        }
    }

    private static System.Drawing.Color ToDrawColor(DorveTo.Core.Common.Toolkit.Color.Color toolkitColor)
    {
        return System.Drawing.Color.FromArgb(toolkitColor.Alpha, toolkitColor.Red, toolkitColor.Green, toolkitColor.Blue);
    }

    #endregion

    #region PlotControl

    private void PlotControl_OnMouseMove(object sender, MouseEventArgs e)
    {
        UpdateFocus();
    }

    /// <summary>
    /// The marker is removed even when no view model is bound.
    /// </summary>
    private void PlotControl_OnMouseLeave(object sender, MouseEventArgs e)
    {
        ClearFocusObjects();

        if (DataContext is not ProfileLineViewModel profileLineViewModel) return;
        
        profileLineViewModel.HandleFocusLost();
    }

    /// <summary>
    /// Removes the marker, the distance label and all Y labels if present, and renders in every
    /// case.
    /// </summary>
    private void ClearFocusObjects()
    {
        var plot = PlotControl.Plot;

        if (_verticalMouseLine != null)
        {
            plot.Remove(_verticalMouseLine);
            _verticalMouseLine = null;
        }

        if (_distanceAnnotation != null)
        {
            plot.Remove(_distanceAnnotation);
            _distanceAnnotation = null;
        }

        if (_elevationAnnotations.Any())
        {
            foreach (var elevationAnnotation in _elevationAnnotations)
            {
                plot.Remove(elevationAnnotation);
            }

            _elevationAnnotations.Clear();
        }

        PlotControl.Render();
    }

    /// <summary>
    /// Finds the segment and fraction on the first plot's Xs once, then linearly interpolates each
    /// plot's Ys there, so all profiles must share those X positions. Example: xs [0,10,20], x 15
    /// gives index 1 and 0.5; Ys [100,110,130] give 120.
    /// </summary>
    private static List<Tuple<double, System.Drawing.Color>> GetSortedElevationAnnotationInfo(
        List<ScatterPlot> profilePlots, double xCoord)
    {
        var sortedElevationLabelInfo = new List<Tuple<double, System.Drawing.Color>>();

        if (profilePlots.Any() == false) return sortedElevationLabelInfo;

        (int xIndexBeforeInterpolation, double normalizedDistanceToPreviousPoint) =
            GetXInterpolationInfo(profilePlots[0].Xs, xCoord);

        foreach (var profilePlot in profilePlots)
        {
            var yValueBefore = profilePlot.Ys[xIndexBeforeInterpolation];
            var yValueAfter = profilePlot.Ys[xIndexBeforeInterpolation + 1];

            var interpolatedY = yValueBefore +
                                normalizedDistanceToPreviousPoint * (yValueAfter - yValueBefore);

            sortedElevationLabelInfo.Add(new Tuple<double, System.Drawing.Color>(interpolatedY, profilePlot.Color));
        }

        // The comparer returns 1 when the first value is smaller, so the list ends up highest Y
        // first, matching the top-down label stack.
        sortedElevationLabelInfo.Sort(CompareTuplesAscending);

        return sortedElevationLabelInfo;

        int CompareTuplesAscending(Tuple<double, System.Drawing.Color> tuple1,
            Tuple<double, System.Drawing.Color> tuple2)
        {
            if (tuple1.Item1 < tuple2.Item1)
                return 1;

            if (tuple1.Item1 > tuple2.Item1)
                return -1;

            return 0;
        }
    }

    /// <summary>
    /// Returns the index of the segment start and the fraction (0..1) along it; xs must be
    /// ascending and hold at least two points. Below the first X gives (0,0), at or past the last
    /// gives (Length-2,1). An exact hit on xs[1]=10 in [0,10,20] stops at i=2 and gives (1,0).
    /// </summary>
    private static (int, double) GetXInterpolationInfo(double[] xs, double xCoord)
    {
        if (xCoord <= xs.First())
        {
            return (0, 0);
        }

        if (xCoord >= xs.Last())
        {
            return (xs.Length - 2, 1);
        }

        for (var i = 1; i < xs.Length; i++)
        {
            var xValue = xs[i];
            if (xValue <= xCoord) continue;

            var xAxisPreviousPoint = xs[i - 1];

            var normalizedDistanceToPreviousPoint = (xCoord - xAxisPreviousPoint) / (xValue - xAxisPreviousPoint);

            return (i - 1, normalizedDistanceToPreviousPoint);
        }

        return (xs.Length - 2, 1);
    }

    private void PlotControl_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        UpdateFocus();
    }

    private void PlotControl_OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Marking the press handled keeps it from reaching the plot control's own right-button
        // handling.
        e.Handled = true;
        UpdateFocus();
    }

    private void PlotControl_OnPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
        UpdateFocus();
    }

    private void PlotControl_OnAxesChanged(object sender, EventArgs e)
    {
        // Axis changes from panning or zooming are forwarded as axesChanged, which enables follow
        // mode.
        if (_ignoreAxisChangedFlag == false)
        {
            EmitProfileViewInfoToViewModel(true);
        }
    }

    private void OverviewButton_OnClick(object sender, RoutedEventArgs e)
    {
        RefreshPlot(true);
    }

    private void ShowInViewportButton_OnClick(object sender, RoutedEventArgs e)
    {
        var plot = PlotControl.Plot;

        if (DataContext is not ProfileLineViewModel profileLineViewModel) return;

        // Sends the currently visible X range as the viewport position on demand.
        profileLineViewModel.UpdateViewportPosition(plot.XAxis.Dims.Min, plot.XAxis.Dims.Max);
    }

    private void ShowVerticalLineToggleButton_OnClick(object sender, RoutedEventArgs e)
    {
        EmitProfileViewInfoToViewModel();
    }

    private void FollowInViewportToggleButton_OnClick(object sender, RoutedEventArgs e)
    {
        // Passing true lets turning on follow sync the viewport at once, even without a
        // right-button press.
        EmitProfileViewInfoToViewModel(true);
    }

    private void CopyProfileViewButton_OnClick(object sender, RoutedEventArgs e)
    {

        if (DataContext is not ProfileLineViewModel profileLineViewModel) return;
        var plot = PlotControl.Plot;
        profileLineViewModel.CopyProfileViewToClipBoard();
    }

    private void ProfileLineView_OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (DataContext is not ProfileLineViewModel profileLineViewModel) return;
        
        // Left and right arrows step through profiles; Handled stops focus navigation from moving
        // away.
        if (e.Key == Key.Left)
        {
            profileLineViewModel.SelectPreviousProfileCommand.Execute(null);
            e.Handled = true;
        }
        else if (e.Key == Key.Right)
        {
            profileLineViewModel.SelectNextProfileCommand.Execute(null);
            e.Handled = true;
        }
    }

    private void ProfileLineView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Takes keyboard focus on click so the arrow keys reach the PreviewKeyDown handler.
        if (IsKeyboardFocusWithin == false) _ = Keyboard.Focus(this);
    }

    #endregion

    #region Get Plot for rendering

    /// <summary>
    /// Builds a separate Plot of the same size; scatter plots are recreated with the normal width,
    /// so thick lines do not show in the export. Other plottables are added as the same instances.
    /// </summary>
    private Plot GetPlotCopyForRenderingExternally(bool showWatermark)
    {
        var plot = PlotControl.Plot;
        var settings = plot.GetSettings(true);

        var drawingPlot = new Plot(settings.Width, settings.Height);
        foreach (var plottable in plot.GetPlottables())
        {
            if (plottable is ScatterPlot scatterPlot)
            {
                var customPlottable = new ScatterPlot(scatterPlot.Xs, scatterPlot.Ys, scatterPlot.XError,
                    scatterPlot.YError)
                {
                    Color = scatterPlot.Color,
                    Label = scatterPlot.Label,
                    MarkerShape = scatterPlot.MarkerShape,
                    LineStyle = scatterPlot.LineStyle,
                    MarkerSize = scatterPlot.MarkerSize,
                    LineWidth = NormalLineWidth
                };
                drawingPlot.Add(customPlottable);
            }
            else
            {
                drawingPlot.Add(plottable);
            }
        }

        drawingPlot.XLabel(settings.XAxis.Label());
        drawingPlot.XAxis.LabelStyle(fontSize: AxisLabelFontSize);
        drawingPlot.XAxis.TickLabelStyle(fontSize: TickLabelFontSize);
        drawingPlot.XAxis.Line(width: NormalLineWidth);

        drawingPlot.YLabel(settings.YAxis.Label());
        drawingPlot.YAxis.LabelStyle(fontSize: AxisLabelFontSize);
        drawingPlot.YAxis.TickLabelStyle(fontSize: TickLabelFontSize);
        drawingPlot.YAxis.Line(width: NormalLineWidth);

        // The title comes from the top axis label, drawn bold.
        drawingPlot.Title(settings.XAxis2.Label(), true);
        drawingPlot.Legend(false, Alignment.LowerRight).FontSize = TickLabelFontSize;

        var limits = plot.GetAxisLimits();
        // The export shows exactly the on-screen view.
        drawingPlot.SetAxisLimits(limits.XMin, limits.XMax, limits.YMin, limits.YMax);

        if (showWatermark == false) return drawingPlot;

        //draw watermark at lower right corner
        var watermarkImage = GetWatermark(plot.Width, plot.Height);
        if (watermarkImage != null)
        {
            // An inset of 1% of the X span, used on both axes, keeps the watermark off the corner;
            // X 0..1000 gives 10 units.
            var ditherX = (limits.XMax - limits.XMin) * 0.01;
            var watermarkPositionX = limits.XMax - ditherX;
            var watermarkPositionY = limits.YMin + ditherX;

            var watermark = drawingPlot.AddImage(watermarkImage, watermarkPositionX, watermarkPositionY);
            watermark.Alignment = Alignment.LowerRight;
        }

        return drawingPlot;
    }

    #endregion
}
