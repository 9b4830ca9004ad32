/*
 * Holds the state of a progress display and lets background work drive it through IStatusReporter:
 * reported levels become a percentage clamped to 0–100 and shown as formatted text, and reported
 * labels become the title. The cancel command marks the work cancelled once, which turns
 * IsCancellable off so the command disables itself, and it shows the cancel caption as the title.
 */
using System.Windows.Input;
using PostSharp.Patterns.Model;
using DorveTo.Core.Resources.L10N.Biz;

namespace DorveTo.Core.WPF.ViewModel
{
    [NotifyPropertyChanged]
    internal partial class ProgressViewModel : IStatusReporter
    {
        private const double MinimumValue = 0d;
        private const double MaximumValue = 100d;

        /// <summary>
        /// Static readonly, so the resource is read once when the type initializes, not on each
        /// format.
        /// </summary>
        private static readonly string ProgressTextFormat = ProgressBarResources.ProgressTextInPercentFormat;

        private string _title;
        private double _value;
        /// <summary>
        /// Starts true so cancelling is possible from creation; the first cancel clears it for
        /// good.
        /// </summary>
        private bool _isCancellable = true;
        private bool _isCancelled;

        private readonly string _cancelCaption;

        internal ProgressViewModel(string caption, string cancelCaption)
        {
            Title = caption;
            _cancelCaption = cancelCaption;
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public bool IsCancellable
        {
            get { return _isCancellable; }
            private set { _isCancellable = value; }
        }

        public bool IsCancelled
        {
            get { return _isCancelled; }
            private set { _isCancelled = value; }
        }

        /// <summary>True once the user cancelled: the work then stops reporting and ends.</summary>
        bool IStatusReporter.IsCancelled() => IsCancelled;

        /// <summary>
        /// Levels pass through the Value clamp, e.g. 130 becomes 100 and -5 becomes 0.
        /// </summary>
        void IStatusReporter.SetLevel(double level) => Value = level;

        /// <summary>
        /// A label reported after cancelling replaces the cancel caption.
        /// </summary>
        void IStatusReporter.SetLabel(string label) => Title = label;

        public string ProgressText
        {
            get { return string.Format(ProgressTextFormat, Value); }
        }

        public double Value
        {
            get { return (double)_value; }
            protected set
            {
                if (value > MaximumValue) value = MaximumValue;
                if (value < MinimumValue) value = MinimumValue;
                _value = value;
            }
        }

        /// <summary>
        /// Each read builds a new command, so this property is excluded from automatic change
        /// notification.
        /// </summary>
        [IgnoreAutoChangeNotification]
        public ICommand CancelProgress
        {
            get
            {
                return PropertyBindingExtensions.BindProperty(new RelayCommand(
                    delegate
                    {
                        // Guarding on IsCancellable keeps repeat executions from touching the
                        // flags.
                        if (IsCancellable)
                        {
                            IsCancelled = true;
                            IsCancellable = false;
                        }

                        Title = _cancelCaption;
                    },
                    () => IsCancellable),
                    this,
                    viewModel => viewModel.IsCancellable);
            }
        }
    }
}
