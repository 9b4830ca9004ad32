// Stand-in for ScottPlot 4, which no registry serves at version 4: the plottables that DorveTo's
// profile view adds (scatter plot, vertical line, annotation, image), each drawing itself.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ScottPlot.Plottable
{
    /// <summary>Something a plot draws inside its data area.</summary>
    public interface IPlottable
    {
        void Render(Plot plot, Graphics g, RectangleF dataArea);
    }

    /// <summary>Points joined by a line.</summary>
    public class ScatterPlot : IPlottable
    {
        public ScatterPlot(double[] xs, double[] ys, double[] errorX = null, double[] errorY = null)
        {
            if (xs.Length != ys.Length) throw new ArgumentException("xs and ys must have the same length");
            Xs = xs; Ys = ys; XError = errorX; YError = errorY;
        }

        public double[] Xs { get; }
        public double[] Ys { get; }
        public double[] XError { get; }
        public double[] YError { get; }
        public Color Color { get; set; } = Color.Blue;
        public string Label { get; set; }
        public MarkerShape MarkerShape { get; set; } = MarkerShape.filledCircle;
        public LineStyle LineStyle { get; set; } = LineStyle.Solid;
        public float MarkerSize { get; set; } = 5;
        public float LineWidth { get; set; } = 1;

        public void Render(Plot plot, Graphics g, RectangleF dataArea)
        {
            var points = new PointF[Xs.Length];
            for (var i = 0; i < Xs.Length; i++)
                points[i] = new PointF(plot.GetPixelX(Xs[i]), plot.GetPixelY(Ys[i]));
            if (LineStyle != LineStyle.None && LineWidth > 0 && points.Length > 1)
            {
                using var pen = new Pen(Color, LineWidth);
                pen.DashStyle = LineStyle switch
                {
                    LineStyle.Dash => DashStyle.Dash,
                    LineStyle.Dot => DashStyle.Dot,
                    _ => DashStyle.Solid
                };
                g.DrawLines(pen, points);
            }
            if (MarkerShape != MarkerShape.none && MarkerSize > 0)
            {
                using var brush = new SolidBrush(Color);
                foreach (var p in points)
                    g.FillEllipse(brush, p.X - MarkerSize / 2, p.Y - MarkerSize / 2, MarkerSize, MarkerSize);
            }
        }
    }

    /// <summary>A vertical line at one X.</summary>
    public class VLine : IPlottable
    {
        public double X { get; set; }
        public Color Color { get; set; } = Color.Black;
        public float LineWidth { get; set; } = 1;

        public void Render(Plot plot, Graphics g, RectangleF dataArea)
        {
            using var pen = new Pen(Color, LineWidth);
            var x = plot.GetPixelX(X);
            g.DrawLine(pen, x, dataArea.Top, x, dataArea.Bottom);
        }
    }

    /// <summary>The font of an annotation.</summary>
    public class PlotFont
    {
        public Color Color { get; set; } = Color.Black;
        public float Size { get; set; } = 12;
    }

    /// <summary>
    /// A text placed in pixels from the data area's edges: a positive X or Y from the left or top, a
    /// negative one from the right or bottom.
    /// </summary>
    public class Annotation : IPlottable
    {
        public double X { get; set; }
        public double Y { get; set; }
        public string Label { get; set; }
        public bool Border { get; set; } = true;
        public bool Background { get; set; } = true;
        public bool Shadow { get; set; } = true;
        public PlotFont Font { get; } = new();

        public void Render(Plot plot, Graphics g, RectangleF dataArea)
        {
            using var font = new System.Drawing.Font(FontFamily.GenericSansSerif, Font.Size, GraphicsUnit.Pixel);
            var size = g.MeasureString(Label ?? string.Empty, font);
            var x = X >= 0 ? dataArea.Left + (float)X : dataArea.Right + (float)X - size.Width;
            var y = Y >= 0 ? dataArea.Top + (float)Y : dataArea.Bottom + (float)Y - size.Height;
            if (Shadow)
                using (var shadow = new SolidBrush(Color.FromArgb(50, Color.Black)))
                    g.FillRectangle(shadow, x + 2, y + 2, size.Width, size.Height);
            if (Background)
                using (var back = new SolidBrush(Color.Yellow))
                    g.FillRectangle(back, x, y, size.Width, size.Height);
            if (Border)
                using (var pen = new Pen(Color.Black))
                    g.DrawRectangle(pen, x, y, size.Width, size.Height);
            using var brush = new SolidBrush(Font.Color);
            g.DrawString(Label, font, brush, x, y);
        }
    }

    /// <summary>A bitmap placed at a data position; Alignment says which of its corners is there.</summary>
    public class Image : IPlottable
    {
        public Bitmap Bitmap { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public Alignment Alignment { get; set; } = Alignment.UpperLeft;

        public void Render(Plot plot, Graphics g, RectangleF dataArea)
        {
            if (Bitmap == null) return;
            var x = plot.GetPixelX(X);
            var y = plot.GetPixelY(Y);
            var name = Alignment.ToString();
            if (name.EndsWith("Right")) x -= Bitmap.Width;
            else if (name.EndsWith("Center")) x -= Bitmap.Width / 2f;
            if (name.StartsWith("Lower")) y -= Bitmap.Height;
            else if (name.StartsWith("Middle")) y -= Bitmap.Height / 2f;
            g.DrawImage(Bitmap, x, y, Bitmap.Width, Bitmap.Height);
        }
    }
}
