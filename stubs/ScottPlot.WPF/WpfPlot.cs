// Stand-in for the ScottPlot 4 WPF control (ScottPlot.WPF), which no registry serves at version 4:
// the members that DorveTo's profile view calls. It shows its Plot's bitmap, zooms on the mouse
// wheel, pans on a left-button drag, and raises AxesChanged when either moves the limits.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ScottPlot.Control;

namespace ScottPlot
{
    /// <summary>The WPF plot control.</summary>
    public class WpfPlot : UserControl
    {
        private readonly System.Windows.Controls.Image _image = new() { Stretch = System.Windows.Media.Stretch.None };
        private Point? _dragStart;
        private Point _mouse;

        public WpfPlot()
        {
            Content = _image;
            Background = System.Windows.Media.Brushes.Transparent;
            SizeChanged += (_, _) => Render();
            MouseMove += OnMouseMoveInternal;
            MouseLeftButtonDown += (_, e) => { _dragStart = e.GetPosition(this); CaptureMouse(); };
            MouseLeftButtonUp += (_, _) => { _dragStart = null; ReleaseMouseCapture(); };
            MouseWheel += OnMouseWheelInternal;
        }

        /// <summary>Raised when the plot's axis limits change through the mouse.</summary>
        public event EventHandler AxesChanged;

        public Plot Plot { get; } = new();

        public Configuration Configuration { get; } = new();

        /// <summary>Renders the plot again at the control's size and shows it.</summary>
        public void Render(bool lowQuality = false)
        {
            var width = (int)ActualWidth;
            var height = (int)ActualHeight;
            if (width < 1 || height < 1) return;
            using var bitmap = Plot.Render(width, height, lowQuality || Configuration.Quality == QualityMode.Low);
            _image.Source = ScottPlot.WPF.BitmapConverter.ToImageSource(bitmap);
        }

        public void Refresh(bool lowQuality = false) => Render(lowQuality);

        /// <summary>The data coordinates under the mouse.</summary>
        public (double x, double y) GetMouseCoordinates() =>
            (Plot.GetCoordinateX((float)_mouse.X), Plot.GetCoordinateY((float)_mouse.Y));

        protected void OnAxesChanged() => AxesChanged?.Invoke(this, EventArgs.Empty);

        private void OnMouseMoveInternal(object sender, MouseEventArgs e)
        {
            _mouse = e.GetPosition(this);
            if (_dragStart is Point start && e.LeftButton == MouseButtonState.Pressed)
            {
                Plot.AxisPanPx((float)(_mouse.X - start.X), (float)(_mouse.Y - start.Y));
                _dragStart = _mouse;
                Render(Configuration.Quality == QualityMode.LowWhileDragging);
                OnAxesChanged();
            }
        }

        private void OnMouseWheelInternal(object sender, MouseWheelEventArgs e)
        {
            var (x, y) = GetMouseCoordinates();
            Plot.AxisZoom(e.Delta > 0 ? 1.15 : 1 / 1.15, x, y);
            Render();
            OnAxesChanged();
        }
    }
}

namespace ScottPlot.Control
{
    /// <summary>The control's settings.</summary>
    public class Configuration
    {
        public QualityMode Quality { get; set; } = QualityMode.LowWhileDragging;
        public bool RightClickDragZoom { get; set; } = true;
        public bool AllowDroppedFramesWhileDragging { get; set; }
        public bool DoubleClickBenchmark { get; set; } = true;
        public bool DpiStretch { get; set; } = true;
    }
}

namespace ScottPlot.WPF
{
    /// <summary>Turns the plot's System.Drawing bitmap into a WPF image source.</summary>
    public static class BitmapConverter
    {
        public static System.Windows.Media.ImageSource ToImageSource(System.Drawing.Bitmap bitmap)
        {
            using var stream = new System.IO.MemoryStream();
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            stream.Position = 0;
            var image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            image.StreamSource = stream;
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}
