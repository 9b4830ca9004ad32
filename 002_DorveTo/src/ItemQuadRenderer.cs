/*
 * Draws every visible item as an axis-aligned coloured quad through GlApi. AddItem, RemoveItem,
 * Redo and each item's Changes notifications add to or empty the item set and set isDirty. The
 * Undo draw pass rebuilds the position, colour and scale buffers only while dirty, and then issues
 * one four-vertex triangle strip per visible item. Refresh sets the program handle that the draw
 * pass uses. The three buffers are created on the first dirty pass and reused after that.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable CS1591
internal sealed class ItemQuadRenderer : IRefreshable, IItemDispatcher {
   private readonly ISnapshotSource snapshotSource;
   private readonly IScopeTracer scopeTracer;
   private readonly IVersionComparer versionComparer;
   /// <summary>
   /// Holds the program handle set by Refresh; it stays 0 until Refresh runs.
   /// </summary>
   private int program;
   private int positionBuffer;
   private int colorBuffer;
   private int scaleBuffer;
   /// <summary>
   /// Set by every change to the item set or to an item, and cleared only after all three buffers
   /// are uploaded.
   /// </summary>
   private bool isDirty;
   /// <summary>
   /// Number of visible items in the last upload; it bounds the draw loop.
   /// </summary>
   private int quadCount;
   private bool buffersCreated;
   /// <summary>
   /// A HashSet, so adding an item that is already present leaves the set unchanged.
   /// </summary>
   private readonly global::System.Collections.Generic.HashSet<FomArgs> items;
   public ItemQuadRenderer(ISnapshotSource snapshotSource, IScopeTracer scopeTracer, IVersionComparer versionComparer) {
      this.items = new global::System.Collections.Generic.HashSet<FomArgs>();
      this.snapshotSource = snapshotSource;
      this.scopeTracer = scopeTracer;
      this.versionComparer = versionComparer;
   }
   void IRefreshable.Refresh() {
      // The CompareVersions result is stored as the program handle that UseProgram receives in the
      // draw pass.
      this.program = this.versionComparer.CompareVersions(StringResolver.ResolveString(-1973133159), StringResolver.ResolveString(-1973133240), null);
      ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973133191));
   }
   void IItemDispatcher.AddItem(FomArgs item) {
      this.items.Add(item);
      // Every Changes notification marks the renderer dirty, so the next draw pass rebuilds
      // buffers from the current item state.
      global::System.ObservableExtensions.Subscribe<bool>(item.Changes(), changed => {
         this.isDirty = true;
      });
      // Dirty is set even when the item was already in the set.
      this.isDirty = true;
   }
   void IItemDispatcher.RemoveItem(FomArgs item) {
      this.items.Remove(item);
      this.isDirty = true;
   }
   void IItemDispatcher.Undo() {
      // Attribute 0 carries positions, 1 carries colours and 2 carries scale data; all three are
      // disabled again at the end of the pass.
      GlApi.UseProgram(this.program);
      GlApi.EnableVertexAttribArray(0);
      GlApi.EnableVertexAttribArray(1);
      GlApi.EnableVertexAttribArray(2);
      if (this.isDirty) {
         // GenBuffer runs only once per renderer; later rebuilds upload into the same three
         // buffers.
         if (!this.buffersCreated) {
            this.positionBuffer = GlApi.GenBuffer();
            this.colorBuffer = GlApi.GenBuffer();
            this.scaleBuffer = GlApi.GenBuffer();
            this.buffersCreated = true;
         }
         // Each quad needs 4 vertices: 2 floats of position (8), 4 colour bytes (16) and 4 floats
         // of scale data (16).
         global::System.Collections.Generic.List<float> positions = new global::System.Collections.Generic.List<float>(this.items.Count * 8);
         global::System.Collections.Generic.List<byte> colors = new global::System.Collections.Generic.List<byte>(this.items.Count * 16);
         global::System.Collections.Generic.List<float> scales = new global::System.Collections.Generic.List<float>(this.items.Count * 16);
         // Example: a width of 800 gives xScale 0.0025; for an item 100 units wide, scaleX below
         // is 0.0025 / 100 = 0.000025.
         float xScale = 2f / this.snapshotSource.GetSnapshot().GetWidth();
         float yScale = 2f / this.snapshotSource.GetSnapshot().GetMarginY();
         int count = 0;
         foreach (FomArgs current in this.items) {
            if (current.IsVisible) {
               Point22 bottomLeft = new Point22(current.GetPrimary().X, current.GetPrimary().Y);
               Point22 topLeft = new Point22(current.GetPrimary().X, current.GetSecondary().Y);
               Point22 bottomRight = new Point22(current.GetSecondary().X, current.GetPrimary().Y);
               Point22 topRight = new Point22(current.GetSecondary().X, current.GetSecondary().Y);
               // Vertices go in the order bottom-left, bottom-right, top-left, top-right, so the
               // strip's two triangles cover the rectangle.
               positions.Add(bottomLeft.X);
               positions.Add(bottomLeft.Y);
               positions.Add(bottomRight.X);
               positions.Add(bottomRight.Y);
               positions.Add(topLeft.X);
               positions.Add(topLeft.Y);
               positions.Add(topRight.X);
               positions.Add(topRight.Y);
               // Every vertex gets the same RGBA bytes, so the quad is one flat colour.
               for (int index = 0; index < 4; ++index) {
                  colors.Add(current.Color.Red);
                  colors.Add(current.Color.Green);
                  colors.Add(current.Color.Blue);
                  colors.Add(current.Color.Alpha);
               }
               
               // If an item's secondary X equals its primary X, this float division gives Infinity
               // or NaN rather than throwing.
               float scaleX = xScale / (current.GetSecondary().X - current.GetPrimary().X);
               float scaleY = yScale / (current.GetSecondary().Y - current.GetPrimary().Y);
               // Each vertex gets four floats: its corner's local coordinates, (0,0), (1,0), (0,1)
               // or (1,1) in vertex order, followed by scaleX and scaleY.
               scales.Add(0.0f);
               scales.Add(0.0f);
               scales.Add(scaleX);
               scales.Add(scaleY);
               scales.Add(1f);
               scales.Add(0.0f);
               scales.Add(scaleX);
               scales.Add(scaleY);
               scales.Add(0.0f);
               scales.Add(1f);
               scales.Add(scaleX);
               scales.Add(scaleY);
               scales.Add(1f);
               scales.Add(1f);
               scales.Add(scaleX);
               scales.Add(scaleY);
               ++count;
            }
         }
         
         // Only visible items are counted, so hidden ones take no buffer space and no draw call.
         this.quadCount = count;
         float[] positionArray = positions.ToArray();
         GlApi.BindBuffer(BufferTarget.ArrayBuffer, this.positionBuffer);
         // BufferData takes a size in bytes, so the float counts are multiplied by 4, while the
         // colour array is already in bytes.
         GlApi.BufferData<float>(BufferTarget.ArrayBuffer, positionArray.Length * 4, positionArray, BufferUsage.StaticDraw);
         byte[] colorArray = colors.ToArray();
         GlApi.BindBuffer(BufferTarget.ArrayBuffer, this.colorBuffer);
         GlApi.BufferData<byte>(BufferTarget.ArrayBuffer, colorArray.Length, colorArray, BufferUsage.StaticDraw);
         float[] scaleArray = scales.ToArray();
         GlApi.BindBuffer(BufferTarget.ArrayBuffer, this.scaleBuffer);
         GlApi.BufferData<float>(BufferTarget.ArrayBuffer, scaleArray.Length * 4, scaleArray, BufferUsage.StaticDraw);
         this.isDirty = false;
      }
      
      // When no quad is visible, binding and drawing are skipped, but the attributes are still
      // disabled below.
      if (this.quadCount > 0) {
         GlApi.BindBuffer(BufferTarget.ArrayBuffer, this.positionBuffer);
         GlApi.VertexAttribPointer(0, 2, GlDataType.Float, false, 0, 0);
         GlApi.BindBuffer(BufferTarget.ArrayBuffer, this.colorBuffer);
         // Normalized is true, so colour bytes from 0 to 255 reach the shader as 0.0 to 1.0.
         GlApi.VertexAttribPointer(1, 4, GlDataType.UnsignedByte, true, 0, 0);
         GlApi.BindBuffer(BufferTarget.ArrayBuffer, this.scaleBuffer);
         GlApi.VertexAttribPointer(2, 4, GlDataType.Float, false, 0, 0);
         using (this.scopeTracer.BeginScope(StringResolver.ResolveString(-1973129512))) {
            for (int index = 0; index < this.quadCount; ++index) {
               // A separate DrawArrays per quad, starting at index * 4, keeps each strip from
               // joining the next quad's vertices.
               GlApi.DrawArrays(GlPrimitiveMode.TriangleStrip, index * 4, 4);
            }
         }
      }
      
      GlApi.DisableVertexAttribArray(0);
      GlApi.DisableVertexAttribArray(1);
      GlApi.DisableVertexAttribArray(2);
   }
   /// <summary>
   /// Clears all items, so the next draw pass uploads empty buffers and draws nothing.
   /// </summary>
   void IItemDispatcher.Redo() {
      this.items.Clear();
      this.isDirty = true;
   }
}
#pragma warning restore 108
#pragma warning restore CS1591
