/*
 * Supplies the styling ribbon with point-symbol label images, derived display values and handlers
 * that copy navigation events into the Selection* styling properties. To get a label image, the
 * code builds a PNG file name from the shape, the color's hex and a suffix. It then loads the
 * embedded base image for the shape, recolors its black pixels to the requested color and saves it
 * under a Labels folder in the common data path. The static constructor resolves that folder once
 * for the type. Each handler takes a (value, flag) tuple and sets one Selection* property inside a
 * NoPropertyChangedPropagationScope activated on the shared _mustPropagateChangesToService flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Common.Toolkit.Enum;
using DorveTo.Core.WPF.Common.Color;
using DorveTo.Core.Resources.L10N.GUI;
using DorveTo.Core.WPF.Common.Image;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;
using MediaColor = System.Windows.Media.Color;

namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
    partial class StylingViewModel : ViewModelBase
    {
        #region Constants
        /// <summary>
        /// Arguments are shape, color hex without its first character, and a suffix that already
        /// carries a leading dash when present.
        /// </summary>
        private const string PointSymbolLabelShortFileNameTemplate = "{0}_{1}{2}.png";
        private const string LabelsFolderName = "Labels";
        #endregion Constants

        #region Static Fields
        /// <summary>
        /// Color of the embedded label images that RecolorByDomainColor replaces with the target
        /// color.
        /// </summary>
        private static readonly Color BaseLabelColor;
        private static readonly string LabelDirectoryForUser;
        #endregion Static Fields

        #region Dependencies
        private readonly ILengthConverter _contourLineService;
        private readonly IDrawingStyleEditor _drawStylingService;
        private readonly PropagationFlag _mustPropagateChangesToService = true;
        /// <summary>
        /// Shape/color pairs this instance has already checked or created on disk; Tuple equality
        /// is by value, so an equal new tuple is found.
        /// </summary>
        private readonly HashSet<Tuple<PointSymbolShape, Color>> _pointSymbolSelectionLabelExistingFileLookup = new HashSet<Tuple<PointSymbolShape, Color>>();
        #endregion Dependencies

        #region Constructor
        /// <summary>
        /// Runs once per type before first use, so every instance shares one label folder, and
        /// BaseLabelColor is set before any recoloring.
        /// </summary>
        static StylingViewModel()
        {
            BaseLabelColor = DorveTo.Core.Common.Toolkit.Color.Colors.Black;
            LabelDirectoryForUser = GetLabelDirectoryForUserAndCreateIfNeeded();
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Builds a new array on every get by converting each domain preset color to a WPF color.
        /// </summary>
        [SafeForDependencyAnalysis]
        public MediaColor[] PresetDrawColors => DrawColors.PresetColors.Select(color => color.ToMediaColor()).ToArray();

        /// <summary>
        /// Reading this getter may write a PNG to disk the first time a shape/color pair is seen.
        /// </summary>
        [SafeForDependencyAnalysis]
        public string ActivePointSymbolGuiLabelFilename => CreatePointSymbolGuiLabelIfNeeded(ActivePointSymbolShape, WpfColorFacade.ToColor(ActivePointSymbolColor));

        /// <summary>
        /// When no selection value is set, GetValueOrDefault supplies the default shape and the
        /// default WPF color, so a label is still produced for those defaults.
        /// </summary>
        [SafeForDependencyAnalysis]
        public string SelectionPointSymbolGuiLabelFilename => CreatePointSymbolGuiLabelIfNeeded
                                                              (
                                                                  SelectionPointSymbolShape.GetValueOrDefault(),
                                                                  WpfColorFacade.ToColor(SelectionPointSymbolColor.GetValueOrDefault())
                                                              );

        /// <summary>
        /// The icon and the header below both flip on ActiveShowSurfaceTin, showing the hide
        /// variant while the TIN is shown.
        /// </summary>
        [SafeForDependencyAnalysis]
        public string ShowTinIconPath => ActiveShowSurfaceTin ? ImageRes.hide_min : ImageRes.show_mini;

        [SafeForDependencyAnalysis]
        public string ShowTinHeader => ActiveShowSurfaceTin ? RibbonStrings.StylingHideTin_MenuItemHeader : RibbonStrings.StylingShowTin_MenuItemHeader;

        /// <summary>
        /// Holds both possible headers, the hide one first, whatever the current state.
        /// </summary>
        public IEnumerable<string> ShowHideTinButtonHeaders => new[] { RibbonStrings.StylingHideTin_MenuItemHeader, RibbonStrings.StylingShowTin_MenuItemHeader };

        [SafeForDependencyAnalysis]
        public string ShowContoursIconPath => ActiveShowSurfaceContours ? ImageRes.hide_min : ImageRes.show_mini;

        [SafeForDependencyAnalysis]
        public string ShowContoursHeader => ActiveShowSurfaceContours ? RibbonStrings.StylingHideContours_MenuItemHeader : RibbonStrings.StylingShowContours_MenuItemHeader;

        public IEnumerable<string> ShowHideContoursButtonHeaders => new[] { RibbonStrings.StylingHideContours_MenuItemHeader, RibbonStrings.StylingShowContours_MenuItemHeader };

        /// <summary>
        /// The attribute lets PostSharp's dependency analysis accept this getter without inspecting
        /// GetLineThicknessOptions.
        /// </summary>
        [SafeForDependencyAnalysis]
        public IEnumerable<EnumValueDescription<LineThickness>> LineThicknesses => GetLineThicknessOptions();
        #endregion Properties

        #region Methods
        #region Label Files
        private static string GetLabelFullFileName(string labelShortFileName)
        {
            var fullFileName = Path.Combine(LabelDirectoryForUser, labelShortFileName);
            return fullFileName;
        }

        /// <summary>
        /// For shape name N, color hex FF0000 and suffix S, this yields N_FF0000-S.png inside the
        /// label folder; an empty or null suffix yields N_FF0000.png.
        /// </summary>
        private static string GetPointSymbolLabelFullFileNameFor(PointSymbolShape pointSymbolShape,
            Color pointSymbolColor, string suffix)
        {
            if(!string.IsNullOrEmpty(suffix))
            {
                suffix = "-" + suffix;
            }

            var labelFileName = string.Format(PointSymbolLabelShortFileNameTemplate, pointSymbolShape,
                GetColorHexForFileName(pointSymbolColor), suffix);
            var fullFileName = GetLabelFullFileName(labelFileName);

            return fullFileName;
        }

        /// <summary>
        /// An existing file is left untouched, so labels written in earlier runs are reused and
        /// only missing ones are rendered.
        /// </summary>
        private static void CreateLabelFileIfNeeded(string labelFullFileName, string labelResourceName,
            Color targetColor)
        {
            if(!File.Exists(labelFullFileName))
            {
                // The resource name is the label prefix constant followed by the given name; the
                // stream is disposed when the if block ends.
                using var resourceStream =
                    ResourceFacade.ReadEmbeddedResourceAsStream(Constants.RESOURCE_DRAWING_IMAGE_LABEL_PREFIX +
                                                                labelResourceName);
                var labelBitmap = (Bitmap)Bitmap.FromStream(resourceStream);
                ImageFacade.RecolorByDomainColor(labelBitmap, BaseLabelColor, targetColor);
                SaveLabelBitmapToFile(labelBitmap, labelFullFileName);
            }
        }

        private static void SaveLabelBitmapToFile(Bitmap labelBitmap, string labelFullFilename)
        {
            labelBitmap.Save(labelFullFilename, System.Drawing.Imaging.ImageFormat.Png);
        }

        /// <summary>
        /// Drops the first character of the ToHex result, so a value such as #FF0000 becomes FF0000
        /// for use in the file name.
        /// </summary>
        private static string GetColorHexForFileName(Color color)
        {
            return ColorFacade.ToHex(color).Substring(1);
        }

        /// <summary>
        /// Combines the common data path with the Labels folder and returns the path EnsureFolder
        /// hands back.
        /// </summary>
        private static string GetLabelDirectoryForUserAndCreateIfNeeded()
        {
            var directory = Path.Combine(AppPaths.GetCommonDataPath(),
                LabelsFolderName);
            return PathHelper.EnsureFolder(directory);
        }

        #region Point Symbol
        /// <summary>
        /// The same suffix constant goes into both the embedded resource name and the output file
        /// name, so each shape maps to one base image and each shape/color pair to one file.
        /// </summary>
        private string CreatePointSymbolGuiLabelIfNeeded(PointSymbolShape pointSymbolShape, Color pointSymbolColor)
        {
            var suffix = Constants.RESOURCE_DRAWING_IMAGE_LABEL_POINT_SYMBOL;
            var labelResourceName = string.Format(
                Constants.RESOURCE_DRAWING_IMAGE_LABEL_POINT_SYMBOL_SUFFIX_TEMPLATE, pointSymbolShape, suffix);

            // The file name is computed on every call, even when the pair is already cached,
            // because it is always the return value.
            var labelFullFileName = GetPointSymbolLabelFullFileNameFor(pointSymbolShape, pointSymbolColor, suffix);

            // Only the first request for a pair reaches the file system; later ones return the
            // name straight away.
            if(!_pointSymbolSelectionLabelExistingFileLookup.Contains(new Tuple<PointSymbolShape, Color>(pointSymbolShape,
                    pointSymbolColor)))
            {
                CreateLabelFileIfNeeded(labelFullFileName, labelResourceName, pointSymbolColor);
                // The pair is recorded after the create call returns, so a throwing create leaves
                // it unrecorded and a later call tries again.
                _pointSymbolSelectionLabelExistingFileLookup.Add(
                    new Tuple<PointSymbolShape, Color>(pointSymbolShape, pointSymbolColor));
            }

            return labelFullFileName;
        }
        #endregion Point Symbol
        #endregion Label Files

        #region Context Visibility Handler Response
        /// <summary>
        /// Each of these four setters copies the flag into a single Contextual...IsVisible
        /// property.
        /// </summary>
        private void SetResults(bool isVisible)
        {
            ContextualPointStylingIsVisible = isVisible;
        }

        private void SetPointProps(bool isVisible)
        {
            ContextualLineStylingIsVisible = isVisible;
        }

        private void SetLineProps(bool isVisible)
        {
            ContextualLineColorIsVisible = isVisible;
        }

        private void SetSessionProps(bool isVisible)
        {
            ContextualSurfaceStylingIsVisible = isVisible;
        }
        #endregion Context Visibility Handler Response

        #region Navigation Event Handling
        /// <summary>
        /// A true flag clears the selection color; otherwise the event's color is converted to a
        /// WPF color, or ActivePointSymbolColor is used when the event carries none.
        /// </summary>
        private void HandleMemberColored(Tuple<Color?, bool> info)
        {
            // The scope wraps the property change; the handlers below use the same pattern for
            // size, shape, line, contour-line and TIN-line values.
            using(NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                if(info.Item2)
                {
                    SelectionPointSymbolColor = null;
                } 
                else
                {
                    var color = info.Item1.HasValue ? WpfColorFacade.ToMediaColor(info.Item1.Value) : ActivePointSymbolColor;
                    SelectionPointSymbolColor = color;
                }
            }
        }

        private void HandleMemberSized(Tuple<PointSymbolSize?, bool> info)
        {
            using(NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                if(info.Item2)
                {
                    SelectionPointSymbolSize = null;
                } 
                else
                {
                    // Falls back to the active size when the event has no size.
                    var size = info.Item1 ?? ActivePointSymbolSize;
                    SelectionPointSymbolSize = size;
                }
            }
        }

        private void HandleMemberShaped(Tuple<PointSymbolShape?, bool> info)
        {
            using(NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                if(info.Item2)
                {
                    SelectionPointSymbolShape = null;
                } 
                else
                {
                    // Falls back to the active shape when the event has no shape.
                    var shape = info.Item1 ?? ActivePointSymbolShape;
                    SelectionPointSymbolShape = shape;
                }
            }
        }

        private void HandleLineMemberColored(Tuple<Color?, bool> info)
        {
            using(NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                if(info.Item2)
                {
                    SelectionLineColor = null;
                } 
                else
                {
                    // A missing event color falls back to ActiveLineColor.
                    var color = info.Item1.HasValue ? WpfColorFacade.ToMediaColor(info.Item1.Value) : ActiveLineColor;
                    SelectionLineColor = color;
                }
            }
        }

        private void HandleContourLineMemberColored(Tuple<Color?, bool> info)
        {
            using(NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                if(info.Item2)
                {
                    SelectionContourLineColor = null;
                } 
                else
                {
                    // A missing event color falls back to ActiveContourLineColor.
                    var color = info.Item1.HasValue ? WpfColorFacade.ToMediaColor(info.Item1.Value) : ActiveContourLineColor;
                    SelectionContourLineColor = color;
                }
            }
        }

        private void HandleTinLineMemberColored(Tuple<Color?, bool> info)
        {
            using(NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                if(info.Item2)
                {
                    SelectionTinLineColor = null;
                } 
                else
                {
                    // A missing event color falls back to ActiveTinLineColor.
                    var color = info.Item1.HasValue ? WpfColorFacade.ToMediaColor(info.Item1.Value) : ActiveTinLineColor;
                    SelectionTinLineColor = color;
                }
            }
        }
        #endregion Navigation Event Handling
        #endregion Methods
    }
}
