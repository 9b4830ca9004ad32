/// <summary>
/// Computes a Rectangle2 from whichever of three inputs it is applied to: a terrain source's
/// bounding box, a document model's geometry, or an elevation grid built for a scalable item. Each
/// Apply call overwrites the previous result, so GetResult reflects only the latest call.
/// </summary>
internal sealed class SurveyResultHandler : RenderBase {
	private readonly ICoordinateSystemFactory2 coordinateSystemFactory;
	private readonly IHorizontalSystemProvider horizontalSystemProvider;
	private Rectangle2 result;
	public SurveyResultHandler(ICoordinateSystemFactory2 coordinateSystemFactory, IHorizontalSystemProvider horizontalSystemProvider) {
		this.coordinateSystemFactory = coordinateSystemFactory;
		this.horizontalSystemProvider = horizontalSystemProvider;
	}
	public Rectangle2 GetResult() {
		return result;
	}
	private void SetResult(Rectangle2 value) {
		result = value;
	}
	public override void ApplyStyle(ITerrainSource source) {
		SetResult(MeshExtensions.GetBoundingBox(source.GetTerrainSource()));
	}
	public override void ApplyLayout(IDocumentModel2 model) {
		SetResult(GeometryExtensions5.ToShape(model.GetGeometry()));
	}
	public override void ApplyInput(IScalableItem item) {
		// The grid is built from the item's name, the provider's horizontal system with
		// ellipsoidal height, and the item's Z offset narrowed to float. If the factory returns
		// null, using skips disposal.
		using (IElevationGrid grid = coordinateSystemFactory.CreateCoordinateSystem(item.GetName(), DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemFacade.WithEllipsoidalHeight(horizontalSystemProvider.GetHorizontalSystem()), (float)item.GetOffsetZ())) {
			if (grid == null) {
				SetResult(null);
				return;
			}
			SetResult(grid.GetValue(string.Empty));
		}
	}
}
