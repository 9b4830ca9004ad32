using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Engine.Feature.Contract.Feature.Measure;

/// <summary>
/// Every setter writes the new default to the shared DrawingStyle first, then restyles existing
/// items, so measurements added later pick up the stored value too.
/// </summary>
internal sealed class StylingService : IMeasurementStyleService
{
    private readonly DrawingStyle _drawingStyle;
    private readonly IObservableList _observableList;
    private readonly IStyleWriter _styleWriter;
    private readonly IItemCollection3 _itemCollection;

    public StylingService(
        DrawingStyle drawingStyle,
        IObservableList observableList,
        IStyleWriter styleWriter,
        IItemCollection3 itemCollection)
    {
        _drawingStyle = drawingStyle;
        _observableList = observableList;
        _styleWriter = styleWriter;
        _itemCollection = itemCollection;
    }

    Task<MeasurementStylingSettings> IMeasurementStyleService.GetMeasurementStyle()
    {
        var measurementStylingSettings = new MeasurementStylingSettings
        {
            LineColor = _drawingStyle.MeasurementLineColor,
            TextColor = _drawingStyle.MeasurementTextColor,
            TextSize = _drawingStyle.MeasurementTextSize,
            SlopeMeasurementStyle = _drawingStyle.MeasurementSlopeStyle
        };
        // The work is synchronous; the Task only satisfies the interface.
        return Task.FromResult(measurementStylingSettings);
    }

    Task IMeasurementStyleService.SetLineColor(Color color)
    {
        _drawingStyle.SetMeasurementLineColor(color);

        // The item list is copied before any style is written, so the loop never iterates a live
        // collection that the writes might change. Items whose SelectedItem is not an
        // AccountEvent, including null ones, are dropped by OfType.
        var allMarkups = _itemCollection.GetItems()
            .Select(x => x.SelectedItem)
            .ToList()
            .OfType<AccountEvent>()
            .ToList();

        // Notifications stay suspended until the using block disposes, so listeners see one batch
        // instead of one change per measurement. Disposal also runs if a write throws, but the
        // DrawingStyle value set above is kept.
        using (_observableList.SuspendNotifications())
        {
            foreach (var measurement in allMarkups)
            {
                _styleWriter.SetSlopeColor(measurement, color);
            }
        }

        return Task.CompletedTask;
    }

    Task IMeasurementStyleService.SetValueColor(Color color)
    {
        _drawingStyle.SetMeasurementTextColor(color);

        var allMarkups = _itemCollection.GetItems()
            .Select(x => x.SelectedItem)
            .ToList()
            .OfType<AccountEvent>()
            .ToList();

        using (_observableList.SuspendNotifications())
        {
            foreach (var measurement in allMarkups)
            {
                _styleWriter.SetSlopeTextColor(measurement, color);
            }
        }

        return Task.CompletedTask;
    }

    Task IMeasurementStyleService.SetTextSize(TextSize size)
    {
        _drawingStyle.SetMeasurementTextSize(size);

        var allMarkups = _itemCollection.GetItems()
            .Select(x => x.SelectedItem)
            .ToList()
            .OfType<AccountEvent>()
            .ToList();

        using (_observableList.SuspendNotifications())
        {
            foreach (var measurement in allMarkups)
            {
                _styleWriter.SetSlopeTextSize(measurement, size);
            }
        }

        return Task.CompletedTask;
    }

    Task IMeasurementStyleService.SetSlopeStyle(SlopeMeasurementStyle style)
    {
        _drawingStyle.SetMeasurementSlopeStyle(style);

        // With no items, the stored style still changes and nothing is restyled.
        var allMarkups = _itemCollection.GetItems()
            .Select(x => x.SelectedItem)
            .ToList()
            .OfType<AccountEvent>()
            .ToList();

        using (_observableList.SuspendNotifications())
        {
            foreach (var measurement in allMarkups)
            {
                _styleWriter.SetSlopeStyle(measurement, style);
            }
        }

        return Task.CompletedTask;
    }
}
