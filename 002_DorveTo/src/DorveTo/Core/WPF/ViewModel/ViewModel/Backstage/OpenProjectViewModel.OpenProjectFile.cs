using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.Storage;
using PostSharp.Patterns.Model;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using DorveTo.Core.WPF.ViewModel.Backstage;
using DorveTo.Core.WPF.ViewModel.ViewModel.Backstage;

namespace DorveTo.Core.WPF.ViewModel.ViewModel.Backstage
{
    partial class OpenProjectViewModel : CloudStorageConnectionViewModelBase
    {
        // Binding
        /// <summary>
        /// Bound
        /// </summary>
        public async Task OpenProjectFile(Func<Task<OpenResponse>> openProjectfunc)
        {
            // Returns without doing anything unless the app is licensed and not busy and no other
            // open is in progress, so a second click during a load does nothing.
            if (false == IsAppLicensedNonBusy || false == (bool)CanOpenProjectFileFlag)
            {
                return;
            }

            // Disables the Open Project button while the project is currently loading ...
            CanOpenProjectFileFlag.SetState(false);

            try
            {
                var response = await openProjectfunc();
                if(response.HasWarnings() || response.HasErrors())
                {
                    // Warnings alone are enough to show the start screen again, the same as errors.
                    ShowBackstageTab(true);
                }
            }
            finally
            {
                // Runs whether the open returns or throws, so a failed open blocks no later one.
                CanOpenProjectFileFlag.SetState(true);
            }
        }
    }
}
