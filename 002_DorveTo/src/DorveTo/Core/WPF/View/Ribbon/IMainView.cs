using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.WPF.View.View.Progress;

namespace DorveTo.Core.WPF.View.Ribbon
{
    /// <summary>
    /// The main window as the services see it: its key events, the ribbon of the active tier, its
    /// progress views and the 3D viewport it unloads.
    /// </summary>
    internal interface IMainView
    {
        IObservable<KeyEventArgs> KeyDownEventSource { get; }

        IObservable<KeyEventArgs> KeyUpEventSource { get; }

        /// <summary>Pushes a value on every mouse or key press in the window.</summary>
        IObservable<ObservableBoolean> InteractingWithAppObservable { get; }

        IMainView ActiveMainView { get; }

        bool HasActiveMainView { get; }

        ProgressBarEmbeddedView ProgressBarEmbeddedView { get; }

        ProjectLoadingProgressView ProjectLoadingProgressView { get; }

        void SetAppProfileRibbonView(IRibbonViewHost appProfileRibbonView);

        void ShowProjectReprojectingView(bool isVisible);

        Task UnloadViewPort3D();
    }
}
