/*
 * Immutable holder of a selected item provider, an index and selected indices; the list reference
 * is kept as given, so later changes to the caller's list stay visible.
 */
using System.Collections.Generic;

internal sealed class Selection2
{
    private readonly IPropertyProvider selectedItem;

    private readonly int index;

    private readonly IReadOnlyList<int> selectedIndices;

    public Selection2(IPropertyProvider selectedItem, int index, IReadOnlyList<int> selectedIndices)
    {
        this.selectedItem = selectedItem;
        this.index = index;
        this.selectedIndices = selectedIndices;
    }

    public IPropertyProvider SelectedItem => this.selectedItem;

    public int GetIndex() => this.index;

    public IReadOnlyList<int> GetSelectedIndices() => this.selectedIndices;
}
