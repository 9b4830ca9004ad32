/// <summary>
/// Writes survey elements to one settings writer, which the constructor builds from the export's
/// description, coordinate system and name. The base tool calls each Apply override for one kind of
/// element, with its layer, and each override passes names and geometry to that same writer.
/// OnExecute writes a header that carries the export's file path. A surface goes out either as its
/// full TIN or as traced outline rings, and its contour lines are added when they are switched on.
/// </summary>
internal sealed class ExportVisitor : ToolBase
{
	private readonly IListSelection selection;

	private readonly ISettingsWriter writer;
	public ExportVisitor(XmlSurveyExport export, IUnitSettings2 unitSettings, ICoordinateSystemFactory factory, IListSelection selection, IToastPresenter toastPresenter) : base(export, unitSettings, toastPresenter)
	{
		this.selection = selection;
		writer = factory.CreateCoordinateSystem(export.GetDescription(), export.GetCoordinateSystem(), export.GetName3());
	}

	private XmlSurveyExport GetExport()
	{
		// The cast holds only while the base context is the XmlSurveyExport that was handed to the
		// constructor.
		return (XmlSurveyExport)GetContext();
	}

	protected override void OnExecute()
	{
		writer.WriteHeader(GetExport().GetFilePath());
	}

	protected override void ApplyHwx(PointElement element, string layer)
	{
		writer.WriteEntry(layer, element.GetName(), element.GetLocation());
	}

	protected override void ApplyEvu(IStyledItem item, string layer)
	{
		writer.WriteItem(item.GetName(), item.GetStyle());
	}

	protected override void ApplyJra(IMarkerStyle surface, string layer)
	{
		if (surface.ShowSurfaceTin)
		{
			writer.WriteSymbol(surface.GetName(), surface.GetOrder(), surface.Tin);
		}
		else
		{
			// The outline's leader is written first and each member ring after it, all closed and
			// all under the surface name.
			ElementGroup outline = MeshExtensions.TraceOutline(surface.Tin);
			writer.WriteItem(surface.GetName(), GeometryExtensions5.ToClosedRing(outline.GetLeader()));
			foreach (ItemSequence member in outline.GetMembers())
			{
				writer.WriteItem(surface.GetName(), GeometryExtensions5.ToClosedRing(member));
			}
		}
		if (surface.ShowSurfaceContours)
		{
			// Each group holds the contour lines that share one double key, and every line is
			// written under the surface name. The key itself is not passed on.
			foreach (System.Linq.IGrouping<double, ItemList> p in MeshExtensions.ContourGroups(surface.Tin, surface.ContourInterval))
			{
				foreach (ItemList h in p)
				{
					writer.WriteItem(surface.GetName(), h);
				}
			}
		}
	}

	protected override void ApplyFjp(IStrokeStyleProvider item, string layer)
	{
		writer.WriteItem(item.GetName(), GeometryExtensions5.ToClosedRing(item.GetStrokeStyle()));
	}

	protected override void ApplyHxa(HighlightFeature feature, string layer)
	{
		writer.WriteFrames(feature.GetName(), GeometryExtensions5.ToClosedPolygon(feature.GetOutline()));
	}

	protected override void ApplyImw(IPointSymbol symbol, string layer)
	{
		// Each point from GetLayers becomes its own entry, all with the same layer and symbol
		// name.
		foreach (Vector32 point in symbol.GetLayers())
		{
			writer.WriteEntry(layer, symbol.GetName(), point);
		}
	}
}
