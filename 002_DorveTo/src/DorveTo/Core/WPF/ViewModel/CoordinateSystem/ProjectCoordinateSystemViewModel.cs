/*
 * Shows the project's compound coordinate system as a description string and lets the user assign
 * a new horizontal system from a searchable popup list. The constructor subscribes to the
 * coordinate source, so each emitted system refreshes the description. Opening the popup discards
 * the old list, then fetches the horizontal systems asynchronously and builds a new list. The
 * assign command can run only when the search narrows the list to one item whose description
 * equals the search text; it sends that item's EPSG code to the source and closes the popup.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel.CoordinateSystem
{
    /// <summary>
    ///     The view-model which shows and assigns the coordinate-system of the user-project.
    /// </summary>
    [NotifyPropertyChanged]
    internal partial class ProjectCoordinateSystemViewModel : ViewModelBase
    {
        public override bool IsEnabled => IsInProjectRunNonBusy && !IsInProjectRunWithoutCanvas && !IsInViewOnlyProject;

        /// <summary>Follows the project's coordinate system.</summary>
        public ProjectCoordinateSystemViewModel(Contract.IViewModelObservables viewModelObservables, ICoordinateSource userProjectCoordinateSystemService)
            : base(viewModelObservables, true)
        {
            _userProjectCoordinateSystemService = userProjectCoordinateSystemService;
            userProjectCoordinateSystemService.ObserveCompound().Subscribe(UpdateActiveProjectCs);
        }

        public bool IsProjectCsPopupOpen
        {
            get => _isProjectCsPopupOpen;
            set => _isProjectCsPopupOpen = value;
        }

        /// <summary>Opens the list of the systems that the project can take.</summary>
        public ICommand ChangeProjectCsCommand => new RelayCommand(UpdateAssignableCoordinateSystems);

        public string ActiveProjectCsWktDescription
        {
            get => _assignedProjectCoordinateSystemName;
            private set => _assignedProjectCoordinateSystemName = value;
        }

        public string SearchText
        {
            // Returns null while no list is loaded, and writes made then are dropped, for example
            // during the fetch.
            get => AssignableCoordinateSystems?.SearchText;
            set
            {
                if (AssignableCoordinateSystems != null)
                {
                    AssignableCoordinateSystems.SearchText = value;
                }
            }
        }

        public CoordinateSystemListViewModel<HorizontalCoordinateSystemListItem> AssignableCoordinateSystems =>
            _assignableCoordinateSystems;

        /// <summary>
        /// An exact match needs exactly one remaining item whose description text equals the search
        /// text under ordinary string equality, so a partial or differently cased entry does not
        /// count.
        /// </summary>
        private bool SearchTextMatchesExactlyOneCoordinateSystem(
            CoordinateSystemListViewModel<HorizontalCoordinateSystemListItem> assignableCoordinateSystems) =>

            assignableCoordinateSystems?.Items.Count == 1
            && ((HorizontalCoordinateSystemListItem)assignableCoordinateSystems.Items.GetItemAt(0)).Description.Text
                == assignableCoordinateSystems.SearchText;

        /// <summary>
        /// With an empty search the list stays hidden; a search for "a" that leaves three items
        /// shows it; typing the full description of the only match hides it again.
        /// </summary>
        [SafeForDependencyAnalysis]
        public bool MustShowProjectAssignableCoordinateSystems =>

            _assignableCoordinateSystems != null
            && !string.IsNullOrEmpty(_assignableCoordinateSystems.SearchText)
            && !SearchTextMatchesExactlyOneCoordinateSystem(_assignableCoordinateSystems);

        [IgnoreAutoChangeNotification]
        public ICommand SetCoordinateSystemToProject =>
            new RelayCommand(
                async() =>
                {
                    // Single() depends on the can-execute check having found exactly one item in
                    // the filtered items.
                    await _userProjectCoordinateSystemService.SetSystemAsync(
                        AssignableCoordinateSystems.Items.OfType<HorizontalCoordinateSystemListItem>().Single()
                        .CoordinateSystem.Epsg,
                        null);

                    IsProjectCsPopupOpen = false;
                },
                () => SearchTextMatchesExactlyOneCoordinateSystem(_assignableCoordinateSystems))
            .BindProperty(this, vm => vm.SearchText);

        private void UpdateActiveProjectCs(CompoundCoordinateSystem activeProjectCs)
        {
            // A null compound system shows the upper-cased "undefined" resource text.
            ActiveProjectCsWktDescription = activeProjectCs?.HorizontalCs.Description
                                            ?? StringResources.Undefined.ToUpper();
        }

        private async void UpdateAssignableCoordinateSystems()
        {
            // Clearing the list first means that, until the fetch completes, search text is
            // ignored and the list is not shown, while the popup is already open.
            _assignableCoordinateSystems = null;

            IsProjectCsPopupOpen = true;

            var assignableCoordinateSystems =
                await _userProjectCoordinateSystemService.GetHorizontalSystemsAsync();

            _assignableCoordinateSystems =
                new CoordinateSystemListViewModel<HorizontalCoordinateSystemListItem>(
                    assignableCoordinateSystems.Select(cs => new HorizontalCoordinateSystemListItem(cs)));
        }

        private readonly ICoordinateSource _userProjectCoordinateSystemService;

        private CoordinateSystemListViewModel<HorizontalCoordinateSystemListItem> _assignableCoordinateSystems;
        private string _assignedProjectCoordinateSystemName;
        private bool _isProjectCsPopupOpen;
    }
}
