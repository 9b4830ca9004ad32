/*
 * A serializable carrier for counts and shared style settings about a set of items, with no
 * behaviour of its own. Every member is an auto-property, so nothing is computed or checked here,
 * and whoever fills it must keep related values consistent. Unset members keep language defaults:
 * zero for counts, false for flags, null for nullable values and for the list.
 */
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.SelectionInfo;
using DorveTo.Core.Common.Toolkit.Color;
using System;
using System.Collections.Generic;

namespace DorveTo.Core.GUI.Service.Contract.Selection
{
    /// <summary>
    /// Runtime serialization stores the compiler-generated backing field of each auto-property, so
    /// every referenced type must also be serializable, and renaming a property changes the stored
    /// field name.
    /// </summary>
    [Serializable]
    internal class SelectionInfo
    {
        /// <summary>
        /// Defaults to null rather than an empty list, so readers must handle a missing list.
        /// </summary>
        public List<SelectionCountInfo> SelectionCountInfo { get; set; }
        /// <summary>
        /// Null until assigned; nothing ties it to TotalNumberOfItems.
        /// </summary>
        public ItemDisplayInfo SingleItemDisplayInfo { get; set; }
        /// <summary>
        /// No range check, so a negative count is stored as given.
        /// </summary>
        public int TotalNumberOfItems { get; set; }
        /// <summary>
        /// Each Annotated count sits beside an Annotatable count, but nothing enforces annotated ≤
        /// annotatable; a pair of 5 and 3 is accepted.
        /// </summary>
        public int NameAnnotatedItems { get; set; }
        public int NameAnnotatableItems { get; set; }
        public int ElevationAnnotatedItems { get; set; }
        public int ElevationAnnotatableItems { get; set; }
        public int XyAnnotatedItems { get; set; }
        public int XyAnnotatableItems { get; set; }
        public int VolumeAnnotatedItems { get; set; }
        public int VolumeAnnotatableItems { get; set; }
        public int DifferenceAnnotatedItems { get; set; }
        public int DifferenceAnnotatableItems { get; set; }
        public int AreaAnnotatedItems { get; set; }
        public int AreaAnnotatableItems { get; set; }
        public int AnnotatableItems { get; set; }
        public int SurveyItems { get; set; }
        public int OrderEditableItems { get; set; }
        public int ClippableItems { get; set; }
        public int ImageItems { get; set; }
        public int CutFillMapItems { get; set; }
        /// <summary>
        /// Visible counts are separate properties, not derived from their totals, so
        /// VisibleCutFillMapItems can exceed CutFillMapItems if the producer sets it so.
        /// </summary>
        public int VisibleCutFillMapItems { get; set; }
        public int DemItems { get; set; }
        public int OrthophotoItems { get; set; }
        public int VisibleVertexEditableItems { get; set; }
        public int VertexEditableItems { get; set; }
        public int SplittableItems { get; set; }
        public int SurveyLineItems { get; set; }
        public int SurfaceItems { get; set; }
        public int VisibleSurfaceItems { get; set; }
        public int ItemsNotInActiveLayer { get; set; }
        public int MeasurementItems { get; set; }
        public int SlopeMeasurementItems { get; set; }
        public int BoundaryItems { get; set; }
        public int SurveyPointItems { get; set; }
        public int MultipointItems { get; set; }
        public int WaterItems { get; set; }
        public int StockpileItems { get; set; }
        public int ProfileItems { get; set; }
        /// <summary>
        /// These two flags are independent, so both may be true at once.
        /// </summary>
        public bool IncludesItemsForClipping { get; set; }
        public bool IncludesItemsForUnclipping { get; set; }
        public int InvisibleItems { get; set; }

        /// <summary>
        /// Each nullable Selection value is paired with a Multiple flag, and the class does not
        /// link them; a set value with a true flag, or null with false, are both representable, so
        /// readers should check both members.
        /// </summary>
        public Color? SelectionMeasurementLineColor { get; set; }
        public bool MultipleMeasurementLineColorsSelected { get; set; }

        public Color? SelectionMeasurementTextColor { get; set; }
        public bool MultipleMeasurementTextColorsSelected { get; set; }

        public TextSize? SelectionMeasurementTextSize { get; set; }
        public bool MultipleMeasurementTextSizesSelected { get; set; }

        public SlopeMeasurementStyle? SelectionMeasurementSlopeStyle { get; set; }
        public bool MultipleMeasurementSlopeStylesSelected { get; set; }

        public Color? SelectionSurfaceLineColor { get; set; }
        public bool MultipleSurfaceLineColorsSelected { get; set; }

        public double? SelectionContourInterval { get; set; }
        public bool MultipleContourIntervalsSelected { get; set; }

        /// <summary>
        /// Both nullable bools have three states, true, false and null, unlike the plain Multiple
        /// flags that follow.
        /// </summary>
        public bool? SelectionShowSurfaceTin { get; set; }
        public bool? SelectionShowSurfaceContours { get; set; }
        public bool MultipleShowSurfaceTinsSelected { get; set; }
        public bool MultipleShowSurfaceContoursSelected { get; set; }

        public Color? SelectionContourLineColor { get; set; }
        public bool MultipleContourLineColorsSelected { get; set; }

        public Color? SelectionPolyLineColor { get; set; }
        public bool MultiplePolyLineColorsSelected { get; set; }

        public Color? SelectionPointColor { get; set; }
        public bool MultiplePointColorsSelected { get; set; }

        public LineThickness? SelectionPolyLineThickness { get; set; }
        public bool MultiplePolyLineThicknessesSelected { get; set; }

        public LineThickness? SelectionSurfaceLineThickness { get; set; }
        public bool MultipleSurfaceLineThicknessesSelected { get; set; }

        public PointSymbolSize? SelectionPointSymbolSize { get; set; }
        public bool MultiplePointSizesSelected { get; set; }

        public PointSymbolShape? SelectionPointSymbol { get; set; }
        public bool MultiplePointSymbolsSelected { get; set; }

        public Color? SelectionTextColor { get; set; }
        public bool MultipleTextColorsSelected { get; set; }

        public TextSize? SelectionTextSize { get; set; }
        public bool MultipleTextSizesSelected { get; set; }

        public double? SelectionSpotHeightSpacing { get; set; }
        public bool MultipleSpotHeightSpacingsSelected { get; set; }

        public double? SelectionRasterOffsetZ { get; set; }
        public bool MultipleRasterOffsetZSelected { get; set; }

        /// <summary>
        /// The identifier is a bare nullable int with no lookup or validation here.
        /// </summary>
        public int? SelectionMaterialId { get; set; }
        public bool MultipleMaterialsSelected { get; set; }

        public bool? SelectionStockpileHasTinReference { get; set; }
        /// <summary>
        /// The state is a plain nullable int, so any integer value is accepted.
        /// </summary>
        public int? SelectionStockpileReferenceState { get; set; }
        public bool MultipleStockpileReferencesSelected { get; set; }
        /// <summary>
        /// These capability flags stand alone with no paired value and default to false.
        /// </summary>
        public bool CanBeTriangulated { get; set; }
        public bool PointsCanBeMerged { get; set; }

        /// <summary>
        /// Stored independently of the two counts below, so it is not recalculated when they
        /// change.
        /// </summary>
        public bool VolumesCanBeRecalculated { get; set; }
        public int VolumeItemsBasedOnTin { get; set; }
        public int VolumeItemsBasedOnState { get; set; }
    }
}
