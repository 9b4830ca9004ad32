/*
 * A loader reports project-loading progress to a WPF view through IStatusReporter: SetLevel writes
 * Value, SetLabel writes ProgressText, and IsCancelled reports the flag that the cancel command
 * sets.
 */
using System.Windows.Input;
using PostSharp.Patterns.Model;

namespace DorveTo.Core.WPF.ViewModel
{
    [NotifyPropertyChanged]
    internal class ProjectLoadingProgressViewModel : ViewModelBase2, IStatusReporter
    {
        private const double MinimumValue = 0;
        private const double MaximumValue = 100;

        private string _progressText;
        public string ProgressText
        {
            get { return _progressText; }
            set { _progressText = value; }
        }

        private double _value;

        private bool _isIndeterminate;
        public double Value
        {
            get
            {
                // When indeterminate, the bar shows full (100) whatever level was last reported.
                return _isIndeterminate ? 100 : _value;
            }
            // Levels are clamped to 0–100, so SetLevel(150) stores 100 and SetLevel(-5) stores 0.
            protected set
            {
                if (value > MaximumValue)
                    value = MaximumValue;
                if (value < MinimumValue)
                    value = MinimumValue;
                _value = value;
            }
        }

        public bool IsIndeterminate
        {
            get { return _isIndeterminate; }
            set { _isIndeterminate = value; }
        }

        /// <summary>
        /// Each read builds a new RelayCommand bound to BtnCancel.
        /// </summary>
        public ICommand CancelCommand => new RelayCommand(BtnCancel);

        private void BtnCancel()
        {
            IsCancelled = true;
        }

        /// <summary>True once the user cancelled: the loading then stops reporting and ends.</summary>
        bool IStatusReporter.IsCancelled() => IsCancelled;

        void IStatusReporter.SetLevel(double level) => Value = level;

        void IStatusReporter.SetLabel(string label) => ProgressText = label;
    }
}
