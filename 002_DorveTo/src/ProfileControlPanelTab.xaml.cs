internal sealed partial class ItemFactory : IItemCountStream, IStyleWriter, IEntityVisitor, IItemFactory
{
	/// <summary>
	/// Captures an owner and arguments for one later call, and each sibling class below has the
	/// same shape. Its public fields are read only when BuildShapeDelegate runs, so a field changed
	/// after setup changes what is passed. Owner must be set before that call, or the member access
	/// throws NullReferenceException.
	/// </summary>
	private sealed class PointShapeClosure
	{
		public ItemFactory Owner;

		public PointSymbolItem Symbol;

		public DorveTo.Core.Common.Domain.Drawing.PointSymbolShape Shape;

		/// <summary>
		/// Returns the delegate that Owner.ApplySymbolShape produces for the current Symbol and
		/// Shape, with no work of its own.
		/// </summary>
		internal System.Func<object> BuildShapeDelegate() => this.Owner.ApplySymbolShape(this.Symbol, this.Shape);
	}

	/// <summary>
	/// Pairs a BorderNode with an int so that BuildAreaChange can be invoked later through a
	/// parameterless builder.
	/// </summary>
	private sealed class IndexedClosure
	{
		public ItemFactory Owner;

		public BorderNode Source;

		public int Index;

		internal System.Func<object> BuildIndexedDelegate() => this.Owner.BuildAreaChange(this.Source, this.Index);
	}

	/// <summary>
	/// Holds an AnchorSource and a ReadOnlyPointList that SetClipPolygon receives together when the
	/// builder runs.
	/// </summary>
	private sealed class ClipPolygonState
	{
		public ItemFactory Owner;

		public AnchorSource Source;

		public ReadOnlyPointList Key;

		/// <summary>
		/// Key is handed over as stored; a null Key reaches SetClipPolygon unchanged.
		/// </summary>
		internal System.Func<object> BuildKeyedDelegate() => this.Owner.SetClipPolygon(this.Source, this.Key);
	}

	private sealed class Polygon3DState
	{
		public ItemFactory Owner;

		public StyledProjectItem Source;

		public ItemSequence Style;

		internal System.Func<object> BuildStyleDelegate() => this.Owner.SetPolygon3D(this.Source, this.Style);
	}

	/// <summary>
	/// The color is a value copied into this field, so later changes to the caller's variable do
	/// not affect it.
	/// </summary>
	private sealed class ColorClosure
	{
		public ItemFactory Owner;

		public BorderElement Source;

		public DorveTo.Core.Common.Toolkit.Color.Color Color;

		internal System.Func<object> BuildColorDelegate() => this.Owner.SetMultipointSymbolColor(this.Source, this.Color);
	}

	private sealed class AreaDataBuildState
	{
		public ItemFactory Owner;

		public AreaItemData Source;

		public int Offset;

		internal System.Func<object> BuildOffsetDelegate() => this.Owner.BuildSpotChange(this.Source, this.Offset);
	}

	private sealed class AnchorClosure
	{
		public ItemFactory Owner;

		public PolylineProperties Source;

		public ItemList Items;

		internal System.Func<object> BuildAnchorDelegate() => this.Owner.SetPolyline3D(this.Source, this.Items);
	}

	/// <summary>
	/// Color is nullable, so this closure can carry "no color" through to
	/// BuildAnnotationColorUpdate as null.
	/// </summary>
	private sealed class AnnotationColorClosure
	{
		public ItemFactory Owner;

		public IStyleOverride Source;

		public System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color> Color;

		internal System.Func<object> BuildOptionalColorDelegate() => this.Owner.BuildAnnotationColorUpdate(this.Source, this.Color);
	}

	/// <summary>
	/// Carries the int passed to BuildLayerIdUpdate for an IPropertyProvider.
	/// </summary>
	private sealed class LayerIdClosure
	{
		public ItemFactory Owner;

		public IPropertyProvider Source;

		public int LayerId;

		internal System.Func<object> BuildLimitDelegate() => this.Owner.BuildLayerIdUpdate(this.Source, this.LayerId);
	}

	/// <summary>
	/// Carries two lists of nullable vectors that ReplaceMultipoints receives in First, Second
	/// order.
	/// </summary>
	private sealed class MultipointsReplaceState
	{
		public ItemFactory Owner;

		public BorderElement Source;

		public System.Collections.Generic.IReadOnlyList<System.Nullable<Vector32>> First;

		public System.Collections.Generic.IReadOnlyList<System.Nullable<Vector32>> Second;

		/// <summary>
		/// Swapping First and Second would swap the arguments of ReplaceMultipoints, since they are
		/// positional.
		/// </summary>
		internal System.Func<object> BuildPairListDelegate() => this.Owner.ReplaceMultipoints(this.Source, this.First, this.Second);
	}

	private sealed class TextBuildState
	{
		public ItemFactory Owner;

		public TinSurfaceStyle Source;

		public int Width;

		internal System.Func<object> BuildWidthDelegate() => this.Owner.BuildTextChange(this.Source, this.Width);
	}

	private sealed class TextBatchClosure
	{
		public ItemFactory Owner;

		public BorderNode Source;

		public int Weight;

		internal System.Func<object> BuildWeightDelegate() => this.Owner.DeferProfileItem(this.Source, this.Weight);
	}

	/// <summary>
	/// OptionalIndex may be null, and that null is forwarded unchanged to BuildNumberUpdate.
	/// </summary>
	private sealed class NumberClosure
	{
		public ItemFactory Owner;

		public IPropertyProvider Source;

		public System.Nullable<int> OptionalIndex;

		internal System.Func<object> BuildOptionalIndexDelegate() => this.Owner.BuildNumberUpdate(this.Source, this.OptionalIndex);
	}

	private sealed class CountClosure
	{
		public ItemFactory Owner;

		public PointSymbolItem Source;

		public int Count;

		internal System.Func<object> BuildCountDelegate() => this.Owner.DeferPointItem(this.Source, this.Count);
	}

	private sealed class AreaChangeClosure
	{
		public ItemFactory Owner;

		public CutFillStyleSettings Source;

		public int Depth;

		internal System.Func<object> BuildDepthDelegate() => this.Owner.DeferContourItem(this.Source, this.Depth);
	}

	private sealed class LevelClosure
	{
		public ItemFactory Owner;

		public PolylineProperties Source;

		public int Level;

		internal System.Func<object> BuildLevelDelegate() => this.Owner.DeferLineItem(this.Source, this.Level);
	}

	/// <summary>
	/// Stores the inverse of the value actually passed on.
	/// </summary>
	private sealed class FlagClosure
	{
		public ItemFactory Owner;

		public BorderElement Source;

		public bool Flag;

		/// <summary>
		/// The flag is negated before the call: with Flag true, SetMultipointElevationAnnotation
		/// receives false.
		/// </summary>
		internal System.Func<object> BuildFlagDelegate() => this.Owner.SetMultipointElevationAnnotation(this.Source, !this.Flag);
	}

	/// <summary>
	/// Same inversion as FlagClosure, applied to area annotation visibility.
	/// </summary>
	private sealed class AreaAnnotationState
	{
		public ItemFactory Owner;

		public StyledProjectItem Source;

		public bool Enabled;

		/// <summary>
		/// Enabled true results in SetAreaAnnotationVisible receiving false, so callers must store
		/// the opposite of the wanted visibility.
		/// </summary>
		internal System.Func<object> BuildEnabledDelegate() => this.Owner.SetAreaAnnotationVisible(this.Source, !this.Enabled);
	}

	/// <summary>
	/// Scale is passed as is to SetSpotHeightSpacing, with no range check here, so zero or negative
	/// values reach that method.
	/// </summary>
	private sealed class ScaleClosure
	{
		public ItemFactory Owner;

		public CutFillStyleSettings Source;

		public double Scale;

		internal System.Func<object> BuildScaleDelegate() => this.Owner.SetSpotHeightSpacing(this.Source, this.Scale);
	}

	/// <summary>
	/// TextSize is nullable, letting a null size reach ApplyTextSize.
	/// </summary>
	private sealed class TextSizeChangeState
	{
		public ItemFactory Owner;

		public IStyleOverride Source;

		public System.Nullable<DorveTo.Core.Common.Domain.Drawing.TextSize> TextSize;

		internal System.Func<object> BuildTextSizeDelegate() => this.Owner.ApplyTextSize(this.Source, this.TextSize);
	}

	private sealed class LineDataBuildState
	{
		public ItemFactory Owner;

		public Callout Source;

		public int Timeout;

		internal System.Func<object> BuildTimeoutDelegate() => this.Owner.BuildElevationChange(this.Source, this.Timeout);
	}

	/// <summary>
	/// Unlike TextSizeChangeState, this TextSize is not nullable, so SetSlopeAnnotationSize always
	/// receives a concrete size.
	/// </summary>
	private sealed class SlopeAnnotationSizeState
	{
		public ItemFactory Owner;

		public DrawingPropertySet Source;

		public DorveTo.Core.Common.Domain.Drawing.TextSize TextSize;

		internal System.Func<object> BuildTextSizeValueDelegate() => this.Owner.SetSlopeAnnotationSize(this.Source, this.TextSize);
	}

	private sealed class ForegroundColorClosure
	{
		public ItemFactory Owner;

		public PointSymbolItem Source;

		public DorveTo.Core.Common.Toolkit.Color.Color Color;

		internal System.Func<object> BuildForegroundColorDelegate() => this.Owner.ApplySymbolColor(this.Source, this.Color);
	}

	/// <summary>
	/// Calls the BuildItemChange overload that takes a DrawingPropertySet; ExtentClosure calls the
	/// overload taking a BranchItemModel.
	/// </summary>
	private sealed class PriorityClosure
	{
		public ItemFactory Owner;

		public DrawingPropertySet Source;

		public int Priority;

		internal System.Func<object> BuildPriorityDelegate() => this.Owner.BuildItemChange(this.Source, this.Priority);
	}

	/// <summary>
	/// Hidden is inverted before the call: Hidden true passes false to SetVolumeAnnotationVisible.
	/// </summary>
	private sealed class VisibilityClosure
	{
		public ItemFactory Owner;

		public CutFillStyleSettings Source;

		public bool Hidden;

		/// <summary>
		/// Removing the negation would flip every volume annotation this builder controls.
		/// </summary>
		internal System.Func<object> BuildVisibilityDelegate() => this.Owner.SetVolumeAnnotationVisible(this.Source, !this.Hidden);
	}

	/// <summary>
	/// The stored Color goes to SetTinLineColor on the TinSurfaceStyle.
	/// </summary>
	private sealed class BackgroundColorClosure
	{
		public ItemFactory Owner;

		public TinSurfaceStyle Source;

		public DorveTo.Core.Common.Toolkit.Color.Color Color;

		internal System.Func<object> BuildBackgroundColorDelegate() => this.Owner.SetTinLineColor(this.Source, this.Color);
	}

	private sealed class MarginClosure
	{
		public ItemFactory Owner;

		public PointSymbolItem Source;

		public int Margin;

		internal System.Func<object> BuildMarginDelegate() => this.Owner.BuildPointChange(this.Source, this.Margin);
	}

	private sealed class SlopeMeasurementStyleState
	{
		public ItemFactory Owner;

		public DrawingPropertySet Source;

		public DorveTo.Core.Common.Domain.Drawing.SlopeMeasurementStyle SlopeStyle;

		internal System.Func<object> BuildSlopeStyleDelegate() => this.Owner.SetSlopeMeasurementStyle(this.Source, this.SlopeStyle);
	}

	/// <summary>
	/// Ratio is forwarded unchanged to BuildOffsetZChange.
	/// </summary>
	private sealed class OffsetZClosure
	{
		public ItemFactory Owner;

		public SurveyItem2 Source;

		public double Ratio;

		internal System.Func<object> BuildRatioDelegate() => this.Owner.BuildOffsetZChange(this.Source, this.Ratio);
	}

	/// <summary>
	/// Hidden true gives SetStockpileVolumeAnnotationVisible a false argument.
	/// </summary>
	private sealed class OptionalFlagClosure
	{
		public ItemFactory Owner;

		public LayerNode Source;

		public bool Hidden;

		internal System.Func<object> BuildOptionalFlagDelegate() => this.Owner.SetStockpileVolumeAnnotationVisible(this.Source, !this.Hidden);
	}

	private sealed class SequenceClosure
	{
		public ItemFactory Owner;

		public SurveyItem Source;

		public int Sequence;

		internal System.Func<object> BuildSequenceDelegate() => this.Owner.DeferBoundaryItem(this.Source, this.Sequence);
	}

	/// <summary>
	/// A predicate holder rather than a builder: it has no Owner and only compares keys.
	/// </summary>
	private sealed class GuidMatchFilter
	{
		public System.Guid Identifier;

		/// <summary>
		/// Matches when the record's GetKey() equals Identifier by Guid value equality; with
		/// Identifier left as Guid.Empty, only records whose key is also Guid.Empty match.
		/// </summary>
		internal bool MatchesIdentifier(MeasurementRecord2 record) => record.GetKey() == this.Identifier;
	}

	private sealed class ExtentClosure
	{
		public ItemFactory Owner;

		public BranchItemModel Source;

		public int Extent;

		/// <summary>
		/// Resolves to the BranchItemModel overload of BuildItemChange because Source has that
		/// type, so the int is treated according to that overload.
		/// </summary>
		internal System.Func<object> BuildExtentDelegate() => this.Owner.BuildItemChange(this.Source, this.Extent);
	}

	private sealed class PointSizeClosure
	{
		public ItemFactory Owner;

		public PointSymbolItem Source;

		public DorveTo.Core.Common.Domain.Drawing.PointSymbolSize PointSize;

		internal System.Func<object> BuildPointSizeDelegate() => this.Owner.ApplySymbolSize(this.Source, this.PointSize);
	}

	/// <summary>
	/// Bundles a Callout with a ReadOnlyFrameList for SetProfileLine.
	/// </summary>
	private sealed class ProfileLineState
	{
		public ItemFactory Owner;

		public Callout Source;

		public ReadOnlyFrameList Frames;

		internal System.Func<object> BuildSelectorDelegate() => this.Owner.SetProfileLine(this.Source, this.Frames);
	}

	/// <summary>
	/// The Color goes to SetLineColor on the PolylineProperties.
	/// </summary>
	private sealed class FillColorClosure
	{
		public ItemFactory Owner;

		public PolylineProperties Source;

		public DorveTo.Core.Common.Toolkit.Color.Color Color;

		internal System.Func<object> BuildFillColorDelegate() => this.Owner.SetLineColor(this.Source, this.Color);
	}

	/// <summary>
	/// Holds the double that SetContourInterval receives for a TinSurfaceStyle.
	/// </summary>
	private sealed class ContourIntervalState
	{
		public ItemFactory Owner;

		public TinSurfaceStyle Source;

		public double Interval;

		/// <summary>
		/// Forwards Interval unchanged, so a zero or negative value is left for SetContourInterval
		/// to handle.
		/// </summary>
		internal System.Func<object> BuildRotationDelegate() => this.Owner.SetContourInterval(this.Source, this.Interval);
	}
}
