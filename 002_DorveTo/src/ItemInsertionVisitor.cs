/*
 * Visitor that inserts one fixed point into the vertex list of a geometry. For IStyledItem and
 * IStrokeStyleProvider it finds the edge nearest to the point and inserts the point after that
 * edge's index. It rebuilds the ring through the matching GeometryExtensions helper and writes the
 * result back through styleWriter. Every other Visit overload has an empty body, so visiting those
 * element kinds changes nothing.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable CS1591
internal sealed class ItemInsertionVisitor : ItemVisitor2 {
   private readonly IStyleWriter styleWriter;
   private readonly Vector32 insertedPoint;
   public ItemInsertionVisitor(IStyleWriter styleWriter, Vector32 insertedPoint) {
      this.styleWriter = styleWriter;
      this.insertedPoint = insertedPoint;
   }
   public override void Visit(PointElement element) {
   }
   public override void Visit(IStyledItem item) {
      // Edges and points both come from the same GetStyle result, so the edge index lines up with
      // the point list.
      int index = FindNearestEdge(GeometryExtensions4.GetEdges(item.GetStyle()), this.insertedPoint);
      global::System.Collections.Generic.List<Vector32> points = global::System.Linq.Enumerable.ToList<Vector32>((global::System.Collections.Generic.IEnumerable<Vector32>) item.GetStyle());
      // Example: if edge 2 is nearest, the point becomes element 3, and later vertices shift up by
      // one.
      points.Insert(index + 1, this.insertedPoint);
      // The edited list goes through MakeValidRing before it is stored, so the writer receives the
      // helper's ring and not the raw list.
      this.styleWriter.SetLineGeometry(item, GeometryExtensions4.MakeValidRing(points));
   }
   public override void Visit(IStrokeStyleProvider provider) {
      // This is the same insertion as for styled items, but it reads the stroke style and uses
      // GeometryExtensions5, with BuildRing and SetCircleGeometry for the write-back.
      int index = FindNearestEdge(GeometryExtensions5.GetEdges(provider.GetStrokeStyle()), this.insertedPoint);
      global::System.Collections.Generic.List<Vector32> points = global::System.Linq.Enumerable.ToList<Vector32>((global::System.Collections.Generic.IEnumerable<Vector32>) provider.GetStrokeStyle());
      points.Insert(index + 1, this.insertedPoint);
      this.styleWriter.SetCircleGeometry(provider, GeometryExtensions5.BuildRing(points));
   }
   public override void Visit(IMarkerStyle style) {
   }
   public override void Visit(ITerrainSource source) {
   }
   public override void Visit(IDocumentModel2 model) {
   }
   public override void Visit(IScalableItem item) {
   }
   public override void Visit(IColorLayer layer) {
   }
   public override void Visit(AccountEvent accountEvent) {
   }
   public override void Visit(PositionItem item) {
   }
   public override void Visit(ICompositeItem item) {
   }
   public override void Visit(IScopedItem item) {
   }
   public override void Visit(IPointSymbol symbol) {
   }
   public override void Visit(IStyledLayer layer) {
   }
   public override void Visit(AreaResult result) {
   }
   /// <summary>
   /// The point is projected onto each edge, and the distance is measured from the projection back
   /// to the point. The smallest distance wins. Because the test is a strict less-than, a tie keeps
   /// the earlier edge, and an empty edge list returns 0.
   /// </summary>
   private static int FindNearestEdge(global::System.Collections.Generic.IReadOnlyList<LineSegment> edges, Vector32 point) {
      double nearestDistance = double.MaxValue;
      int nearestIndex = 0;
      for (int index = 0; index < edges.Count; ++index) {
         double distance = GeometryHelper.Distance(GeometryExtensions3.ProjectPoint3D(edges[index], point, true), point);
         if (distance < nearestDistance) {
            nearestDistance = distance;
            nearestIndex = index;
         }
      }
      return nearestIndex;
   }
}
#pragma warning restore 108
#pragma warning restore CS1591
