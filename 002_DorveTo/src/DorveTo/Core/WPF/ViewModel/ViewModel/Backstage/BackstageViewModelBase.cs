/*
 * Base for backstage view models that hide the backstage tab through a callback the owner assigns
 * to ShowBackstageTab. CloseBackstageAndDo calls that callback with false and then runs the given
 * action, so the callback must be set before any such call.
 */
using PostSharp.Extensibility;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;
using System;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using DorveTo.Core.Resources;

namespace DorveTo.Core.WPF.ViewModel.ViewModel.Backstage
{
    [NotifyPropertyChanged]
    internal abstract class BackstageViewModelBase : ViewModelBase
    {
        private Action<bool> _showBackstageTab;

        protected BackstageViewModelBase(IViewModelObservables viewModelObservables)
            : base(viewModelObservables, true)
        {
        }

        public Action<bool> ShowBackstageTab
        {
            get
            {
                // Reading the callback before it is assigned throws instead of returning null, so
                // the failure shows up at the point of use.
                if (_showBackstageTab == null)
                    throw new NullReferenceException(StringResolver.ResolveString(-1973146642));
                return _showBackstageTab;
            }
            set { _showBackstageTab = value; }
        }

        private void GoBackStageHome()
        {
            ShowBackstageTab(false);
        }

        /// <summary>The backstage closes before the action runs.</summary>
        protected void CloseBackstageAndDo(Action action)
        {
            // If the callback was never assigned, the getter throws here and the action is not
            // run.
            GoBackStageHome();
            action();
        }

        private void RaisePropertyChangedImmediately()
        {
            // Raises this object's pending property-change notifications at once through
            // PostSharp's service.
            NotifyPropertyChangedServices.RaiseEventsImmediate(this);
        }
    }
}
