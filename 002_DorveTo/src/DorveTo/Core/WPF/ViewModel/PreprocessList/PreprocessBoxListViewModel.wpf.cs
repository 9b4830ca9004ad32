using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.ImportPreprocess;
using System.Threading.Tasks;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Toolkit.Collection;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel.PreprocessList
{
    [NotifyPropertyChanged]
    partial class PreprocessBoxListViewModel : ViewModelBase, IPreprocessListViewModelService
    {
        #region Fields


        private readonly IAsyncCounter _importPreprocessBoxService;

        readonly IPreprocessBoxEmitterService _preprocessBoxEmitterService;

        bool _isBusy;
        #endregion

        #region Properties

        [SafeForDependencyAnalysis]
        public ObservableDictionary<int, PreprocessBoxViewModel> PreprocessList { get; private set; }

        /// <summary>
        /// Not a PostSharp-tracked dependency, so bindings aren't told when a box's State changes;
        /// the value is computed fresh on every read from the boxes currently in the list.
        /// </summary>
        [IgnoreAutoChangeNotification]
        bool IPreprocessListViewModelService.IsBusyPreprocessing => PreprocessList.Values.Any(v => v.State == ImportPreprocessState.Busy);

        #endregion

        #region Methods
        void IPreprocessListViewModelService.CreatePreprocessBox(
            int id
            , IDictionary<ImportPreprocessState,string> stateMessageLookup
            , string inputFilesDisplayText
            , ImportPreprocessState importPreprocessBoxState
            , string settingsButtonHeader)
        {
            PreprocessBoxViewModel vm = new PreprocessBoxViewModel(
                _preprocessBoxEmitterService
                , stateMessageLookup
                , inputFilesDisplayText
                , importPreprocessBoxState
                , id
                , settingsButtonHeader
                );

            // Throws ArgumentException if a box with this id already exists, which happens before
            // the visibility is updated, so each id must be created only once.
            PreprocessList.Add(id, vm);
            // Runs after the add so the list visibility matches the new box count.
            UpdateListVisibility();
        }

        async Task InsertPreprocessedFileCore(int id)
        {
            // ConfigureAwait(true) resumes on the UI thread, which the view-model state needs.
            await _importPreprocessBoxService.IncrementAsync(id).ConfigureAwait(true);
        }

        /// <summary>
        /// Being async void, exceptions from RunPreprocess are not returned to the caller and
        /// surface on the UI context.
        /// </summary>
        private async void OnRunPreprocessRequested(int preprocessId)
        {
            await RunPreprocess(preprocessId);
        }
        async void CancelPreprocess(int id)
        {
            await _importPreprocessBoxService.DecrementAsync(id).ConfigureAwait(true);
        }
        async void OnEditSettingsRequested(int preprocessId)
        {
            await EditSettingsForPreprocess(preprocessId);
        }

        #endregion

    }
}
