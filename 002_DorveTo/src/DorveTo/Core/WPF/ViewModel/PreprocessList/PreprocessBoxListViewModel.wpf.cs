/*
 * Keeps one box view model per integer id in an observable dictionary. The service interface
 * methods create, update and remove these boxes by id, and the list is visible only while it holds
 * at least one box. Each user action reported through the box observables goes to the injected
 * counter service with that box's id: run calls ResetAsync, settings calls SetAsync, insert calls
 * IncrementAsync, and cancel or accepting an error calls DecrementAsync. The view model only
 * forwards these actions and never changes a box itself in response to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.ImportPreprocess;
using System.Threading.Tasks;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Toolkit.Collection;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel.PreprocessList
{
    [NotifyPropertyChanged]
    partial class PreprocessBoxListViewModel : ViewModelBase, IPreprocessListViewModelService
    {
        #region Fields


        private readonly IAsyncCounter _importPreprocessBoxService;

        /// <summary>
        /// Handed to every box view model built in CreatePreprocessBox.
        /// </summary>
        readonly IPreprocessBoxEmitterService _preprocessBoxEmitterService;

        bool _isBusy;
        #endregion

        /// <summary>
        /// Follows the user's actions on the boxes: each goes to the import preprocess service,
        /// which reports back through IPreprocessListViewModelService.
        /// </summary>
        public PreprocessBoxListViewModel(IViewModelObservables viewModelObservables, IAsyncCounter importPreprocessBoxService,
            IPreprocessBoxEmitterService preprocessBoxEmitterService, IPreprocessBoxObservables preprocessBoxObservables)
            : base(viewModelObservables, true)
        {
            _importPreprocessBoxService = importPreprocessBoxService;
            _preprocessBoxEmitterService = preprocessBoxEmitterService;
            // Keys are box ids; every setter below finds its box through this dictionary's
            // indexer.
            PreprocessList = new ObservableDictionary<int, PreprocessBoxViewModel>();

            // Accepting an error clears its box as cancelling does.
            preprocessBoxObservables.UserAcceptedErrorObservable.Subscribe(CancelPreprocess);
            // The async lambda lets this subscription await the insert, as the handlers below do
            // with their own async methods.
            preprocessBoxObservables.UserInsertedPreprocessedFileObservable.Subscribe(async id => await InsertPreprocessedFileCore(id));
            preprocessBoxObservables.UserCanceledPreprocessObservable.Subscribe(CancelPreprocess);
            preprocessBoxObservables.UserClickedRunPreprocessObservable.Subscribe(OnRunPreprocessRequested);
            preprocessBoxObservables.UserClickedSettingsForPreprocessObservable.Subscribe(OnEditSettingsRequested);
        }

        #region Properties

        /// <summary>The list shows while it holds a box.</summary>
        public bool IsListVisible { get; private set; }

        /// <summary>
        /// Gives the service the busy flag inherited from the base view model.
        /// </summary>
        bool IPreprocessListViewModelService.AppIsInBusyMode => IsAppBusy;

        [SafeForDependencyAnalysis]
        public ObservableDictionary<int, PreprocessBoxViewModel> PreprocessList { get; private set; }

        /// <summary>
        /// Recomputed by scanning every box on each read, and left out of automatic change
        /// notification. It is false for an empty list and true as soon as one box is in the Busy
        /// state.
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
            // The same id is used as the dictionary key and is also passed into the box view
            // model.
            PreprocessBoxViewModel vm = new PreprocessBoxViewModel(
                _preprocessBoxEmitterService
                , stateMessageLookup
                , inputFilesDisplayText
                , importPreprocessBoxState
                , id
                , settingsButtonHeader
                );

            PreprocessList.Add(id, vm);
            // Visibility is rechecked after the add, so the first box changes the count from 0 to
            // 1 and shows the list.
            UpdateListVisibility();
        }

        void IPreprocessListViewModelService.SetPreprocessBoxOutputFileDisplayNames(int id, string outputFileDisplayNames)
        {
            // The id must belong to a box that was created and not yet removed, since the lookup
            // goes through the indexer.
            PreprocessList[id].OutputFilesDisplayText = outputFileDisplayNames;
        }

        void IPreprocessListViewModelService.SetPreprocessBoxState(int id, ImportPreprocessState state)
        {
            PreprocessList[id].State = state;
        }

        /// <summary>The file name heads the error; the reason invites the user to act on it.</summary>
        void IPreprocessListViewModelService.SetPreprocessBoxErrorMessage(int id, string fileName, string reason)
        {
            // The file name and the reason go into two separate properties of the same box.
            PreprocessList[id].ErrorMessage = fileName;
            PreprocessList[id].ErrorInvitationMessage = reason;
        }

        void IPreprocessListViewModelService.SetPreprocessBoxProgress(int id, double percentComplete)
        {
            PreprocessList[id].PercentComplete = percentComplete;
        }

        void IPreprocessListViewModelService.RemovePreprocessBox(int id)
        {
            PreprocessList.Remove(id);
            // Removing the last box brings the count back to 0 and hides the list.
            UpdateListVisibility();
        }

        private void UpdateListVisibility()
        {
            IsListVisible = PreprocessList.Count > 0;
        }

        /// <summary>Runs the preprocess again on the source that the user acquires anew.</summary>
        private Task RunPreprocess(int id) => _importPreprocessBoxService.ResetAsync(id);

        /// <summary>Lets the user acquire the source anew without running the preprocess.</summary>
        private Task EditSettingsForPreprocess(int id) => _importPreprocessBoxService.SetAsync(id);

        async Task InsertPreprocessedFileCore(int id)
        {
            // ConfigureAwait(true) resumes on the captured context after the await.
            await _importPreprocessBoxService.IncrementAsync(id).ConfigureAwait(true);
        }

        /// <summary>
        /// The async void signature fits the Subscribe callback, so the caller cannot await the
        /// run.
        /// </summary>
        private async void OnRunPreprocessRequested(int preprocessId)
        {
            await RunPreprocess(preprocessId);
        }
        /// <summary>
        /// Used by both the cancel and the accept-error subscriptions.
        /// </summary>
        async void CancelPreprocess(int id)
        {
            await _importPreprocessBoxService.DecrementAsync(id).ConfigureAwait(true);
        }
        /// <summary>
        /// Like the run handler, this returns to the observable at its first await.
        /// </summary>
        async void OnEditSettingsRequested(int preprocessId)
        {
            await EditSettingsForPreprocess(preprocessId);
        }

        #endregion

    }
}
