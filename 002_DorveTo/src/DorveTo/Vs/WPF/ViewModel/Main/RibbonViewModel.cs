/*
 * Turns ribbon toolbar changes into two streams of ObservableBoolean that tell collapsible-tab
 * consumers whether the Tools tab is involved, and exposes both through
 * ICollapsibleTabChangeViewModelObservables. The "going to" stream maps each toolbar change
 * straight to whether the new item is Tools. The "have changed" stream also depends on
 * VsVertexBoxHost.mapSelectedTextureSubject, so it reacts only once a texture is selected while
 * Tools is active. Both properties cache their chain in the backing field on first read. Later
 * reads therefore return the same instance.
 */
using System;
using System.Reactive.Linq;
using KmlPoint = SharpKml.Dom.Point;
using Point = System.Windows.Point;
using PostSharp.Patterns.Model;
using RelayCommand = DorveTo.Core.WPF.ViewModel.RelayCommand;
using DorveTo.Core.Archive.Downloading;
using DorveTo.Core.Archive;
using DorveTo.Core.Common.Toolkit;
using DorveTo.Core.Common.Render.Shape.Drawing;
using DorveTo.Core.Common.Render.Shape;
using DorveTo.Core.Common.Render.Shape.Structure;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Common.Toolkit.Unit;
using DorveTo.Core.Common.Win32;
using DorveTo.Core.Common.Analysis.Annotation;
using DorveTo.Core.Common.Analysis.Measure;
using DorveTo.Core.Common.Engine.Editor.Drawing;
using DorveTo.Core.Common.Engine.Map;
using DorveTo.Core.Common.Engine.Scene.View;
using DorveTo.Core.Common.Engine.Scene.View.Drawing;
using DorveTo.Core.Common.Engine.Scene.View.Structure;
using DorveTo.Core.Terrain.Dimensional.Raster.Field;
using DorveTo.Core.Terrain.Dimensional.Raster.Field.Association.NData;
using DorveTo.Core.Terrain.Dimensional.Raster.Field.TData;
using DorveTo.Core.Terrain.Dimensional.Raster.Field.ZData;
using DorveTo.Core.WPF.Graphics.OpenGL.Vertex;
using DorveTo.Core.WPF.ViewModel.Ribbon;
using DorveTo.Core.WPF.ViewModel.Structure;
using DorveTo.Core.WPF.ViewModel.Toolkit;
using DorveTo.Core.WPF.ViewModel.ViewModel;
using DorveTo.Core.WPF.ViewModel.ViewModel.Annotation;
using DorveTo.Core.WPF.ViewModel.ViewModel.Created;
using DorveTo.Core.WPF.ViewModel.ViewModel.Dialog;
using DorveTo.Core.WPF.ViewModel.ViewModel.Created.Data;
using DorveTo.Core.WPF.ViewModel.ViewModel.Created.Source;
using DorveTo.Core.WPF.ViewModel.ViewModel.Imported.Grid;
using DorveTo.Core.WPF.ViewModel.ViewModel.Imported.Mosaic;
using DorveTo.Vs.Asset.Texture.Library;
using DorveTo.Vs.Common.Analysis.Annotation.Export.Drone.Dji;
using DorveTo.Vs.Common.Engine.Interaction.Tools;
using DorveTo.Vs.Common.Engine.Interaction.Tools.Operation;
using DorveTo.Vs.Common.Engine.Saving.Structure.Tif;
using DorveTo.Vs.Common.Render;
using DorveTo.Vs.WPF.ViewModel.Backstage;
using DorveTo.Vs.WPF.ViewModel.Drawing;
using DorveTo.Vs.WPF.ViewModel.Navigation;
using DorveTo.Vs.WPF.ViewModel.Navigation.Mode.Drawing;
using DorveTo.Vs.WPF.ViewModel.Navigation.Pin;
using DorveTo.Vs.WPF.ViewModel.Structure;
using DorveTo.Vs.WPF.ViewModel.Tools;
using DorveTo.Vs.WPF.ViewModel.Tools.Cut;
using DorveTo.Vs.WPF.ViewModel.Transform;
using DorveTo.Common.Speech.Elevenlab;
using DorveTo.Core.WPF.ViewModel.ViewModel.Help.Settings;
using DorveTo.Vs.WPF.ViewModel.Transform.Crop;
using DorveTo.Vs.WPF.ViewModel.PostProcessing.PointCloud;
using DorveTo.Vs.WPF.ViewModel.TerrainLens;

namespace DorveTo.Vs.WPF.ViewModel.Main;

partial class RibbonViewModel:ICollapsibleTabChangeViewModelObservables
{
	//=== changing...
	IObservable<ObservableBoolean> ToolsTabMightGoingToBeChangedObservable=>field is null ?
		field=RibbonToolBarViewModel
.RibbonToolBarChangedObservable
.Select(x=>x==RibbonToolBarViewModel.RibbonToolBarItem.Tools)
		: field;




	/// <summary>
	/// Built once on first read via the field keyword, so every caller shares the same chain rather
	/// than building a new subscription graph each time. For each tab change, Switch yields
	/// True each time a map texture is selected while the change was to Tools, and a single False
	/// for any other tab. Each tab change cancels the previous inner sequence, so a texture
	/// selected after leaving Tools does not emit True.
	/// </summary>
	IObservable<ObservableBoolean> ToolsTabMightHaveChangedObservable=>field is null ?
		field=RibbonToolBarViewModel
.RibbonToolBarChangedObservable
.Select(x=>x==RibbonToolBarViewModel.RibbonToolBarItem.Tools?
				  from t in VsVertexBoxHost
					   .mapSelectedTextureSubject
.Select(ObservableBoolean.True)
				  select t 
				  :ObservableBoolean.FalseObservable)
.Switch()
		: field;

	/// <summary>
	/// Explicit interface member that forwards to the private property, so interface callers get
	/// the same cached chain. For each value RibbonToolBarChangedObservable emits, it yields True
	/// when that value is Tools and False otherwise. For example, Tools, then Home, then Tools
	/// gives True, False, True.
	/// </summary>
	IObservable<ObservableBoolean> ICollapsibleTabChangeViewModelObservables.ToolsTabMightGoingToBeChangedObservable => ToolsTabMightGoingToBeChangedObservable;

	/// <summary>
	/// Explicit interface member that forwards to the cached Switch chain. Unlike the "going to"
	/// stream, it emits True only on texture selection, not on the tab change itself. For example,
	/// choosing Tools and then selecting two textures yields True twice, and nothing is emitted
	/// before the first selection.
	/// </summary>
	IObservable<ObservableBoolean> ICollapsibleTabChangeViewModelObservables.ToolsTabMightHaveChangedObservable => ToolsTabMightHaveChangedObservable;
}
