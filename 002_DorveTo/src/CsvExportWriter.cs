/*
 * Writes points to a CSV file. The constructor fixes six header columns and the formatter's
 * default format, ApplyHwx adds one row per point element, and ApplyImw adds one row per point of
 * a symbol's GetLayers. The other Apply methods add no rows. Rows collect in csvBuilder until
 * OnExecute saves them to the context's file path.
 */
using System.Collections.Generic;
using DorveTo.Core.Common.Toolkit.Csv;

internal sealed class CsvExportWriter : ToolBase
{
    private readonly INumberFormatter numberFormatter;
    private CsvBuilder csvBuilder;

    public CsvExportWriter(CsvSurveyExport context, INumberFormatter numberFormatter, IUnitSettings2 unitSettings, IToastPresenter toastPresenter)
        : base(context, unitSettings, toastPresenter)
    {
        this.numberFormatter = numberFormatter;

        // The formatter's default format is handed to CsvBuilder together with the headers.
        string format = numberFormatter.GetDefaultFormat();
        // Six header columns, matching the six values each row supplies: order, X, Y, Z, name and
        // layer.
        var headers = new List<string>
        {
            StringResolver.ResolveString(-1973340893),
            StringResolver.ResolveString(-1973331365),
            StringResolver.ResolveString(-1973204360),
            StringResolver.ResolveString(-1973092050),
            StringResolver.ResolveString(-1973336706),
            StringResolver.ResolveString(-1973050986)
        };

        csvBuilder = new CsvBuilder(headers, format);
    }

    protected override void OnExecute()
    {
        csvBuilder.Save(GetContext().GetFilePath());
    }

    protected override void ApplyHwx(PointElement point, string layerName)
    {
        // A missing order becomes an empty cell, so rows always keep six columns.
        int? order = point.GetOrder();

        var values = new List<string>
        {
            order.HasValue ? order.Value.ToString() : string.Empty,
            numberFormatter.Format(point.GetLocation().X),
            numberFormatter.Format(point.GetLocation().Y),
            numberFormatter.Format(point.GetLocation().Z),
            point.GetName(),
            layerName
        };

        csvBuilder.AddCsvLine(values);
    }

    protected override void ApplyEvu(IStyledItem item, string layerName)
    {
    }

    protected override void ApplyFjp(IStrokeStyleProvider item, string layerName)
    {
    }

    protected override void ApplyHxa(HighlightFeature item, string layerName)
    {
    }

    protected override void ApplyImw(IPointSymbol symbol, string layerName)
    {
        // The order is read once and repeated on every row for this symbol, as are the name and
        // the layer; only X, Y and Z change from row to row.
        string order = symbol.GetOrder().HasValue
            ? symbol.GetOrder().Value.ToString()
            : string.Empty;

        foreach (Vector32 point in symbol.GetLayers())
        {
            var values = new List<string>
            {
                order,
                numberFormatter.Format(point.X),
                numberFormatter.Format(point.Y),
                numberFormatter.Format(point.Z),
                symbol.GetName(),
                layerName
            };

            csvBuilder.AddCsvLine(values);
        }
    }

    protected override void ApplyJra(IMarkerStyle item, string layerName)
    {
    }
}
