/*
 * Polyline drawing tool for profile lines. It fixes the base class settings: snapping always on,
 * the CAD page, the profile input mode and item type, and the colours. When a drawn path is
 * checked, the tool turns the points into a profile item and adds it to the project. The injected
 * services are used only in that check, for naming, counting and creating the item.
 */
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Toolkit.Color;

	sealed class ProfileLineDrawingTool : PolylineEditor
	{
        readonly DrawingStyle sitesDrawingTool;
        readonly IListSelection meshTriangleIndexProvider;
        readonly IProjectItemNamer profileCreator;
        readonly IDirtyState snappingState;
        readonly IEventStreamProvider currentLinePointProvider;
        readonly IItemCollection3 projectModifier;
        readonly IItemProvider projectManager;
        readonly IItemFactory volumeMathProvider;

        public ProfileLineDrawingTool(IServiceLocator presentation, DrawingStyle sitesDrawingTool, IDrawingFactory cadGellifier,
            IObjectSource objectSource, GraphicsLayer graphicsLayer, IListSelection meshTriangleIndexProvider, IProjectItemNamer profileCreator,
            IItemProvider projectManager, IItemFactory volumeMathProvider, IItemCollection3 projectModifier, IDirtyState snappingState,
            IPagedSource drawingWindowInputModeProvider, IEventStreamProvider currentLinePointProvider) : base(presentation,
            sitesDrawingTool, cadGellifier, objectSource, graphicsLayer, drawingWindowInputModeProvider, false, true, true)
        {
            this.sitesDrawingTool = sitesDrawingTool;
            this.meshTriangleIndexProvider = meshTriangleIndexProvider;
            this.profileCreator = profileCreator;
            this.snappingState = snappingState;
            this.currentLinePointProvider = currentLinePointProvider;
            this.projectModifier = projectModifier;
            this.projectManager = projectManager;
            this.volumeMathProvider = volumeMathProvider;
        }

        protected override bool IsSnappingEnabled() => true;

        protected override ToolKind GetPageKey() => ToolKind.Cad;

        protected override InputMode ReadInputMode() => InputMode.ProfileLineDrawing;

        protected override ProjectItemType? ReadProjectItemType() => ProjectItemType.Profile;

        /// <summary>
        /// The line colour follows the drawing style's polyline colour, the same colour given to
        /// created profiles.
        /// </summary>
        protected override Color GetDefaultLineColor() => this.sitesDrawingTool.PolylineColor;

        protected override Color GetPolygonColor() => Colors.Black;

        protected override Color GetHighlightColor() => Colors.Red;

        /// <summary>
        /// Returns false only when GeometryExtensions4.MakeValidPath rejects the points. Otherwise
        /// it creates a profile item from profileCreator's type name and order, the selected count,
        /// the point count and the polyline colour. A created item is added to the project and
        /// enabled. The result is true even when creation returns null.
        /// </summary>
        protected override bool IsPathValid(System.Collections.Generic.IReadOnlyList<Point2D> linePoints)
        {
            ReadOnlyFrameList polyline = GeometryExtensions4.MakeValidPath(linePoints);
            if (polyline == null) return false;

            string baseName = this.profileCreator.GetTypeName(ProjectItemType.Profile);
            int? itemId = this.profileCreator.GetTypeOrder(ProjectItemType.Profile);
            IStyledLayer profile = this.volumeMathProvider.CreateColorLabel(baseName, itemId, this.meshTriangleIndexProvider.GetSelectedCount(), this.currentLinePointProvider.GetCount(), true, polyline, this.sitesDrawingTool.PolylineColor, false, default(Color?), default(TextSize?));
            if (profile != null)
            {
				this.projectModifier.AddRange(new IPropertyProvider[] { profile });
				this.projectManager.SetItemEnabled(profile, true);
            }

			return true;
        }
    }
