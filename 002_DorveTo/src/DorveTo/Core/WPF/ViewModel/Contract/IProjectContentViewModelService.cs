using System;
using System.Collections.Generic;

namespace DorveTo.Core.WPF.ViewModel.Contract
{
    /// <summary>
    /// The project content list as its view drives it: selection, visibility, pinning, renaming,
    /// layers, cut/copy/paste and flying to an item.
    /// </summary>
    internal interface IProjectContentViewModelService
    {
        IObservable<int> LayerRenameRequestObservable { get; }

        bool IsEnabled { get; }

        bool IsContextMenuEnabled { get; }

        bool PinningAllowed { get; }

        bool MultipleTerrainStatesAvailable { get; }

        void SetLayerBeingDraggedOver(string layerName);

        List<int> GetAllSelectedItemIds();

        Dictionary<int, string> GetAllLayers();

        void SetSelectedItems(List<int> itemIds);

        void ToggleSelectedItems(List<int> itemIds);

        void SetItemVisibility(List<int> itemIds, bool isVisible);

        void PinItems(List<int> itemIds, bool isPinned);

        void RenameItem(int itemId, string descriptor, int? number);

        void FlyToItem(int itemId);

        void MoveItemsToLayer(int layerId, List<int> itemIds);

        void SetLayerActive(int layerId);

        void RenameLayer(int layerId, string name);

        void DeleteLayer(int layerId);

        void PasteToLayer(int layerId);

        void CutSelectedItems();

        void CopySelectedItems();

        void DeleteSelectedItems();
    }
}
