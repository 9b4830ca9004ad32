/*
 * Base for tools that walk an export's grouped rows and send each row to a per-type handler. It
 * also holds a factory that picks the concrete tool from the export's runtime type. Create maps
 * DxfSurveyExport, ProjectDocument, CsvSurveyExport and XmlSurveyExport to their own tools. Any
 * other ViewState gets a FeatureLayerRenderer, and anything else raises ArgumentException.
 * ProcessAllAsync reports a running count within each group after every row. If a group raises
 * ExportException, it shows a failure toast and stops the whole run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.ToastNotification;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Shared.Data.Exports.Foundations.Base;

internal abstract class ToolBase
{
    /// <summary>
    /// Unit settings kept for subclasses under this field.
    /// </summary>
    protected readonly IUnitSettings2 host;
    private readonly IToastPresenter _toastPresenter;
    private readonly SurveyExportBase _export;

    protected abstract void OnExecute();

    protected abstract void ApplyHwx(PointElement element, string group);

    protected abstract void ApplyEvu(IStyledItem item, string group);

    protected abstract void ApplyJra(IMarkerStyle style, string group);

    protected abstract void ApplyFjp(IStrokeStyleProvider provider, string group);

    protected abstract void ApplyHxa(HighlightFeature feature, string group);

    protected abstract void ApplyImw(IPointSymbol symbol, string group);

    public ToolBase(SurveyExportBase export, IUnitSettings2 unitSettings, IToastPresenter toastPresenter)
    {
        _export = export;
        host = unitSettings;
        _toastPresenter = toastPresenter;
    }

    protected SurveyExportBase GetContext()
    {
        return _export;
    }

    public static ToolBase Create(
        SurveyExportBase export,
        INumberFormatter numberFormatter,
        IUnitSettings2 unitSettings,
        IEventStreamProvider eventStreamProvider,
        FileTask fileTask,
        IUnitConverter2 unitConverter,
        ICoordinateSystemFactory coordinateSystemFactory,
        ICoordinateTransform coordinateTransform,
        IListSelection listSelection,
        IToastPresenter toastPresenter)
    {
        // Exact type comparison, not "is": a subclass of DxfSurveyExport, ProjectDocument, CsvSurveyExport or
        // XmlSurveyExport falls through to the ViewState check.
        if (export.GetType() == typeof(DxfSurveyExport))
        {
            return new MeasurementLabelWriter((DxfSurveyExport)export, unitSettings, unitConverter, eventStreamProvider, toastPresenter);
        }
        if (export.GetType() == typeof(ProjectDocument))
        {
            return new SurveyReportRenderer((ProjectDocument)export, unitSettings, fileTask, toastPresenter);
        }
        if (export.GetType() == typeof(CsvSurveyExport))
        {
            return new CsvExportWriter((CsvSurveyExport)export, numberFormatter, unitSettings, toastPresenter);
        }
        if (export.GetType() == typeof(XmlSurveyExport))
        {
            return new ExportVisitor((XmlSurveyExport)export, unitSettings, coordinateSystemFactory, listSelection, toastPresenter);
        }
        // Unlike the exact checks above, "as" accepts any subclass of ViewState too.
        ViewState viewState = export as ViewState;
        if (viewState == null)
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973150134));
        }
        return new FeatureLayerRenderer(viewState, unitSettings, coordinateTransform, toastPresenter);
    }

    public virtual async Task ProcessAllAsync(Func<int, Task> progress)
    {
        // Groups are processed in the order GetGroupedRows enumerates them.
        foreach (KeyValuePair<string, ICollection<IPropertyProvider>> group in GetContext().GetGroupedRows())
        {
            string groupKey = group.Key;
            ICollection<IPropertyProvider> items = group.Value;
            try
            {
                // The counter restarts for each group, so groups of 3 and 2 rows report 1, 2, 3,
                // then 1, 2.
                int processed = 0;
                foreach (IPropertyProvider item in items)
                {
                    // Only the first matching type check runs: an item that is both IStyledItem
                    // and IStrokeStyleProvider goes only to ApplyEvu. An item matching none of the
                    // checks is still counted.
                    if (item is PointElement pointElement)
                    {
                        ApplyHwx(pointElement, groupKey);
                    }
                    else if (item is IStyledItem styledItem)
                    {
                        ApplyEvu(styledItem, groupKey);
                    }
                    else if (item is IStrokeStyleProvider strokeStyleProvider)
                    {
                        ApplyFjp(strokeStyleProvider, groupKey);
                    }
                    else if (item is IMarkerStyle markerStyle)
                    {
                        ApplyJra(markerStyle, groupKey);
                    }
                    else if (item is IPointSymbol pointSymbol)
                    {
                        ApplyImw(pointSymbol, groupKey);
                    }
                    else if (item is HighlightFeature highlightFeature)
                    {
                        ApplyHxa(highlightFeature, groupKey);
                    }
                    processed++;
                    // Progress is awaited before the next row starts; an exception from it other
                    // than ExportException propagates out of the method.
                    await progress(processed);
                }
            }
            catch (ExportException exception)
            {
                // The toast message names the coordinate system and the default coordinate system
                // from the exception details.
                await _toastPresenter.ShowToastAsync(
                    ToastNotificationType.Failure,
                    string.Format(
                        MessageResources.ReprojectionNotSuccessful_WarningMessage,
                        CoordinateSystemFacade.GetName(exception.GetDetails().GetCoordinateSystem()),
                        CoordinateSystemFacade.GetName(exception.GetDetails().GetDefaultCoordinateSystem())));
                // Returning here skips every remaining group, not just the rest of the failing
                // one.
                return;
            }
        }
    }

    public void Execute()
    {
        OnExecute();
    }
}
