/*
 * Sends each kind of export item to a legend writer. The constructor obtains that writer from the
 * coordinate transform for the export's coordinate system and refuses a null one. OnExecute writes
 * a title from the context's file path. Each Apply override passes the item's name, geometry or
 * style, a color and the layer name to one writer call or to a loop of calls.
 */
using System;
using OSGeo.OGR;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Data.Base;

namespace DorveTo.Shared.Data.Exports.Foundations.Base
{
	internal sealed class FeatureLayerRenderer : ToolBase
	{
		/// <summary>
		/// Only assigned in the constructor and shared by every Apply override.
		/// </summary>
		private ILegendWriter legendWriter;
		public FeatureLayerRenderer(SurveyExportBase exportBase, IUnitSettings2 unitSettings, ICoordinateTransform coordinateTransform, IToastPresenter toastPresenter) : base(exportBase, unitSettings, toastPresenter)
		{
			legendWriter = coordinateTransform.Create(exportBase.GetCoordinateSystem());
			if (legendWriter == null)
			{
				// Throwing here ends construction, so no instance ever holds a null writer.
				throw new System.ArgumentException(StringResolver.ResolveString(-1973150106));
			}
		}
		private ViewState GetViewState()
		{
			// The cast throws InvalidCastException if the context is not a ViewState.
			return (ViewState)(this.GetContext());
		}
		protected override void OnExecute()
		{
			legendWriter.WriteTitle(GetViewState().GetFilePath());
		}
		protected override void ApplyHwx(PointElement point, string layerName)
		{
			var location = point.GetLocation();
			legendWriter.WriteEntry(point.GetName(), location, point.GetSymbolColor(), layerName);
		}
		protected override void ApplyEvu(IStyledItem styledItem, string layerName)
		{
			legendWriter.WriteItem(styledItem.GetName(), styledItem.GetStyle(), styledItem.GetColor(), layerName);
		}
		protected override void ApplyJra(IMarkerStyle markerStyle, string layerName)
		{
			// With ShowSurfaceTin set, the whole Tin is written as one symbol; otherwise only its
			// traced outline is written.
			if (markerStyle.ShowSurfaceTin)
			{
				legendWriter.WriteSymbol(markerStyle.GetName(), markerStyle.Tin, markerStyle.TinLineColor, layerName);
			}
			else
			{
				var outline = MeshExtensions.TraceOutline(markerStyle.Tin);
				// The leader shape is written first, then each member under the same name, color
				// and layer.
				legendWriter.WriteShape(markerStyle.GetName(), outline.GetLeader(), markerStyle.TinLineColor, layerName);
				foreach (var member in outline.GetMembers())
				{
					legendWriter.WriteShape(markerStyle.GetName(), member, markerStyle.TinLineColor, layerName);
				}
			}
			if (markerStyle.ShowSurfaceContours)
			{
				// Runs whichever branch above was taken, and draws with ContourLineColor rather
				// than TinLineColor.
				foreach (var group in MeshExtensions.ContourGroups(markerStyle.Tin, markerStyle.ContourInterval))
				{
					foreach (var contour in group)
					{
						legendWriter.WriteItem(markerStyle.GetName(), contour, markerStyle.ContourLineColor, layerName);
					}
				}
			}
		}
		protected override void ApplyFjp(IStrokeStyleProvider strokeProvider, string layerName)
		{
			legendWriter.WriteShape(strokeProvider.GetName(), strokeProvider.GetStrokeStyle(), strokeProvider.GetStrokeColor(), layerName);
		}
		protected override void ApplyHxa(HighlightFeature feature, string layerName)
		{
			// The color is fixed to yellow rather than taken from the feature.
			legendWriter.WriteGeometry(feature.GetName(), feature.GetOutline(), Colors.Yellow, layerName);
		}
		protected override void ApplyImw(IPointSymbol symbol, string layerName)
		{
			// Writes one entry per layer, all with the symbol's name and color; no layers means
			// nothing is written.
			foreach (var layer in symbol.GetLayers())
			{
				legendWriter.WriteEntry(symbol.GetName(), layer, symbol.GetColor(), layerName);
			}
		}
	}
}
