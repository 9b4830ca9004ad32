/*
 * Holds the state of a progress dialog: a caption, integer-keyed item view models, a Finished
 * flag, a DialogResult and two commands. The constructor subscribes to Finished; on a change it
 * refreshes both commands and, when closeOnFinish was passed as true, sets DialogResult to true.
 * Cancel is enabled only while Finished is false and sets DialogResult to false. OK is enabled
 * only once Finished is true and sets it to true.
 */
using PostSharp.Patterns.Model;
using System;
using System.Collections.Generic;

namespace DorveTo.Core.WPF.ViewModel.Progress
{
    [NotifyPropertyChanged]
    internal partial class MultiProgressViewModel
    {
        private readonly bool _closeOnFinish;
        private IDisposable _finishedPropertyChangedHandler;
        private bool _isFinished;
        private bool? _dialogResult;
        private readonly RelayCommand _cancelCommand;
        private readonly RelayCommand _okCommand;
        public string Caption { get; private set; }

        public IDictionary<int, MultiProgressItemViewModel> ItemViewModels { get; }

        /// <summary>True once every item has finished: OK then closes the dialog.</summary>
        public bool Finished
        {
            get => _isFinished;
            set => _isFinished = value;
        }

        /// <summary>The result the dialog closes with: true for OK (or a finish that closes it), false for cancel.</summary>
        public bool? DialogResult
        {
            get => _dialogResult;
            private set => _dialogResult = value;
        }

        public RelayCommand CancelCommand => _cancelCommand;

        public RelayCommand OkCommand => _okCommand;

        public MultiProgressViewModel(string caption, IDictionary<int, MultiProgressItemViewModel> itemViewModels, bool closeOnFinish)
        {
            _closeOnFinish = closeOnFinish;
            Caption = caption;
            ItemViewModels = itemViewModels;
            // The handle is kept in a field so that Cancel and OK can dispose this subscription
            // once either one has set a result.
            _finishedPropertyChangedHandler = PropertyChangeBinder.Listen(this, x => x.Finished, () =>
             {
                 CancelCommand.Refresh();
                 OkCommand.Refresh();
                 if (_closeOnFinish)
                 {
                     DialogResult = true;
                 }
             }, false);
            // The enabled test reads Finished, so the Refresh calls above are what bring the
            // enabled state up to date.
            _cancelCommand = new RelayCommand(() =>
             {
                 DialogResult = false;
                 _finishedPropertyChangedHandler.Dispose();
             }, () => !Finished, true);
            _okCommand = new RelayCommand(() =>
             {
                 DialogResult = true;
                 _finishedPropertyChangedHandler.Dispose();
             }, () => Finished, true);
        }
    }
}
