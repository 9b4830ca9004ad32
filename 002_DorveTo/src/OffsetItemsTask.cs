/*
 * Applies one value to every base item that is an IScalableItem. The value is first converted with
 * LengthToCore and then passed to styleWriter.SetRotation for each item, inside a single
 * DeferChanges scope on the observable list. When no such item exists, it returns at once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

internal sealed class OffsetItemsTask : RasterOffsetFeatureService
{
    private readonly IUnitSettings2 unitSettings;
    private readonly IObservableList observableList;
    private readonly IStyleWriter styleWriter;
    private readonly IItemCollection3 itemCollection;

    public OffsetItemsTask(IUnitSettings2 unitSettings, IObservableList observableList, IStyleWriter styleWriter, IItemCollection3 itemCollection)
    {
        this.unitSettings = unitSettings;
        this.observableList = observableList;
        this.styleWriter = styleWriter;
        this.itemCollection = itemCollection;
    }

    Task RasterOffsetFeatureService.ApplyOffsetAsync(double offset)
    {
        double offsetInMeters = unitSettings.LengthToCore(offset);
        List<IScalableItem> items = itemCollection.GetBaseItems().OfType<IScalableItem>().ToList();

        // With no matching items, the DeferChanges scope is never opened.
        if (!items.Any())
            return Task.CompletedTask;

        using (observableList.DeferChanges())
        {
            foreach (IScalableItem item in items)
                styleWriter.SetRotation(item, offsetInMeters);
        }

        return Task.CompletedTask;
    }
}
