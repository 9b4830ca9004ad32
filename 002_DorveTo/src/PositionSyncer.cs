/*
 * Mirrors the selected point into displayed bounds: selection changes are sampled every 100 ms and
 * repeats are dropped, then each value is converted to display units and set, or the bounds are
 * cleared when nothing is selected.
 */
using System;
using System.Reactive.Linq;

internal sealed class PositionSyncer
{
    private readonly IUnitSettings2 _unitSettings;
    private readonly IBoundsSetter _boundsSetter;

    public PositionSyncer(IUnitSettings2 unitSettings, IBoundsSetter boundsSetter, ISelectionState selectionState)
    {
        _unitSettings = unitSettings;
        _boundsSetter = boundsSetter;

        selectionState.SelectedKflStream().Sample(TimeSpan.FromMilliseconds(100)).DistinctUntilChanged().Subscribe(cursor =>
        {
            ProcessCursorChanged(cursor);
        });
    }

    private void ProcessCursorChanged(Vector32? cursorValue)
    {
        // A null value means no selection, which takes the ClearBounds path below.
        if (cursorValue.HasValue)
        {
            var x = _unitSettings.LengthToDisplay(cursorValue.Value.X);
            var y = _unitSettings.LengthToDisplay(cursorValue.Value.Y);
            var z = _unitSettings.LengthToDisplay(cursorValue.Value.Z);

            _boundsSetter.SetBounds(x, y, z);
            return;
        }

        _boundsSetter.ClearBounds();
    }
}
