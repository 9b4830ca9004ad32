/*
 * Turns mouse, keyboard, drag-and-drop and context-menu events on a list of layers and their items
 * into calls on a project content view-model service, which it takes lazily from the DataContext.
 * Handlers tell layers and items apart by the type of the sender's DataContext, either
 * ProjectLayerViewModel or ProjectItemViewModel. Layer and item renaming happens in place: named
 * template elements are swapped by visibility, and the edit is committed on Return, Escape or loss
 * of focus. Item dragging runs through three handlers that share the fields below: preview mouse
 * down records a start point and captures the mouse, preview mouse move starts the drag once the
 * system threshold is passed, and mouse up narrows the selection or ends tracking. Drop targets on
 * layers read the dragged ids back and move them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Unity;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Vs.WPF.ViewModel.ProjectContent;
using App.Views;
using Fluent;
using DorveTo.Core;
using CheckBox = Fluent.CheckBox;
using ComboBox = Fluent.ComboBox;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using DragDrop = System.Windows.DragDrop;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using TextBox = Fluent.TextBox;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;

namespace DorveTo.Vs.WPF.View.ProjectContent
{
    /// <summary>
    /// Interaction logic for ProjectContentView.xaml
    /// </summary>
    public partial class ProjectContentView
    {
        #region Constants

        /// <summary>
        /// Names of elements inside the XAML data templates, looked up at run time with FindName;
        /// each must match the x:Name in the XAML, and the casts on the results throw if an element
        /// is renamed there and not here.
        /// </summary>
        private const string PinButtonContainerGrid = nameof(PinButtonContainerGrid);
        private const string ProjectItemNameTextBlock = nameof(ProjectItemNameTextBlock);
        private const string ProjectItemRenameGrid = nameof(ProjectItemRenameGrid);
        private const string ProjectItemNumberTextBox = nameof(ProjectItemNumberTextBox);
        private const string ProjectItemDescriptorTextBox = nameof(ProjectItemDescriptorTextBox);
        private const string ProjectItemPinButton = nameof(ProjectItemPinButton);
        private const string ProjectLayerHeaderRenameTextBox = nameof(ProjectLayerHeaderRenameTextBox);
        private const string ProjectLayerHeaderTextBlock = nameof(ProjectLayerHeaderTextBlock);
        private const string ExpanderToggleButton = nameof(ExpanderToggleButton);
        private const string ProjectLayerMainGrid = nameof(ProjectLayerMainGrid);
        private const string MoveToLayerContextMenuItem = nameof(MoveToLayerContextMenuItem);
        /// <summary>
        /// Custom drag-and-drop format key; the drag source stores a List&lt;int&gt; of item ids
        /// under it, and the layer drop handlers read it back under the same key.
        /// </summary>
        private const string DragAndDropDataFormat = "ItemIds";

        #endregion Constants

        #region Private Variables

        /// <summary>
        /// Pointer position at left button down, taken relative to the window root
        /// (GetPosition(null)) so that the later move position, taken the same way, can be
        /// subtracted from it to test the drag threshold.
        /// </summary>
        private Point _potentialDragStartPoint;
        /// <summary>
        /// Id of an already selected item that was pressed with no modifier keys; the mouse up on
        /// that same item then makes it the only selection, so pressing on one of several selected
        /// items still lets the whole selection be dragged.
        /// </summary>
        private int? _potentialItemIdToReselect;
        /// <summary>
        /// Drag state shared by the item mouse handlers: TrackingMouse is set on a plain press
        /// outside the pin button, NotTracking on mouse up, and DragInProgress after a drag has
        /// been started.
        /// </summary>
        private DragStatus _dragStatus = DragStatus.NotTracking;
        /// <summary>
        /// Backing field for ProjectContentViewModelService, filled on first access.
        /// </summary>
        private IProjectContentViewModelService _projectContentViewModelServiceHolder;

        #endregion Private Variables

        #region Constructors

        public ProjectContentView()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// On first access casts the DataContext to ProjectContentViewModel, caches it and
        /// subscribes HandleLayerRenameRequest to its layer rename observable, so the subscription
        /// is made once. The DataContext must already be a ProjectContentViewModel when any handler
        /// first runs: otherwise the cast yields null and the Subscribe call throws. The cached
        /// instance is kept even if the DataContext later changes.
        /// </summary>
        private IProjectContentViewModelService ProjectContentViewModelService
        {
            get
            {
                if (_projectContentViewModelServiceHolder == null)
                {
                    _projectContentViewModelServiceHolder = DataContext as ProjectContentViewModel;
                    _projectContentViewModelServiceHolder.LayerRenameRequestObservable.Subscribe(HandleLayerRenameRequest);
                }

                return _projectContentViewModelServiceHolder;
            }
        }

        #endregion Properties

        #region Control Events

        #region Layer events

        /// <summary>
        /// Mouse up on a layer selects the layer's items as a group: with either Ctrl key held they
        /// go to ToggleSelectedItems, otherwise they replace the selection through
        /// SetSelectedItems.
        /// </summary>
        private void ProjectLayer_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var layerDiv = sender as FrameworkElement;

            var layerViewModel = layerDiv?.DataContext as ProjectLayerViewModel;
            if (layerViewModel != null)
            {
                var addToSelection = Keyboard.IsKeyDown(Key.LeftCtrl) ||
                                     Keyboard.IsKeyDown(Key.RightCtrl);

                // Ids of every item in the layer's ProjectItems collection, in collection order.
                var visibleItemIds = layerViewModel.ProjectItems.Select(item => item.Id).ToList();

                if (addToSelection)
                {
                    ProjectContentViewModelService.ToggleSelectedItems(visibleItemIds);
                }
                else
                {
                    ProjectContentViewModelService.SetSelectedItems(visibleItemIds);
                }
            }
        }

        /// <summary>
        /// Ctrl+A while the layer has the key event selects all of its items. It reads the live
        /// keyboard state, so A counts as pressed here even when e.Key is the Ctrl key.
        /// </summary>
        private void ProjectLayer_OnKeyDown(object sender, KeyEventArgs e)
        {
            var layerDiv = sender as FrameworkElement;

            var layerViewModel = layerDiv?.DataContext as ProjectLayerViewModel;
            if (layerViewModel != null)
            {
                var controlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

                if (Keyboard.IsKeyDown(Key.A) && controlDown)
                {
                    var visibleItemIds = layerViewModel.ProjectItems.Select(item => item.Id).ToList();

                    ProjectContentViewModelService.SetSelectedItems(visibleItemIds);
                }
            }
        }

        /// <summary>
        /// Drop on a layer reads the dragged ids. It moves them only if at least one is not already
        /// in this layer, and then always clears the drag-over highlight. For example, dragging [4,
        /// 7] onto a layer holding 4 moves both ids, because 7 lies elsewhere; dragging [4] alone
        /// changes nothing.
        /// </summary>
        private void ProjectLayer_OnDrop(object sender, DragEventArgs e)
        {
            var fe = sender as FrameworkElement;
            var layerViewModel = fe?.DataContext as ProjectLayerViewModel;
            if (layerViewModel != null)
            {
                var data = e.Data.GetData(DragAndDropDataFormat);
                // The payload must be exactly a List<int>; a missing payload or any other type,
                // including a subclass, returns early and also skips clearing the highlight below.
                if (data?.GetType() != typeof(List<int>))
                {
                    return;
                }
                var itemIdsToMove = (List<int>)data;
                if (itemIdsToMove.Any(itemId => layerViewModel.ProjectItems.All(itemViewModel => itemViewModel.Id != itemId)))
                {
                    ProjectContentViewModelService.MoveItemsToLayer(layerViewModel.Id, itemIdsToMove);
                }

                ProjectContentViewModelService.SetLayerBeingDraggedOver(null);
            }
        }

        /// <summary>
        /// Drag entering a layer uses the same "any id not already here" rule as the drop. It shows
        /// the Move cursor and highlights the layer by name, or shows no-drop and clears the
        /// highlight. Foreign payloads return before Effects is set.
        /// </summary>
        private void ProjectLayer_OnDragEnter(object sender, DragEventArgs e)
        {
            var fe = sender as FrameworkElement;
            var layerViewModel = fe?.DataContext as ProjectLayerViewModel;
            if (layerViewModel != null)
            {
                var data = e.Data.GetData(DragAndDropDataFormat);
                if (data?.GetType() != typeof(List<int>))
                {
                    return;
                }
                if (((List<int>)data).Any(itemId => layerViewModel.ProjectItems.All(itemViewModel => itemViewModel.Id != itemId)))
                {
                    e.Effects = DragDropEffects.Move;
                    ProjectContentViewModelService.SetLayerBeingDraggedOver(layerViewModel.Name);
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                    ProjectContentViewModelService.SetLayerBeingDraggedOver(null);
                }
            }
        }

        /// <summary>
        /// DragLeave is also raised when the pointer passes onto a child element, so the highlight
        /// is cleared only when the position relative to the layer is not below both its
        /// ActualWidth and ActualHeight.
        /// </summary>
        private void ProjectLayer_OnDragLeave(object sender, DragEventArgs e)
        {
            var fe = sender as FrameworkElement;
            if (fe != null &&
                fe.DataContext is ProjectLayerViewModel)
            {
                var mousePos = e.GetPosition(fe);
                var stillInElement = (mousePos.X < fe.ActualWidth && mousePos.Y < fe.ActualHeight);
                if (!stillInElement)
                {
                    ProjectContentViewModelService.SetLayerBeingDraggedOver(null);
                }
            }
        }

        /// <summary>
        /// Layer visibility check box: the new visibility is the opposite of LayerVisibility and is
        /// applied to every item in the layer. Marking the event handled keeps the check box from
        /// toggling itself, so the change goes only through the service. Disabled check boxes fall
        /// through untouched.
        /// </summary>
        private void LayerVisibilityCheckBox_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var fe = sender as FrameworkElement;

            var layerViewModel = fe?.DataContext as ProjectLayerViewModel;
            if (layerViewModel != null && fe.IsEnabled)
            {
                var newVisibility = layerViewModel.LayerVisibility == false;

                var itemIds = layerViewModel.ProjectItems.Select(item => item.Id).ToList();
                ProjectContentViewModelService.SetItemVisibility(itemIds, newVisibility);

                e.Handled = true;
            }
        }

        /// <summary>
        /// Only layers whose view model reports CanBeSetActive are passed to SetLayerActive.
        /// </summary>
        private void SetLayerActiveMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;
            var layerViewModel = fe?.DataContext as ProjectLayerViewModel;
            if (layerViewModel != null && layerViewModel.CanBeSetActive)
            {
                ProjectContentViewModelService.SetLayerActive(layerViewModel.Id);
            }
        }

        /// <summary>
        /// Starts renaming when the view model asks for a layer by id. It walks the generated
        /// containers of the layers ItemsControl, finds each header text block in its template, and
        /// starts the rename on the first one whose view model has that id. Layers whose containers
        /// are not generated return null from ContainerFromIndex and are skipped, so no rename
        /// starts for them.
        /// </summary>
        private void HandleLayerRenameRequest(int layerId)
        {
            for (int i = 0; i < ProjectLayersItemsControl.Items.Count; i++)
            {
                var container = ProjectLayersItemsControl.ItemContainerGenerator.ContainerFromIndex(i) as ContentPresenter;
                if (container != null)
                {
                    var renameTextBlock = container.ContentTemplate.FindName(ProjectLayerHeaderTextBlock, container) as TextBlock;
                    if (renameTextBlock != null)
                    {
                        var layerViewModel = renameTextBlock.DataContext as ProjectLayerViewModel;
                        if (layerViewModel != null && layerViewModel.Id == layerId)
                        {
                            RenameForLayerHeaderTextBlock(renameTextBlock, layerViewModel);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rename from the layer context menu: the menu item's Parent is the ContextMenu, and its
        /// PlacementTarget must be the header TextBlock, which is then swapped for the rename box.
        /// Any other placement target does nothing.
        /// </summary>
        private void RenameLayerMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;

            var layerViewModel = fe?.DataContext as ProjectLayerViewModel;
            if (layerViewModel != null)
            {
                var contextMenu = fe.Parent as ContextMenu;
                if (contextMenu != null)
                {
                    var layerHeaderTextBlock = contextMenu.PlacementTarget as TextBlock;
                    if (layerHeaderTextBlock != null)
                    {
                        RenameForLayerHeaderTextBlock(layerHeaderTextBlock, layerViewModel);
                    }
                }
            }
        }

        /// <summary>
        /// Moves every currently selected item, not only the clicked one, into the layer of the
        /// menu item.
        /// </summary>
        private void MoveSelectionToLayer_Click(object sender, RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;

            var layerViewModel = fe?.DataContext as ProjectLayerViewModel;
            if (layerViewModel != null)
            {
                ProjectContentViewModelService.MoveItemsToLayer(layerViewModel.Id, ProjectContentViewModelService.GetAllSelectedItemIds());
            }
        }

        /// <summary>
        /// Hides the header text block, shows the rename text box prefilled with the current layer
        /// name, and gives it keyboard focus. FindName resolves in the text block's template
        /// namescope, and the cast throws if no such box exists.
        /// </summary>
        private void RenameForLayerHeaderTextBlock(TextBlock layerHeaderTextBlock, ProjectLayerViewModel layerViewModel)
        {
            var layerHeaderRenameTextBox = (TextBox)layerHeaderTextBlock.FindName(ProjectLayerHeaderRenameTextBox);

            layerHeaderTextBlock.Visibility = Visibility.Collapsed;
            layerHeaderRenameTextBox.Visibility = Visibility.Visible;
            layerHeaderRenameTextBox.Text = layerViewModel.Name;
            layerHeaderRenameTextBox.GiveKeyboardFocus();
        }

        /// <summary>
        /// LostFocus bubbles up from inner parts of the box, so the rename is committed only once
        /// keyboard focus has left the whole text box.
        /// </summary>
        private void ProjectLayerHeaderRenameTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            var layerRenameTextBox = sender as TextBox;

            if (layerRenameTextBox != null &&
                !layerRenameTextBox.IsKeyboardFocusWithin)
            {
                DoRenameLayer(layerRenameTextBox);
            }
        }

        /// <summary>
        /// Return and Escape both commit the typed text through DoRenameLayer; Escape does not
        /// restore the old name.
        /// </summary>
        private void ProjectLayerHeaderRenameTextBox_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            var layerRenameTextBox = sender as TextBox;

            if (layerRenameTextBox != null)
            {
                if (e.Key == Key.Return || e.Key == Key.Escape)
                {
                    DoRenameLayer(layerRenameTextBox);
                }
            }
        }

        /// <summary>
        /// A blank or whitespace-only name sends nothing and leaves the rename box showing.
        /// Otherwise it renames the layer by id and swaps the header text block back in.
        /// </summary>
        private void DoRenameLayer(TextBox layerRenameTextBox)
        {
            if (!string.IsNullOrWhiteSpace(layerRenameTextBox.Text))
            {
                var layerViewModel = layerRenameTextBox.DataContext as ProjectLayerViewModel;
                if (layerViewModel != null)
                {
                    ProjectContentViewModelService.RenameLayer(layerViewModel.Id, layerRenameTextBox.Text);

                    var renameTextBlock = (TextBlock)layerRenameTextBox.FindName(ProjectLayerHeaderTextBlock);
                    renameTextBlock.Visibility = Visibility.Visible;
                    layerRenameTextBox.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Deletion is gated on AllowRenaming, so only layers that allow renaming can be deleted
        /// from this menu.
        /// </summary>
        private void DeleteLayerMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;

            var layerViewModel = fe?.DataContext as ProjectLayerViewModel;
            if (layerViewModel != null)
            {
                if (layerViewModel.AllowRenaming)
                {
                    ProjectContentViewModelService.DeleteLayer(layerViewModel.Id);
                }
            }
        }

        /// <summary>
        /// Pastes into the layer that owns the context menu, through its id.
        /// </summary>
        private void PasteMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;

            var layerViewModel = fe?.DataContext as ProjectLayerViewModel;
            if (layerViewModel != null)
            {
                ProjectContentViewModelService.PasteToLayer(layerViewModel.Id);
            }
        }

        #endregion Layer events

        #region Item events

        /// <summary>
        /// Preview press on an item. It is ignored while the item's rename grid is visible, so
        /// clicks inside the editors neither select nor drag. With no Ctrl or Shift, it starts drag
        /// tracking unless the pointer is over the pin button, captures the mouse so move and up
        /// events keep coming to this element, and notes the item for reselection if it is already
        /// selected. Ctrl or Shift clears that note.
        /// </summary>
        private void ProjectItem_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var fe = sender as FrameworkElement;
            var itemViewModel = fe?.DataContext as ProjectItemViewModel;
            if (itemViewModel != null)
            {
                var renameGrid = (Grid)fe.FindName(ProjectItemRenameGrid);
                if (renameGrid.Visibility == Visibility.Visible)
                {
                    return;
                }

                bool controlDown =
                    Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
                bool shiftDown =
                    Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

                // Only process this if neither control nor shift is down.
                if (!(controlDown || shiftDown))
                {
                    bool pinButtonIsHovered = false;
                    // The pin button is checked for hover only when pinning is allowed and several
                    // terrain states exist; in the other cases a press on it is treated like a
                    // press on the item.
                    if (ProjectContentViewModelService.PinningAllowed && ProjectContentViewModelService.MultipleTerrainStatesAvailable)
                    {
                        var pinButtonContainerGrid = fe.FindName(PinButtonContainerGrid);
                        if (pinButtonContainerGrid != null)
                        {
                            // The found element counts only when it is a PinButton; otherwise
                            // pinButtonIsHovered stays false and tracking starts.
                            var pinGrid = pinButtonContainerGrid as PinButton;
                            if (pinGrid != null)
                            {
                                pinButtonIsHovered = pinGrid.IsMouseOver;
                            }
                        }
                    }

                    if (!pinButtonIsHovered)
                    {
                        _potentialDragStartPoint = e.GetPosition(null);
                        _dragStatus = DragStatus.TrackingMouse;
                        fe.CaptureMouse();
                    }

                    if (itemViewModel.IsSelected)
                    {
                        // Make a note that we want the currently selected item(s) to become the only selected item(s) upon mouse down, but only if a drag doesn't happen.
                        _potentialItemIdToReselect = itemViewModel.Id;
                    }
                    else
                    {
                        _potentialItemIdToReselect = null;
                    }
                }
                else
                {
                    _potentialItemIdToReselect = null;
                }
            }
        }

        /// <summary>
        /// Completes a plain click: if this is the item noted on press, the selection becomes just
        /// this item. For example, with items 2, 5 and 8 selected, pressing and releasing on 5
        /// leaves only 5. Always ends drag tracking and releases the capture taken on press.
        /// </summary>
        private void ProjectItem_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var fe = sender as FrameworkElement;
            var itemViewModel = fe?.DataContext as ProjectItemViewModel;
            if (itemViewModel != null)
            {
                if (_potentialItemIdToReselect.HasValue && itemViewModel.Id == _potentialItemIdToReselect)
                {
                    ProjectContentViewModelService.SetSelectedItems(new List<int>() { itemViewModel.Id });
                }
                _potentialItemIdToReselect = null;

                _dragStatus = DragStatus.NotTracking;
                fe.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// ClickCount 1 runs the selection logic and 2 flies to the item; triple and further clicks
        /// do nothing here.
        /// </summary>
        private void ProjectItem_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var fe = sender as FrameworkElement;
            if (fe != null)
            {
                if (e.ClickCount == 1)
                {
                    HandleProjectItemSelected(fe);
                }
                else if (e.ClickCount == 2)
                {
                    HandleProjectItemDoubleClicked(fe);
                }
            }
        }

        /// <summary>
        /// A click with Ctrl adds the item to the selection or takes it out; a plain click on an
        /// unselected item makes it the only selection. A plain click on a selected item leaves the
        /// selection for the mouse up, so that the whole selection can still be dragged.
        /// </summary>
        private void HandleProjectItemSelected(FrameworkElement frameWorkElement)
        {
            var itemViewModel = frameWorkElement.DataContext as ProjectItemViewModel;
            if (itemViewModel != null)
            {
                var controlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

                if (controlDown)
                {
                    ProjectContentViewModelService.ToggleSelectedItems(new List<int>() { itemViewModel.Id });
                }
                else if (!itemViewModel.IsSelected)
                {
                    ProjectContentViewModelService.SetSelectedItems(new List<int>() { itemViewModel.Id });
                }

                frameWorkElement.Focus();
            }
        }

        /// <summary>
        /// A double-click while the rename grid is visible is ignored, so double-clicking inside
        /// the editors does not fly the view. Otherwise the item is focused and FlyToItem is called
        /// with its id.
        /// </summary>
        private void HandleProjectItemDoubleClicked(FrameworkElement frameWorkElement)
        {
            var itemViewModel = frameWorkElement.DataContext as ProjectItemViewModel;
            if (itemViewModel != null)
            {
                var renameGrid = (Grid)frameWorkElement.FindName(ProjectItemRenameGrid);
                if (renameGrid.Visibility == Visibility.Visible)
                {
                    return;
                }

                frameWorkElement.Focus();

                ProjectContentViewModelService.FlyToItem(itemViewModel.Id);
            }
        }

        /// <summary>
        /// A right click on an unselected item makes it the only selection, so the selection-based
        /// menu commands (cut, copy, delete) act on it. A right click on a selected item keeps the
        /// current multi-selection.
        /// </summary>
        private void ProjectItem_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var fe = sender as FrameworkElement;
            var itemViewModel = fe?.DataContext as ProjectItemViewModel;
            if (itemViewModel != null)
            {
                if (!itemViewModel.IsSelected)
                {
                    ProjectContentViewModelService.SetSelectedItems(new List<int>() { itemViewModel.Id });
                }

                fe.Focus();
            }
        }

        /// <summary>
        /// Starts a drag once the left button is held, tracking is on, and the pointer has moved
        /// past the system minimum drag distance horizontally or vertically since the press. For
        /// example, with a 4-pixel minimum, a move of 5 pixels in X from the start point starts the
        /// drag.
        /// </summary>
        private void ProjectItem_OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            var fe = sender as FrameworkElement;
            if (fe != null && fe.DataContext is ProjectItemViewModel)
            {
                var mousePosition = e.GetPosition(null);
                // Start point minus current point; only the absolute size of each axis is used, so
                // the direction does not matter.
                var difference = _potentialDragStartPoint - mousePosition;

                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if (_dragStatus == DragStatus.TrackingMouse)
                    {
                        if (Math.Abs(difference.X) > SystemParameters.MinimumHorizontalDragDistance ||
                            Math.Abs(difference.Y) > SystemParameters.MinimumVerticalDragDistance)
                        {
                            // The drag carries every selected id, not just the item under the
                            // pointer. ToList makes the payload the List<int> type that the layer
                            // drop handlers test for exactly.
                            var itemIdsToDrag = ProjectContentViewModelService.GetAllSelectedItemIds().ToList();

                            var dataToDrag = new DataObject(DragAndDropDataFormat, itemIdsToDrag);

                            try
                            {
                                // DoDragDrop does not return until the drag operation ends, so
                                // DragInProgress is set only after the drop or cancel. Exceptions
                                // from the drag are logged through ExceptionReporter and not
                                // rethrown.
                                DragDrop.DoDragDrop(fe, dataToDrag, DragDropEffects.Move);
                                _dragStatus = DragStatus.DragInProgress;
                            }
                            catch (Exception ex)
                            {
                                ExceptionReporter.LogException(ex, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Item visibility check box: toggles only this item's IsVisible through the service, and
        /// marks the event handled so the check box does not toggle itself; disabled boxes are left
        /// alone.
        /// </summary>
        private void ItemVisibilityCheckBox_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var fe = sender as FrameworkElement;
            var itemViewModel = fe?.DataContext as ProjectItemViewModel;
            if (itemViewModel != null)
            {
                if (fe.IsEnabled)
                {
                    ProjectContentViewModelService.SetItemVisibility(new List<int>() { itemViewModel.Id }, !itemViewModel.IsVisible);

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Rename from the item context menu. The menu's PlacementTarget must be the item's main
        /// grid. The name text block and pin container are hidden, the rename grid is shown, the
        /// displayed name is split into descriptor and number for the two boxes, and focus goes to
        /// the descriptor box.
        /// </summary>
        private void RenameItemMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;

            var itemViewModel = fe?.DataContext as ProjectItemViewModel;
            if (itemViewModel != null)
            {
                var contextMenu = fe.Parent as ContextMenu;
                if (contextMenu != null)
                {
                    var itemMainGrid = contextMenu.PlacementTarget as Grid;
                    if (itemMainGrid != null)
                    {
                        var itemNameTextBlock = (TextBlock)itemMainGrid.FindName(ProjectItemNameTextBlock);
                        var itemRenameGrid = (Grid) itemMainGrid.FindName(ProjectItemRenameGrid);
                        var itemPinButtonGrid = (Grid) itemMainGrid.FindName(PinButtonContainerGrid);
                        var descriptorTextBox = (TextBox)itemRenameGrid.FindName(ProjectItemDescriptorTextBox);
                        var numberTextBox = (TextBox)itemRenameGrid.FindName(ProjectItemNumberTextBox);

                        itemNameTextBlock.Visibility = Visibility.Collapsed;
                        itemPinButtonGrid.Visibility = Visibility.Collapsed;
                        itemRenameGrid.Visibility = Visibility.Visible;

                        // For example, a displayed name "Tree #12" fills the descriptor box with
                        // "Tree" and the number box with "12".
                        var (descriptor, number) = ParseDescriptorAndNumber(itemNameTextBlock.Text);

                        descriptorTextBox.Text = descriptor;
                        numberTextBox.Text = number;

                        descriptorTextBox.GiveKeyboardFocus();
                    }
                }
            }
        }

        /// <summary>
        /// Return or Escape in either rename box commits both boxes together; the other box is
        /// found by name in the same template namescope. Escape commits like Return.
        /// </summary>
        private void ProjectItemTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox != null)
            {
                if (e.Key == Key.Return || e.Key == Key.Escape)
                {
                    TextBox descriptorTextBox, numberTextBox;
                    if (textBox.Name == ProjectItemDescriptorTextBox)
                    {
                        descriptorTextBox = textBox;
                        numberTextBox = (TextBox) textBox.FindName(ProjectItemNumberTextBox);
                    }
                    else
                    {
                        descriptorTextBox = (TextBox) textBox.FindName(ProjectItemDescriptorTextBox);
                        numberTextBox = textBox;
                    }

                    DoRenameItem(descriptorTextBox, numberTextBox);
                }
            }
        }

        /// <summary>
        /// LostFocus bubbles from both inner text boxes, so moving focus between descriptor and
        /// number keeps the editor open; the commit happens only once focus has left the whole
        /// rename grid.
        /// </summary>
        private void ProjectItemRenameGrid_OnLostFocus(object sender, RoutedEventArgs e)
        {
            var itemMainGrid = sender as Grid;

            if (itemMainGrid != null &&
                !itemMainGrid.IsKeyboardFocusWithin)
            {
                var descriptorTextBox = (TextBox) itemMainGrid.FindName(ProjectItemDescriptorTextBox);
                var numberTextBox = (TextBox) itemMainGrid.FindName(ProjectItemNumberTextBox);

                DoRenameItem(descriptorTextBox, numberTextBox);
            }
        }

        /// <summary>
        /// Sends a rename only when the descriptor is not blank. The number is passed as null
        /// unless it parses as an int of zero or more: "12" gives 12, while "-3", "abc" and an
        /// empty box give null. Unlike the layer rename, the editor is closed and the name and pin
        /// controls restored even when the descriptor is blank and nothing was sent.
        /// </summary>
        private void DoRenameItem(TextBox descriptorTextBox, TextBox numberTextBox)
        {
            var itemViewModel = descriptorTextBox.DataContext as ProjectItemViewModel;
            if (itemViewModel != null)
            {
                if (!string.IsNullOrWhiteSpace(descriptorTextBox.Text))
                {
                    int? number = null;
                    if (int.TryParse(numberTextBox.Text, out var parsedNumber))
                    {
                        if (parsedNumber >= 0)
                        {
                            number = parsedNumber;
                        }
                    }
                    ProjectContentViewModelService.RenameItem(itemViewModel.Id, descriptorTextBox.Text, number);
                }

                var renameGrid = (Grid)descriptorTextBox.FindName(ProjectItemRenameGrid);
                var itemNameTextBlock = (TextBlock)descriptorTextBox.FindName(ProjectItemNameTextBlock);
                var pinButtonGrid = (Grid)descriptorTextBox.FindName(PinButtonContainerGrid);
                itemNameTextBlock.Visibility = Visibility.Visible;
                pinButtonGrid.Visibility = Visibility.Visible;
                renameGrid.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Splits a display name on '#'. If there are at least two segments and the last parses as
        /// an int of zero or more, that segment is the number, and the descriptor is the name with
        /// that segment and the two characters before it removed. Otherwise the whole name is the
        /// descriptor and the number is empty.
        /// </summary>
        private static (string descriptor, string number) ParseDescriptorAndNumber(string itemName)
        {
            string descriptor = String.Empty;
            string number = String.Empty;

            var tokens = itemName.Split('#');

            var descriptorAndNumberDetected = false;

            if (tokens.Length > 1)
            {
                var lastToken = tokens[tokens.Length - 1];

                if (int.TryParse(lastToken, out var probableNumber))
                {
                    if (probableNumber >= 0)
                    {
                        // Descriptor and number detected
                        number = lastToken;

                        // Removes the number plus two characters, the '#' and the one before it:
                        // "Tree #12" has length 8, and 8 - (2 + 2) = 4 gives "Tree". For "#5", 2 -
                        // 3 = -1, so the descriptor stays empty and the number is "5".
                        var possibleDescriptorLength = itemName.Length - (lastToken.Length + 2);
                        if (possibleDescriptorLength >= 0)
                        {
                            descriptor = itemName.Substring(0, possibleDescriptorLength);
                        }

                        descriptorAndNumberDetected = true;
                    }
                }
            }

            // If the descriptor and number was not detected then we treat the entire name as a descriptor and give no number.
            if (!descriptorAndNumberDetected)
            {
                descriptor = itemName;
            }

            return (descriptor, number);
        }

        /// <summary>
        /// Cuts the whole selection; the clicked item only has to be an item view model and the
        /// menu item enabled.
        /// </summary>
        private void CutItemMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;

            var itemViewModel = fe?.DataContext as ProjectItemViewModel;
            if (itemViewModel != null && fe.IsEnabled)
            {
                ProjectContentViewModelService.CutSelectedItems();
            }
        }

        /// <summary>
        /// Copies the whole selection under the same conditions as cut.
        /// </summary>
        private void CopyItemMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;

            var itemViewModel = fe?.DataContext as ProjectItemViewModel;
            if (itemViewModel != null && fe.IsEnabled)
            {
                ProjectContentViewModelService.CopySelectedItems();
            }
        }

        /// <summary>
        /// Deletes the whole selection under the same conditions as cut.
        /// </summary>
        private void DeleteItemMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;

            var itemViewModel = fe?.DataContext as ProjectItemViewModel;
            if (itemViewModel != null && fe.IsEnabled)
            {
                ProjectContentViewModelService.DeleteSelectedItems();
            }
        }

        /// <summary>
        /// Toggles the pin of just this item, and only when pinning is allowed and several terrain
        /// states exist, the same condition the press handler uses for the pin hover check.
        /// </summary>
        private void ProjectItemPinButton_OnClick(object sender, RoutedEventArgs e)
        {
            var fe = sender as PinButton;

            var itemViewModel = fe?.DataContext as ProjectItemViewModel;
            if (itemViewModel != null)
            {
                if (ProjectContentViewModelService.PinningAllowed && ProjectContentViewModelService.MultipleTerrainStatesAvailable)
                {
                    ProjectContentViewModelService.PinItems(new List<int>() { itemViewModel.Id }, !itemViewModel.IsPinned);
                }
            }
        }

        #endregion Item events

        #region Other events

        /// <summary>
        /// While the drag tooltip is open, moves it to the pointer position relative to the main
        /// grid, 20 units lower so it sits below the cursor.
        /// </summary>
        private void ProjectContentView_OnDragOver(object sender, DragEventArgs e)
        {
            if (DragDropTooltip.IsOpen)
            {
                var pos = e.GetPosition(ProjectContentMainGrid);

                DragDropTooltip.HorizontalOffset = pos.X;
                DragDropTooltip.VerticalOffset = pos.Y + 20;
            }
        }

        /// <summary>
        /// Collapses every layer by unchecking the expander toggle in each generated container;
        /// layers without a generated container are skipped.
        /// </summary>
        private void CollapseAllHyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < ProjectLayersItemsControl.Items.Count; i++)
            {
                var container = ProjectLayersItemsControl.ItemContainerGenerator.ContainerFromIndex(i) as ContentPresenter;

                if (container != null)
                {
                    var expanderToggleButtonControl = container.ContentTemplate.FindName(ExpanderToggleButton, container);
                    if (expanderToggleButtonControl != null)
                    {
                        var toggleButton = expanderToggleButtonControl as ToggleButton;
                        if (toggleButton != null)
                        {
                            toggleButton.IsChecked = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects the whole text when a text box gains keyboard focus, so typing replaces the old
        /// value.
        /// </summary>
        private void TextBox_OnGotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            textBox?.SelectAll();
        }

        /// <summary>
        /// The first click into an unfocused text box only focuses it and is marked handled. This
        /// stops the click from placing the caret and undoing the select-all done on focus.
        /// </summary>
        private void TextBox_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                if (!textBox.IsKeyboardFocusWithin)
                {
                    textBox.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// A click on the scroll viewer's own empty area, not on a child (OriginalSource is the
        /// viewer), clears the selection and moves focus to the main grid. This only happens while
        /// the service reports IsEnabled.
        /// </summary>
        private void ProjectContentScrollViewer_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ProjectContentViewModelService.IsEnabled)
            {
                var scrollViewer = sender as ScrollViewer;
                if (scrollViewer != null)
                {
                    if ((e.OriginalSource == sender) && (scrollViewer.DataContext is ProjectContentViewModel))
                    {
                        ProjectContentViewModelService.SetSelectedItems(new List<int>());

                        ProjectContentMainGrid.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// When the service disables context menus, the right button up is marked handled in the
        /// preview phase, so it does not reach the element whose context menu would open on it.
        /// </summary>
        private void ContextMenuHolder_OnPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!ProjectContentViewModelService.IsContextMenuEnabled)
            {
                e.Handled = true;
            }
        }

        #endregion Other events

        #endregion Control Events
    }
}
