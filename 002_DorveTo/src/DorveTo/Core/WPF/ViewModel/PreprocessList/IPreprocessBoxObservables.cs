using System;

namespace DorveTo.Core.WPF.ViewModel.PreprocessList
{
    /// <summary>
    /// What the user did to the preprocess boxes, each with the box's id.
    /// </summary>
    internal interface IPreprocessBoxObservables
    {
        IObservable<int> UserAcceptedErrorObservable { get; }

        IObservable<int> UserInsertedPreprocessedFileObservable { get; }

        IObservable<int> UserCanceledPreprocessObservable { get; }

        IObservable<int> UserClickedRunPreprocessObservable { get; }

        IObservable<int> UserClickedSettingsForPreprocessObservable { get; }
    }
}
