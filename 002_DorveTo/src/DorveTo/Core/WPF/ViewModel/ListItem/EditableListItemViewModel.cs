using PostSharp.Patterns.Model;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DorveTo.Core.WPF.ViewModel.ListItem
{
    /// <summary>
    /// <para>Abstract base class for observable list item ViewModels</para>
    /// <para>that are editable by the user.</para>
    /// </summary>
    [NotifyPropertyChanged]
    public abstract partial class EditableListItemViewModel
    {
        /// <summary>
        /// <para>Indicates whether this list item is busy renaming.</para>
        /// </summary>
        public bool IsBusyRenaming { get; private set; } = false;

        public bool IsNotRenaming => !IsBusyRenaming;

        /// <summary>
        /// <para>Indicates whether another list item is busy renaming.</para>
        /// <para>
        /// While it is, the edit and remove controls of this item are hidden.
        /// </para>
        /// </summary>
        public bool OtherItemIsBusyRenaming { private get; set; }

        /// <summary>
        /// <para>Indicates whether to delete this list item on cancel renaming.</para>
        /// <para>
        /// Should be set to <c>true</c> for added items until they are successfully renamed.
        /// </para>
        /// </summary>
        public bool DeleteOnCancel { get; set; } = false;

        /// <summary>
        /// <para>Indicates whether the focus is on this list item's TextBox.</para>
        /// <para>
        /// Should be set to <c>true</c> when the user selects to modify this item.
        /// </para>
        /// </summary>
        public bool TextBoxNeedsFocus { get; set; } = false;

        /// <summary>
        /// <para>Indicates whether the mouse is over this list item.</para>
        /// </summary>
        public bool IsMouseOver { get; set; } = false;

        /// <summary>
        /// <para>Indicates whether edit and remove controls are shown.</para>
        /// </summary>
        public bool ShowCrudControls =>
            IsMouseOver && IsNotRenaming && !OtherItemIsBusyRenaming;

        /// <summary>The item's rename control.</summary>
        [IgnoreAutoChangeNotification]
        public ICommand StartRenamingCommand => new RelayCommand(StartRenaming);

        /// <summary>The item's remove control.</summary>
        [IgnoreAutoChangeNotification]
        public ICommand EditDeleteCommand => new RelayCommand(EditDelete);

        /// <summary>
        /// <para>Resets the fields modified in the edit view.</para>
        /// </summary>
        protected abstract void ResetEditFields();

        /// <summary>
        /// <para>Notifies the child implementation that busy renaming changed.</para>
        /// </summary>
        /// <param name="isBusyRenaming">Indicates whether this item is busy renaming.</param>
        protected abstract void NotifyBusyRenaming(bool isBusyRenaming);

        /// <summary>
        /// <para>Initializes a new EditableListItemViewModel base instance.</para>
        /// </summary>
        protected EditableListItemViewModel()
        {
            // Subscribes the child's NotifyBusyRenaming to every change of IsBusyRenaming, so
            // subclasses react to renaming mode without overriding a setter here.
            PropertyChangeBinder.Listen(this, viewModel => IsBusyRenaming, NotifyBusyRenaming, false);
        }

        /// <summary>
        /// <para>Ends renaming mode and calls the item-edit method</para>
        /// <para>
        /// to reflect the view data in this item's data model.
        /// </para>
        /// </summary>
        /// <summary>Enters renaming mode with the text box focused.</summary>
        public void StartRenaming()
        {
            IsBusyRenaming = true;
            TextBoxNeedsFocus = true;
        }

        public async void StopRenaming()
        {
            // Flags are cleared before EditItem is awaited, so the view leaves renaming mode and
            // re-enables other items' controls at once, even if the edit runs long or fails.
            DeleteOnCancel = false;
            IsBusyRenaming = false;
            TextBoxNeedsFocus = false;
            await EditItem();
        }

        /// <summary>
        /// <para>Removes this item if it is to be deleted on cancel,</para>
        /// <para>
        /// and ends renaming mode.
        /// </para>
        /// </summary>
        public async void CancelRenaming()
        {
            // Only items added but never confirmed carry DeleteOnCancel, so cancelling a rename of
            // an existing item keeps it.
            if (DeleteOnCancel)
            {
                // Runs before the flags are reset, so the removal still sees this item in renaming
                // mode; the true argument tells the child the removal comes from a cancelled add
                // rather than a user delete.
                await RemoveItem(true);
            }

            // Cleared after removal so a second cancel on the same item does not remove it again.
            DeleteOnCancel = false;
            IsBusyRenaming = false;
            TextBoxNeedsFocus = false;
        }

        /// <summary>
        /// <para>Removes this item from the data model.</para>
        /// </summary>
        private async void EditDelete()
        {
            // Passes false so the child can tell a user delete apart from a cancelled add.
            await RemoveItem(false);
        }

        /// <summary>
        /// <para>Removes this item from the data model.</para>
        /// </summary>
        protected abstract Task RemoveItem(bool deletedOnCancel);

        /// <summary>
        /// <para>Edits this item in the data model.</para>
        /// </summary>
        protected abstract Task EditItem();
    }
}
