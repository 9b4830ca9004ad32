// Stand-in for ScottPlot 4 (the plotting library under the ScottPlot.WPF control), which no registry
// serves at version 4: the Plot and its axes as DorveTo's profile view calls them. It keeps the
// plottables and the axis limits, maps data to pixels and renders a plain System.Drawing bitmap.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using ScottPlot.Plottable;

namespace ScottPlot
{
    public enum Alignment { UpperLeft, UpperRight, UpperCenter, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerRight, LowerCenter }

    public enum EqualScaleMode { Disabled, PreserveX, PreserveY, ZoomOut }

    public enum QualityMode { Low, High, LowWhileDragging }

    public enum MarkerShape { none, filledCircle, filledSquare, openCircle, openSquare }

    public enum LineStyle { None, Solid, Dash, Dot }

    /// <summary>The four limits of the data area.</summary>
    public readonly struct AxisLimits
    {
        public AxisLimits(double xMin, double xMax, double yMin, double yMax)
        {
            XMin = xMin; XMax = xMax; YMin = yMin; YMax = yMax;
        }

        public double XMin { get; }
        public double XMax { get; }
        public double YMin { get; }
        public double YMax { get; }
    }

    /// <summary>The limits and pixel layout of one axis.</summary>
    public class AxisDimensions
    {
        public double Min { get; internal set; } = double.NaN;
        public double Max { get; internal set; } = double.NaN;
        /// <summary>Pixels between the figure's edge and the data area along this axis.</summary>
        public float DataOffsetPx { get; internal set; }
        public float DataSizePx { get; internal set; }
        public double Span => Max - Min;
    }

    /// <summary>One axis: its label, its look and its dimensions.</summary>
    public class Axis
    {
        private string _label = string.Empty;

        public AxisDimensions Dims { get; } = new();
        internal float LabelFontSize { get; private set; } = 16;
        internal float TickFontSize { get; private set; } = 12;
        internal float LineWidth { get; private set; } = 1;
        internal bool Snap { get; private set; }

        /// <summary>Sets the label (and its size) when one is given; returns the label.</summary>
        public string Label(string label = null, Color? color = null, float? size = null, bool? bold = null,
            string fontName = null, float? fontSize = null)
        {
            if (label != null) _label = label;
            if ((fontSize ?? size) is float s) LabelFontSize = s;
            return _label;
        }

        public void LabelStyle(Color? color = null, string fontName = null, float? fontSize = null)
        {
            if (fontSize is float s) LabelFontSize = s;
        }

        public void TickLabelStyle(Color? color = null, string fontName = null, float? fontSize = null)
        {
            if (fontSize is float s) TickFontSize = s;
        }

        public void PixelSnap(bool enable) => Snap = enable;

        public void Line(bool? visible = null, Color? color = null, float? width = null)
        {
            if (width is float w) LineWidth = w;
        }
    }

    /// <summary>The legend's settings.</summary>
    public class Legend
    {
        public bool IsVisible { get; set; }
        public Alignment Location { get; set; }
        public float FontSize { get; set; } = 12;
    }

    /// <summary>A copy of a plot's layout, for rebuilding it elsewhere.</summary>
    public class Settings
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public Axis XAxis { get; internal set; }
        public Axis YAxis { get; internal set; }
        public Axis XAxis2 { get; internal set; }
    }

    /// <summary>A plot: plottables drawn into a data area bounded by the axes' limits.</summary>
    public class Plot
    {
        private const float LeftMargin = 60, RightMargin = 10, TopMargin = 30, BottomMargin = 45;
        private readonly List<IPlottable> _plottables = new();
        private readonly Legend _legend = new();
        private CultureInfo _culture = CultureInfo.CurrentCulture;
        private Color _figureBackground = Color.White, _dataBackground = Color.White, _grid = Color.LightGray,
            _tick = Color.Black, _tickLabel = Color.Black, _axisLabel = Color.Black;
        private bool _gridVisible = true;
        private bool _titleBold;
        private EqualScaleMode _equalScale = EqualScaleMode.Disabled;

        public Plot(int width = 800, int height = 600)
        {
            Resize(width, height);
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public Axis XAxis { get; } = new();
        public Axis YAxis { get; } = new();
        public Axis XAxis2 { get; } = new();

        public void Resize(int width, int height)
        {
            Width = Math.Max(1, width);
            Height = Math.Max(1, height);
            XAxis.Dims.DataOffsetPx = LeftMargin;
            XAxis.Dims.DataSizePx = Math.Max(1, Width - LeftMargin - RightMargin);
            YAxis.Dims.DataOffsetPx = TopMargin;
            YAxis.Dims.DataSizePx = Math.Max(1, Height - TopMargin - BottomMargin);
            ApplyEqualScale();
        }

        public void SetCulture(CultureInfo culture) => _culture = culture;

        public void Style(Color? figureBackground = null, Color? dataBackground = null, Color? grid = null,
            Color? tick = null, Color? tickLabel = null, Color? axisLabel = null)
        {
            _figureBackground = figureBackground ?? _figureBackground;
            _dataBackground = dataBackground ?? _dataBackground;
            _grid = grid ?? _grid;
            _tick = tick ?? _tick;
            _tickLabel = tickLabel ?? _tickLabel;
            _axisLabel = axisLabel ?? _axisLabel;
        }

        public void Grid(bool enable = true) => _gridVisible = enable;

        public Legend Legend(bool enable = true, Alignment? location = null)
        {
            _legend.IsVisible = enable;
            _legend.Location = location ?? _legend.Location;
            return _legend;
        }

        public void AxisScaleLock(bool enable, EqualScaleMode scaleMode = EqualScaleMode.PreserveY)
        {
            _equalScale = enable ? scaleMode : EqualScaleMode.Disabled;
            ApplyEqualScale();
        }

        public void XLabel(string label) => XAxis.Label(label);

        public void YLabel(string label) => YAxis.Label(label);

        public void Title(string label, bool? bold = null)
        {
            XAxis2.Label(label);
            _titleBold = bold ?? _titleBold;
        }

        public ScatterPlot AddScatter(double[] xs, double[] ys, Color? color = null, float lineWidth = 1,
            float markerSize = 5, MarkerShape markerShape = MarkerShape.filledCircle, LineStyle lineStyle = LineStyle.Solid,
            string label = null)
        {
            var scatter = new ScatterPlot(xs, ys)
            {
                Color = color ?? Color.Blue, LineWidth = lineWidth, MarkerSize = markerSize,
                MarkerShape = markerShape, LineStyle = lineStyle, Label = label
            };
            Add(scatter);
            return scatter;
        }

        public VLine AddVerticalLine(double x, Color? color = null, float width = 1)
        {
            var line = new VLine { X = x, Color = color ?? Color.Black, LineWidth = width };
            Add(line);
            return line;
        }

        public Annotation AddAnnotation(string label, double x, double y)
        {
            var annotation = new Annotation { Label = label, X = x, Y = y };
            Add(annotation);
            return annotation;
        }

        public Plottable.Image AddImage(Bitmap bitmap, double x, double y)
        {
            var image = new Plottable.Image { Bitmap = bitmap, X = x, Y = y };
            Add(image);
            return image;
        }

        public void Add(IPlottable plottable) => _plottables.Add(plottable);

        public void Remove(IPlottable plottable) => _plottables.Remove(plottable);

        public void Clear() => _plottables.Clear();

        public IPlottable[] GetPlottables() => _plottables.ToArray();

        public Settings GetSettings(bool showWarning = true) =>
            new() { Width = Width, Height = Height, XAxis = XAxis, YAxis = YAxis, XAxis2 = XAxis2 };

        public AxisLimits GetAxisLimits() => new(XAxis.Dims.Min, XAxis.Dims.Max, YAxis.Dims.Min, YAxis.Dims.Max);

        public void SetAxisLimits(AxisLimits limits) =>
            SetAxisLimits(limits.XMin, limits.XMax, limits.YMin, limits.YMax);

        public void SetAxisLimits(double? xMin = null, double? xMax = null, double? yMin = null, double? yMax = null)
        {
            if (xMin is double x0 && !double.IsNaN(x0)) XAxis.Dims.Min = x0;
            if (xMax is double x1 && !double.IsNaN(x1)) XAxis.Dims.Max = x1;
            if (yMin is double y0 && !double.IsNaN(y0)) YAxis.Dims.Min = y0;
            if (yMax is double y1 && !double.IsNaN(y1)) YAxis.Dims.Max = y1;
            ApplyEqualScale();
        }

        /// <summary>Fits the limits to the data of the scatter plots, with a margin.</summary>
        public void AxisAuto(double horizontalMargin = .05, double verticalMargin = .1)
        {
            var scatters = _plottables.OfType<ScatterPlot>().Where(s => s.Xs.Length > 0).ToList();
            if (scatters.Count == 0)
            {
                SetAxisLimits(-10, 10, -10, 10);
                return;
            }
            var xMin = scatters.Min(s => s.Xs.Min());
            var xMax = scatters.Max(s => s.Xs.Max());
            var yMin = scatters.Min(s => s.Ys.Min());
            var yMax = scatters.Max(s => s.Ys.Max());
            var xPad = (xMax - xMin) * horizontalMargin / 2;
            var yPad = (yMax - yMin) * verticalMargin / 2;
            if (xPad == 0) xPad = 1;
            if (yPad == 0) yPad = 1;
            XAxis.Dims.Min = xMin - xPad;
            XAxis.Dims.Max = xMax + xPad;
            YAxis.Dims.Min = yMin - yPad;
            YAxis.Dims.Max = yMax + yPad;
            ApplyEqualScale();
        }

        /// <summary>Moves the limits by a number of pixels.</summary>
        public void AxisPanPx(float dxPx, float dyPx)
        {
            var dx = dxPx * XAxis.Dims.Span / XAxis.Dims.DataSizePx;
            var dy = dyPx * YAxis.Dims.Span / YAxis.Dims.DataSizePx;
            SetAxisLimits(XAxis.Dims.Min - dx, XAxis.Dims.Max - dx, YAxis.Dims.Min + dy, YAxis.Dims.Max + dy);
        }

        /// <summary>Zooms by a factor about a point in data coordinates (above 1 zooms in).</summary>
        public void AxisZoom(double factor, double x, double y)
        {
            XAxis.Dims.Min = x - (x - XAxis.Dims.Min) / factor;
            XAxis.Dims.Max = x + (XAxis.Dims.Max - x) / factor;
            YAxis.Dims.Min = y - (y - YAxis.Dims.Min) / factor;
            YAxis.Dims.Max = y + (YAxis.Dims.Max - y) / factor;
            ApplyEqualScale();
        }

        public float GetPixelX(double x) =>
            (float)(XAxis.Dims.DataOffsetPx + (x - XAxis.Dims.Min) / XAxis.Dims.Span * XAxis.Dims.DataSizePx);

        public float GetPixelY(double y) =>
            (float)(YAxis.Dims.DataOffsetPx + (YAxis.Dims.Max - y) / YAxis.Dims.Span * YAxis.Dims.DataSizePx);

        public double GetCoordinateX(float pixelX) =>
            XAxis.Dims.Min + (pixelX - XAxis.Dims.DataOffsetPx) / XAxis.Dims.DataSizePx * XAxis.Dims.Span;

        public double GetCoordinateY(float pixelY) =>
            YAxis.Dims.Max - (pixelY - YAxis.Dims.DataOffsetPx) / YAxis.Dims.DataSizePx * YAxis.Dims.Span;

        /// <summary>With an equal scale, widens the axis that has fewer units per pixel to match the other.</summary>
        private void ApplyEqualScale()
        {
            if (_equalScale == EqualScaleMode.Disabled || double.IsNaN(XAxis.Dims.Span) || double.IsNaN(YAxis.Dims.Span))
                return;
            var xUnitsPerPx = XAxis.Dims.Span / XAxis.Dims.DataSizePx;
            var yUnitsPerPx = YAxis.Dims.Span / YAxis.Dims.DataSizePx;
            var target = _equalScale switch
            {
                EqualScaleMode.PreserveX => xUnitsPerPx,
                EqualScaleMode.PreserveY => yUnitsPerPx,
                _ => Math.Max(xUnitsPerPx, yUnitsPerPx)
            };
            Widen(XAxis.Dims, target);
            Widen(YAxis.Dims, target);

            static void Widen(AxisDimensions dims, double unitsPerPx)
            {
                var center = (dims.Min + dims.Max) / 2;
                var half = unitsPerPx * dims.DataSizePx / 2;
                dims.Min = center - half;
                dims.Max = center + half;
            }
        }

        public Bitmap Render(bool lowQuality = false) => Render(Width, Height, lowQuality);

        public Bitmap Render(int width, int height, bool lowQuality = false)
        {
            if (width != Width || height != Height) Resize(width, height);
            if (double.IsNaN(XAxis.Dims.Span) || double.IsNaN(YAxis.Dims.Span)) AxisAuto();
            var bitmap = new Bitmap(Width, Height);
            using var g = Graphics.FromImage(bitmap);
            g.SmoothingMode = lowQuality ? System.Drawing.Drawing2D.SmoothingMode.None : System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.Clear(_figureBackground);
            var data = new RectangleF(XAxis.Dims.DataOffsetPx, YAxis.Dims.DataOffsetPx, XAxis.Dims.DataSizePx, YAxis.Dims.DataSizePx);
            using (var brush = new SolidBrush(_dataBackground)) g.FillRectangle(brush, data);
            DrawTicks(g, data);
            g.SetClip(data);
            foreach (var plottable in _plottables)
                plottable.Render(this, g, data);
            g.ResetClip();
            DrawLabels(g, data);
            if (_legend.IsVisible)
                using (var legend = RenderLegend(lowQuality))
                    g.DrawImage(legend, data.Right - legend.Width - 5, data.Bottom - legend.Height - 5);
            return bitmap;
        }

        /// <summary>The legend alone: a line of each labelled scatter plot's colour beside its label.</summary>
        public Bitmap RenderLegend(bool lowQuality = false)
        {
            var items = _plottables.OfType<ScatterPlot>().Where(s => !string.IsNullOrEmpty(s.Label)).ToList();
            using var font = new Font(FontFamily.GenericSansSerif, _legend.FontSize, GraphicsUnit.Pixel);
            var lineHeight = (int)Math.Ceiling(_legend.FontSize * 1.4);
            int textWidth;
            using (var measure = Graphics.FromImage(new Bitmap(1, 1)))
                textWidth = items.Count == 0 ? 0 : (int)Math.Ceiling(items.Max(s => measure.MeasureString(s.Label, font).Width));
            var bitmap = new Bitmap(Math.Max(1, textWidth + 40), Math.Max(1, items.Count * lineHeight + 6));
            using var g = Graphics.FromImage(bitmap);
            g.Clear(_dataBackground);
            for (var i = 0; i < items.Count; i++)
            {
                var y = 3 + i * lineHeight + lineHeight / 2f;
                using var pen = new Pen(items[i].Color, Math.Max(1, items[i].LineWidth));
                g.DrawLine(pen, 4, y, 30, y);
                using var brush = new SolidBrush(_tickLabel);
                g.DrawString(items[i].Label, font, brush, 34, y - lineHeight / 2f);
            }
            return bitmap;
        }

        private void DrawTicks(Graphics g, RectangleF data)
        {
            using var gridPen = new Pen(_grid);
            using var tickBrush = new SolidBrush(_tickLabel);
            using var xFont = new Font(FontFamily.GenericSansSerif, XAxis.TickFontSize, GraphicsUnit.Pixel);
            using var yFont = new Font(FontFamily.GenericSansSerif, YAxis.TickFontSize, GraphicsUnit.Pixel);
            foreach (var x in TickPositions(XAxis.Dims))
            {
                var px = GetPixelX(x);
                if (XAxis.Snap) px = (float)Math.Round(px);
                if (_gridVisible) g.DrawLine(gridPen, px, data.Top, px, data.Bottom);
                g.DrawString(x.ToString("G6", _culture), xFont, tickBrush, px - 10, data.Bottom + 2);
            }
            foreach (var y in TickPositions(YAxis.Dims))
            {
                var py = GetPixelY(y);
                if (YAxis.Snap) py = (float)Math.Round(py);
                if (_gridVisible) g.DrawLine(gridPen, data.Left, py, data.Right, py);
                g.DrawString(y.ToString("G6", _culture), yFont, tickBrush, 2, py - YAxis.TickFontSize / 2);
            }
            using var axisPen = new Pen(_tick, XAxis.LineWidth);
            g.DrawRectangle(axisPen, data.X, data.Y, data.Width, data.Height);
        }

        private void DrawLabels(Graphics g, RectangleF data)
        {
            using var brush = new SolidBrush(_axisLabel);
            using var xFont = new Font(FontFamily.GenericSansSerif, XAxis.LabelFontSize, GraphicsUnit.Pixel);
            g.DrawString(XAxis.Label(), xFont, brush, data.Left + data.Width / 2 - g.MeasureString(XAxis.Label(), xFont).Width / 2,
                Height - XAxis.LabelFontSize - 4);
            using var titleFont = new Font(FontFamily.GenericSansSerif, XAxis.LabelFontSize, _titleBold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel);
            g.DrawString(XAxis2.Label(), titleFont, brush, data.Left + data.Width / 2 - g.MeasureString(XAxis2.Label(), titleFont).Width / 2, 4);
            using var yFont = new Font(FontFamily.GenericSansSerif, YAxis.LabelFontSize, GraphicsUnit.Pixel);
            var state = g.Save();
            g.TranslateTransform(2, data.Top + data.Height / 2 + g.MeasureString(YAxis.Label(), yFont).Width / 2);
            g.RotateTransform(-90);
            g.DrawString(YAxis.Label(), yFont, brush, 0, 0);
            g.Restore(state);
        }

        /// <summary>About five round tick values (1, 2 or 5 times a power of ten apart) within the limits.</summary>
        private static IEnumerable<double> TickPositions(AxisDimensions dims)
        {
            if (!(dims.Span > 0) || double.IsInfinity(dims.Span)) yield break;
            var raw = dims.Span / 5;
            var power = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            var step = new[] { 1, 2, 5, 10 }.Select(f => f * power).First(s => s >= raw);
            for (var v = Math.Ceiling(dims.Min / step) * step; v <= dims.Max; v += step)
                yield return v;
        }
    }
}

namespace ScottPlot.Drawing
{
    /// <summary>Helpers around System.Drawing.</summary>
    public static class GDI
    {
        /// <summary>The display's scale: its DPI over 96.</summary>
        public static float GetScaleRatio()
        {
            using var g = Graphics.FromHwnd(IntPtr.Zero);
            return g.DpiX / 96;
        }
    }
}
