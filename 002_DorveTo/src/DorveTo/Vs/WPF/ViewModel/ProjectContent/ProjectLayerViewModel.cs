using System.Collections.ObjectModel;
using System.Linq;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Vs.WPF.ViewModel.ProjectContent
{
    /// <summary>
    /// View model for one named layer, holding its items, the counts shown in its header and its
    /// aggregate visibility.
    /// </summary>
    internal class ProjectLayerViewModel : PureViewModelBase
    {
        private bool _showWhenEmpty;
        private string _name;
        private bool _isActive;
        private bool _allowRenaming;
        private bool _selectionCanMoveHere;

        private readonly int _id;
        private readonly ObservableCollection<ProjectItemViewModel> _projectItems;

        public ProjectLayerViewModel(int id, string name, bool isActive, bool allowRenaming, bool showWhenEmpty)
        {
            _showWhenEmpty = showWhenEmpty;

            _id = id;
            Name = name;
            IsActive = isActive;
            AllowRenaming = allowRenaming;

            // Created after the property setters run, but those setters do not touch ProjectItems,
            // so the order is harmless.
            _projectItems = new ObservableCollection<ProjectItemViewModel>();
        }

        public int Id => _id;

        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name) { return; }

                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (value == _isActive) { return; }

                _isActive = value;
                OnPropertyChanged(nameof(IsActive));
                // CanBeSetActive and ShowLayer are computed from IsActive, so bindings are told to
                // refresh them too.
                OnPropertyChanged(nameof(CanBeSetActive));
                OnPropertyChanged(nameof(ShowLayer));
            }
        }

        public bool SelectionCanMoveHere
        {
            get { return _selectionCanMoveHere; }
            set
            {
                if (value == _selectionCanMoveHere) { return; }

                _selectionCanMoveHere = value;
                OnPropertyChanged(nameof(SelectionCanMoveHere));
            }
        }

        public bool CanBeSetActive => !IsActive;

        public bool AllowRenaming
        {
            get { return _allowRenaming; }
            set
            {
                if (value == _allowRenaming) { return; }

                _allowRenaming = value;
                OnPropertyChanged(nameof(AllowRenaming));
            }
        }

        [SafeForDependencyAnalysis]
        public bool? LayerVisibility => GetLayerVisibility();

        /// <summary>
        /// An active layer or one flagged ShowWhenEmpty stays visible even with zero items.
        /// </summary>
        [SafeForDependencyAnalysis]
        public bool ShowLayer => IsActive || ShowWhenEmpty || TotalItems > 0;

        [SafeForDependencyAnalysis]
        public bool ShowWhenEmpty
        {
            get { return _showWhenEmpty; }
            set
            {
                if (value == _showWhenEmpty) { return; }

                _showWhenEmpty = value;
                OnPropertyChanged(nameof(ShowWhenEmpty));
                OnPropertyChanged(nameof(ShowLayer));
            }
        } 

        /// <summary>
        /// Returns total number of items in the layer.
        /// </summary>
        [SafeForDependencyAnalysis]
        public int TotalItems => ProjectItems.Count;

        /// <summary>
        /// Returns total number of items in the layer that are selected.
        /// </summary>
        [SafeForDependencyAnalysis]
        public int TotalItemsSelected => ProjectItems.Count(item => item.IsSelected);

        [SafeForDependencyAnalysis]
        public string ItemsCountString => string.Format(MessageResources.GroupNameItemsSuffix_TextPart, TotalItems);

        /// <summary>
        /// The separator appears only when a selected-items suffix follows, so an unselected layer
        /// shows just the item count.
        /// </summary>
        [SafeForDependencyAnalysis]
        public string SelectedItemsSeparatorString => TotalItemsSelected > 0 ? NameHelper.DotSeparator : string.Empty;

        [SafeForDependencyAnalysis]
        public string SelectedItemsString => TotalItemsSelected > 0 ? string.Format(MessageResources.GroupNameSelectedItemsSuffix_TextPart, TotalItemsSelected) : string.Empty;

        [SafeForDependencyAnalysis]
        public ObservableCollection<ProjectItemViewModel> ProjectItems => _projectItems;

        /// <summary>
        /// Item adds, removes and selection or visibility changes are not raised here
        /// automatically; callers must invoke this after changing ProjectItems or an item's flags.
        /// </summary>
        public void RefreshDerivedProperties()
        {
            OnPropertyChanged(nameof(TotalItems));
            OnPropertyChanged(nameof(ItemsCountString));
            OnPropertyChanged(nameof(LayerVisibility));
            OnPropertyChanged(nameof(ShowLayer));
            OnPropertyChanged(nameof(SelectedItemsString));
        }

        /// <summary>
        /// Moves the item at the given index to its place by display name, assuming every other
        /// item is already in sorted order; call it after an item's Descriptor or Number changes.
        /// </summary>
        public void ResortItem(int indexOfItemToSort)
        {
            int compareViewModelsFunc(ProjectItemViewModel itemA, ProjectItemViewModel itemB)
            {
                return DisplayNameFacade.CompareDisplayNames(itemA.Descriptor, itemA.Number, itemB.Descriptor, itemB.Number);
            }

            CollectionMoveHelper.MoveByBinarySearch(ProjectItems, indexOfItemToSort, compareViewModelsFunc);
        }

        /// <summary>
        /// Tri-state summary for a layer checkbox, over the items with a visibility toggle: true if
        /// all are visible, false if all are hidden or there are none, null if mixed.
        /// </summary>
        private bool? GetLayerVisibility()
        {
            var trueFound = false;
            var falseFound = false;
            foreach (var item in ProjectItems)
            {
                // Items with no visibility toggle report IsVisible false, so they are skipped.
                if (!item.CanSetVisibility) { continue; }

                if (item.IsVisible) { trueFound = true; }
                else { falseFound = true; }

                // Once both states are seen the result is settled as null, so the rest of the list
                // need not be scanned.
                if (trueFound && falseFound) { break; }
            }

            if (!trueFound && !falseFound) 
            {
                // Layer is either empty or contains no Visibility items
                return false; 
            }

            if (falseFound && trueFound) 
            { 
                // Layer contains both Visible and Hidden items
                return null; 
            }

            if (falseFound && !trueFound) 
            { 
                // Layer is not empty and all items are Hidden (but contains Visibility items)
                return false; 
            }

            // Layer is not empty and all items are Visible
            return true;
        }
    }
}
