using System;
using DorveTo.Core.Common.Domain.Property;

/// <summary>
/// Records the changes made to the project, so that they are published to observers and can be
/// undone and redone.
/// </summary>
internal interface IUndoManager
{
    /// <summary>
    /// Opens one undo step: changes recorded until the handle is disposed are undone together.
    /// </summary>
    IDisposable BeginChange();

    void ItemCreated(IPropertyProvider item);

    void ItemRemoved(IPropertyProvider item);

    void ItemLoaded(IPropertyProvider item);

    void ItemUnloaded(IPropertyProvider item);

    void PropertyEdited(IPropertyProvider item, PropertyType propertyType);

    void VisibilityChanged(bool isVisible);

    void AddVisitable(int index, string text);

    void WarningChanged(int index, string text);

    void AddVisitorTarget(int index, string text);

    void AddLabeledNode(int index, string label, string text);

    /// <summary>
    /// Takes the reversal of a change that has just been made: calling it undoes the change and
    /// returns the function that redoes it.
    /// </summary>
    void Record(Func<Func<object>> action);

    /// <summary>
    /// Changes recorded until the handle is disposed are not kept in the history.
    /// </summary>
    IDisposable SuspendUndoRedo();
}
