/*
 * Feeds the item info panel from two observable streams supplied to the constructor. Item display
 * info goes through SetItemDisplayInfo, which sets the caption, the records and the refresh-button
 * flag together. Selection counts replace SelectionCountInfo directly. The visibility flags for
 * the multi-selection and empty-selection boxes are computed from both values on each read. User
 * actions are forwarded asynchronously to the selection service or the job scheduler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Input;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.SelectionInfo;

namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
    [NotifyPropertyChanged]
    partial class ItemInfoDisplayViewModel:INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private List<SelectionCountInfo> _selectionCountInfo;

        public List<SelectionCountInfo> SelectionCountInfo
        {
            get => _selectionCountInfo;
            private set => _selectionCountInfo = value;
        }

        /// <summary>
        /// Shown only when no records are displayed and the count list has entries. For example,
        /// with records null and two counts present, this box shows instead of the record list.
        /// </summary>
        public bool IsMultiSelectionBoxVisible =>
            ItemInfoPairsForDisplay == null && SelectionCountInfo != null && SelectionCountInfo.Count > 0;

        /// <summary>
        /// Shown when no records are displayed and the count list is null or empty. It never shows
        /// together with the multi-selection box, and neither box shows while records are present.
        /// </summary>
        public bool IsEmptySelectionBoxVisible =>
            ItemInfoPairsForDisplay == null && (SelectionCountInfo != null && SelectionCountInfo.Count == 0 || SelectionCountInfo == null);

        private string _infoBoxCaption;
        public string InfoBoxCaption
        {
            get => _infoBoxCaption;
            private set => _infoBoxCaption = value;
        }

        private IEnumerable<ItemInfoRecord> _infoRecords;

        public IEnumerable<ItemInfoRecord> ItemInfoPairsForDisplay
        {
            get => _infoRecords;
            private set => _infoRecords = value;
        }

        private bool _refreshButtonIsVisible;

        /// <summary>Shown while a record is stale and the item allows recalculating it.</summary>
        public bool RefreshButtonIsVisible
        {
            get => _refreshButtonIsVisible;
            private set => _refreshButtonIsVisible = value;
        }

        /// <summary>The refresh button's command: recalculates the volumes (RefreshVolume).</summary>
        public ICommand RefreshVolumeCommand => new RelayCommand(RefreshVolume);

        /// <summary>
        /// Three label/value pairs, separated by semicolons.
        /// </summary>
        private const string PointInfoDisplayTextFormat = "{0}: {1}; {2}: {3}; {4}: {5}";
        private readonly ISelectionService _itemInfoFeatureService;
        private readonly IJobScheduler _volumeFeatureService;

        private void SetItemDisplayInfo(ItemDisplayInfo info)
        {
            if (info != null)
            {
                InfoBoxCaption = info.InfoBoxCaption;
                ItemInfoPairsForDisplay = info.InfoRecords;
                // For example, a dirty record on an item whose CanRecalculateInfo is false leaves
                // the button hidden.
                RefreshButtonIsVisible = info.InfoRecords.Any(i => i.IsDirty) && info.CanRecalculateInfo;
            }
            else
            {
                // A null info clears the panel. Because the records become null, one of the two
                // selection boxes takes over.
                InfoBoxCaption = string.Empty;
                ItemInfoPairsForDisplay = null;
                RefreshButtonIsVisible = false;
            }
        }

        public ItemInfoDisplayViewModel(IPlottable itemDisplayInfoObservables, ISelectionService itemInfoFeatureService, IJobScheduler volumeFeatureService)
        {
            _itemInfoFeatureService = itemInfoFeatureService;
            _volumeFeatureService = volumeFeatureService;
            itemDisplayInfoObservables.ObserveItemDisplay().Subscribe(SetItemDisplayInfo);
            // Each emitted count list replaces the previous one; the lists are not merged.
            itemDisplayInfoObservables.ObserveSelectionCounts().Subscribe(info => { SelectionCountInfo = info; });
        }



        /// <summary>
        /// Selects the items of one type, clicked in the selection counts; keepAppend keeps the
        /// current selection.
        /// </summary>
        public async void SelectItemType(DorveTo.Core.Common.Domain.Project.ProjectItemType itemType, bool keepAppend)
        {
            await _itemInfoFeatureService.SetTypeSelectedAsync(itemType, keepAppend);
        }

        private async void RefreshInfoAboutPoints( System.Collections.IList selectedItems)
        {
            // Sends the currently displayed records to the service as a list snapshot.
            await _itemInfoFeatureService.UpdateItemsAsync(ItemInfoPairsForDisplay.ToList());
        }

        private async void RefreshVolume()
        {
            // Starts the scheduler's CalculateAll and does not track which records were dirty.
            await _volumeFeatureService.CalculateAll();
        }

        private async void RefreshDensity()
        {
            await _itemInfoFeatureService.RefreshAsync();
        }
    }
}
