/*
 * Holds the display state of one preprocess box and turns its five UI commands into calls on the
 * emitter service. Each call carries the box's Id so the receiver can tell which box acted. The
 * status text is derived from State and ErrorMessage, with a non-empty error message taking
 * precedence over the per-state lookup table. PostSharp's NotifyPropertyChanged aspect raises
 * change notifications for the settable properties and for the computed ones that read them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.ImportPreprocess;

namespace DorveTo.Core.WPF.ViewModel.PreprocessList
{
    [NotifyPropertyChanged]
    internal class PreprocessBoxViewModel
    {
        private readonly IPreprocessBoxEmitterService _preprocessBoxEmitterService;
        /// <summary>
        /// Maps each state to its default status text; it is only assigned in the constructor.
        /// </summary>
        private IDictionary<ImportPreprocessState, string> _stateMessageLookup;

        internal PreprocessBoxViewModel(IPreprocessBoxEmitterService preprocessBoxEmitterService, IDictionary<ImportPreprocessState, string> stateMessageLookup , string inputFilesDisplayText, ImportPreprocessState state, int id, string settingsButtonHeader)

        {
            _preprocessBoxEmitterService = preprocessBoxEmitterService;
            _stateMessageLookup = stateMessageLookup;
            InputFilesDisplayText = inputFilesDisplayText;
            OutputFilesDisplayText = String.Empty; 
            State = state;
            Id = id;
            ErrorMessage = String.Empty;
            SettingsButtonHeader = settingsButtonHeader; 
        }
       
        /// <summary>
        /// True for both Busy and Waiting, so a queued box also shows the progress bar.
        /// </summary>
        [SafeForDependencyAnalysis]
        public bool ShowProgressBar => State == ImportPreprocessState.Busy || State == ImportPreprocessState.Waiting;

        [SafeForDependencyAnalysis]
        public string StatusText => CalcStatusText();
        public double PercentComplete { get; set; }
        public string InputFilesDisplayText { get; }
        public string OutputFilesDisplayText { get; set; }

        /// <summary>
        /// Sent with every emitted event so the box that raised it can be identified.
        /// </summary>
        private int Id { get; set; }

        public ImportPreprocessState State { get; set; }
        public string ErrorMessage { get; set; }

        [SafeForDependencyAnalysis]
        public string ErrorInvitationMessage { get; set; }

        public string SettingsButtonHeader { get; }

        /// <summary>
        /// Each read of these command properties builds a new RelayCommand that wraps the matching
        /// private method.
        /// </summary>
        public ICommand AcceptErrorCommand => new RelayCommand(AcceptError);

        public ICommand InsertPreprocessedFileCommand => new RelayCommand(InsertPreprocessedFile);

        public ICommand CancelPreprocessCommand => new RelayCommand(CancelPreprocess);

        public ICommand RunPreprocessCommand => new RelayCommand(UserClickedRunButton);

        public ICommand SettingsCommand => new RelayCommand(UserClickedSettingsButton);

        /// <summary>
        ///  Informs MainViewModel that the user has accepted the displayed error.
        /// </summary>
        private void AcceptError()
        {
            _preprocessBoxEmitterService.EmitUserAcceptedError(Id);
        }

        private void InsertPreprocessedFile()
        {
            _preprocessBoxEmitterService.EmitUserInsertedPreprocessedFile(Id);

        }
        private void CancelPreprocess()
        {
            _preprocessBoxEmitterService.EmitUserCanceledPreprocess(Id);
        }


        /// <summary>
        ///  Informs MainViewModel that the user has clicked the RUN button to 
        ///   do  preprocessing.
        /// </summary>
        private void UserClickedRunButton()
        {
            _preprocessBoxEmitterService.EmitUserClickedRunPreprocess(Id);
        }

        /// <summary>
        /// Informs the Mainviewmodel that the user has clicked the Settings button
        /// </summary>
        private void UserClickedSettingsButton()
        {
            _preprocessBoxEmitterService.EmitUserClickedSettingsForPreprocess(Id);
        }

        private string CalcStatusText()
        {
            var statusText = string.Empty; 
            // An Error state with ErrorMessage "Disk full" yields "Disk full". An Error state with
            // an empty message falls through to the lookup entry for Error.
            if (State == ImportPreprocessState.Error && !String.IsNullOrEmpty(ErrorMessage))
            {
                statusText = ErrorMessage;
            }
            else
            {
                // A state with no entry in the lookup leaves the text empty instead of throwing
                // KeyNotFoundException.
                if(_stateMessageLookup.ContainsKey(State))
                    statusText = _stateMessageLookup[State];
            }
            return statusText;
        }

    }
}
