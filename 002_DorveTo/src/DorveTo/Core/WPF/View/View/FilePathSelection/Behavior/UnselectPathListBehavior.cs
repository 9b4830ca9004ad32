/*
 * A trigger action that clears every selection in its target FilePathSelectionControl when
 * invoked, and does nothing when no target is set.
 */
using System.Windows.Interactivity;

namespace DorveTo.Core.WPF.View.View.FilePathSelection.Behavior
{
    class UnselectPathListBehavior : TargetedTriggerAction<FilePathSelectionControl>
    {
        protected override void Invoke(object parameter)
        {
            var target = Target;
            target?.UnselectAll();
        }
    }
}
