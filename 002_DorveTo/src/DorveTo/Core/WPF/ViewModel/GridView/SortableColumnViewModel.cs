/*
 * Column view models for a sortable grid, where at most one column among those handled together is
 * marked as the sort key. A click goes through OnSortableViewModelClicked, which unmarks the other
 * columns and then lets the clicked column either toggle its direction or become the key.
 * GetSortedList then orders the items with the comparer of the first marked column it finds.
 * PostSharp's NotifyPropertyChanged attribute adds change notification to the class.
 */
using PostSharp.Patterns.Model;
using System.Collections.Generic;
using System.Linq;

namespace DorveTo.Core.WPF.ViewModel.GridView
{
    [NotifyPropertyChanged]
    partial class SortableColumnViewModel<TToCompare>
    {
        #region Private Variablesvm

        bool _sortedBy;

        bool _descending;

        string _header;

        IComparer<TToCompare> _comparer;

        #endregion


        #region Constructor

        /// <summary>
        /// The column starts unmarked with the ascending direction.
        /// </summary>
        protected SortableColumnViewModel(IComparer<TToCompare> comparer, string header)
        {
            _comparer = comparer;

            Header = header;

            Reset();
        }

        #endregion

        #region Public Properties

        public string Header
        {
            get => _header;
            private set => _header = value;
        }

        public bool SortedBy
        {
            get => _sortedBy;
            private set => _sortedBy = value;
        }

        public bool SortedDescending
        {
            get => _descending;
            private set => _descending = value;
        }

        public bool SortedAscending => !_descending;

        #endregion

        #region Public Methods

        /// <summary>
        /// The reset loop runs before this column is marked, because a reset of this column inside
        /// the loop would otherwise undo the marking.
        /// </summary>
        public void SortAscendingByThisAndResetOthers(IEnumerable<SortableColumnViewModel<TToCompare>> allColumnVms)
        {
            foreach (var vm in allColumnVms)
            {
                vm.Reset();
            }

            _sortedBy = true;

            _descending = false;
        }

        /// <summary>
        /// Only the column that is already the key toggles its direction; a new key keeps the
        /// direction it last had. For example, if A was descending and B was then clicked, clicking
        /// A again sorts descending.
        /// </summary>
        public void OnSortClicked()
        {
            if (SortedBy)
            {
                var newDescending = !SortedDescending;

                SortedDescending = newDescending;
            }
            else
            {
                SortedBy = true;
            }
        }

        public IComparer<TToCompare> Comparer { get => _comparer; }

        #endregion

        #region Public Static Methods

        public static void OnSortableViewModelClicked(SortableColumnViewModel<TToCompare> clickedVm,
            IEnumerable<SortableColumnViewModel<TToCompare>> allVms)
        {
            // Except leaves out the clicked column, so its SortedBy survives and OnSortClicked can
            // toggle it; Except also drops duplicate entries.
            foreach (var otherVm in allVms.Except(new List<SortableColumnViewModel<TToCompare>>() { clickedVm })) // This is a tad bit inefficient, but whatever
            {
                otherVm.SortedBy = false;
            }

            clickedVm.OnSortClicked();
        }

        public static List<TToCompare> GetSortedList(IEnumerable<TToCompare> items,
            IEnumerable<SortableColumnViewModel<TToCompare>> allVms)
        {
            // The first marked column wins; with none marked, a copy in the original order is
            // returned.
            foreach (var vm in allVms)
            {
                if (!vm.SortedBy)
                {
                    continue;
                }

                if (vm.SortedAscending)
                {
                    return items.OrderBy(i => i, vm.Comparer).ToList();
                }
                else
                {
                    return items.OrderByDescending(i => i, vm.Comparer).ToList();
                }
            }

            return items.ToList();
        }

        #endregion

        #region Private Helpers

        private void Reset()
        {
            _sortedBy = false;

            _descending = false;
        }

        #endregion
    }
}
