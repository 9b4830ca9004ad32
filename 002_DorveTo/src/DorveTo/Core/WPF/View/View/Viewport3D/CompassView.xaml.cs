using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorveTo.Core.WPF.View.View.Viewport3D
{
    /// <summary>
    /// Interaction logic for CompassView.xaml
    /// </summary>
    public partial class CompassView : UserControl
    {
        #region Properties and fields

        /// <summary>
        /// Rotation of the compass in degrees; 0 by default.
        /// </summary>
        public static readonly DependencyProperty CompassAngleDegreesProperty = DependencyProperty.Register(nameof(CompassAngleDegrees), typeof(double), typeof(CompassView), new UIPropertyMetadata(0.0));
        /// <summary>
        /// Command run when the user rotates through the compass; null means no command is bound.
        /// </summary>
        public static readonly DependencyProperty RotateCommandProperty = DependencyProperty.Register(nameof(RotateCommand), typeof(ICommand), typeof(CompassView), new UIPropertyMetadata(null));

        public double CompassAngleDegrees { get => (double)GetValue(CompassAngleDegreesProperty); set => SetValue(CompassAngleDegreesProperty, value); }

        public ICommand RotateCommand { get => (ICommand)GetValue(RotateCommandProperty); set => SetValue(RotateCommandProperty, value); }

        #endregion

        #region Constructors

        public CompassView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
