/// <summary>
/// Packs the point lists of a set of ColorSettingsModel items into GL objects. Vertex positions go
/// into a float RGB texture 1024 texels wide, and per-segment data (start index, neighbor offsets,
/// color, size and flag byte) goes into five array buffers. Items enter and leave through
/// IBufferList, and change notifications from each item set one of four dirty flags. Every
/// IBufferList getter first calls Update, which creates the GL objects on first use and rebuilds
/// only the arrays whose flag is set. The getters and Dispose must therefore run where the GL
/// context is current.
/// </summary>
internal sealed class MarkerBatchRenderer :
    IBufferList,
    System.IDisposable
{
    /// <summary>
    /// A HashSet, so the order of items in the uploaded arrays follows set enumeration, not
    /// insertion order.
    /// </summary>
    private readonly System.Collections.Generic.HashSet<ColorSettingsModel> items;
    
    /// <summary>
    /// GL handles; they stay zero until the first Update creates them.
    /// </summary>
    private int texture;
    
    private int neighborBuffer;
    
    private int colorBuffer;
    
    private int sizeBuffer;
    
    private int flagBuffer;
    
    private int indexBuffer;
    
    /// <summary>
    /// A positions change also rebuilds the start-index and neighbor buffers, since all three
    /// depend on the point layout.
    /// </summary>
    private bool positionsDirty;
    
    private bool colorsDirty;
    
    private bool sizesDirty;
    
    private bool flagsDirty;
    
    /// <summary>
    /// Vertices (points of visible items) in the texture, and entries in each per-segment buffer;
    /// both are recounted on every rebuild, whichever flag triggered it.
    /// </summary>
    private int vertexCount;
    
    private int segmentCount;
    
    /// <summary>
    /// Set once the GL objects exist; it guards both their creation in Update and their deletion in
    /// Dispose.
    /// </summary>
    private bool initialized;
    
    
    public MarkerBatchRenderer()
    {
        items = new System.Collections.Generic.HashSet<ColorSettingsModel>();
        
        // All four flags start set, so the first getter call builds every array.
        positionsDirty = true;
        
        colorsDirty = true;
        
        sizesDirty = true;
        
        flagsDirty = true;
        
        vertexCount = 0;
        
        segmentCount = 0;
        
        initialized = false;
    }
    
    
    public int Count
    {
        get
        { 
            return items.Count;
        }
    }

    
    /// <summary>
    /// Returns the vertex count, which can exceed the segment count from GetLength by one per
    /// visible item.
    /// </summary>
    int IBufferList.GetCapacity()
    {
        Update();
        
        return vertexCount;
    }
    
    
    int IBufferList.GetLength()
    {
        Update();
        
        return segmentCount;
    }
    
    
    /// <summary>
    /// Rows of the position texture, ceil(vertexCount / 1024), the same row count used in the
    /// texture upload; for example, 2500 vertices give 3.
    /// </summary>
    float IBufferList.GetScale()
    {
        Update();
        
        return (float)System.Math.Ceiling(
                                          (double)(vertexCount / 1024f)
                                         );
    }
    
    
    void IBufferList.AddItem(ColorSettingsModel item)
    {
        items.Add(
                  item
                 );
        
        // A visibility change adds or drops all of an item's segments, so it invalidates every
        // array rather than just one.
        System.ObservableExtensions.Subscribe(
                                              item.GetVisibilityChanges(),
                                              
                                              new System.Action<bool>(
                                                                      OnVisibilityChanged
                                                                     )
                                             );
        
        // Color, size and flag changes keep the segment count unchanged, so each one marks only
        // its own buffer for re-upload.
        System.ObservableExtensions.Subscribe(
                                              item.GetColorChanges(),
                                              
                                              new System.Action<bool>(
                                                                      delegate(bool b)
                                                                      {
                                                                          colorsDirty = true;
                                                                      }
                                                                     )
                                             );
        
        System.ObservableExtensions.Subscribe(
                                              item.GetSizeChanges(),
                                              
                                              new System.Action<bool>(
                                                                      delegate(bool c)
                                                                      {
                                                                          sizesDirty = true;
                                                                      }
                                                                     )
                                             );
        
        System.ObservableExtensions.Subscribe(
                                              item.GetFlagChanges(),
                                              
                                              new System.Action<bool>(
                                                                      OnFlagChanged
                                                                     )
                                             );
        
        // A new item changes the point layout and count, so every array must be rebuilt to stay
        // index-aligned by segment.
        Invalidate();
    }
    
    
    void IBufferList.RemoveItem(ColorSettingsModel item)
    {
        items.Remove(
                     item
                    );
        
        // Even when the item was not in the set, a full rebuild is still forced.
        Invalidate();
    }
    
    
    /// <summary>
    /// Returns the position texture handle.
    /// </summary>
    int IBufferList.GetOffset()
    {
        Update();
        
        return texture;
    }
    
    
    /// <summary>
    /// Returns the neighbor-offset buffer handle (two floats per segment).
    /// </summary>
    int IBufferList.GetStride()
    {
        Update();
        
        return neighborBuffer;
    }
    
    
    /// <summary>
    /// Returns the color buffer handle (three bytes per segment).
    /// </summary>
    int IBufferList.GetFirstIndex()
    {
        Update();
        
        return colorBuffer;
    }
    
    
    /// <summary>
    /// Returns the size buffer handle (one float per segment).
    /// </summary>
    int IBufferList.GetLastIndex()
    {
        Update();
        
        return sizeBuffer;
    }
    
    
    /// <summary>
    /// Returns the flag buffer handle (one byte per segment).
    /// </summary>
    int IBufferList.GetCursor()
    {
        Update();
        
        return flagBuffer;
    }
    
    
    /// <summary>
    /// Returns the handle of the buffer of segment start indices.
    /// </summary>
    int IBufferList.GetVersion()
    {
        Update();
        
        return indexBuffer;
    }
    
    
    void System.IDisposable.Dispose()
    {
        // Nothing is deleted unless Update once created the objects.
        if (initialized)
        {
            GlApi.DeleteTexture(
                                texture
                               );
            
            GlApi.DeleteBuffer(
                               indexBuffer
                              );
            
            GlApi.DeleteBuffer(
                               neighborBuffer
                              );
            
            GlApi.DeleteBuffer(
                               colorBuffer
                              );
            
            GlApi.DeleteBuffer(
                               sizeBuffer
                              );
            
            GlApi.DeleteBuffer(
                               flagBuffer
                              );
        }
    }
    
    
    /// <summary>
    /// Does nothing when no flag is set, so getters are cheap between changes. When a rebuild runs,
    /// the walk over the items is always complete, because the counts are needed. Each list is null
    /// unless its flag is set, and null lists are neither filled nor uploaded.
    /// </summary>
    private void Update()
    {
        if (positionsDirty || colorsDirty || sizesDirty || flagsDirty)
        { 
            if (!initialized)
            { 
                // Created once on the first rebuild and reused afterwards. The texture gets the
                // same filter value for magnification and minification, and the same wrap value on
                // both axes.
                texture = GlApi.GenTexture();
                
                int filter = 9728;
                
                int wrap = 33071;
                
                GlApi.BindTexture(
                                  TextureTarget.Texture2D,
                                  
                                  texture
                                 );
                
                GlApi.TexParameter(
                                   TextureTarget.Texture2D,
                                   
                                   TextureParameterName.TextureMagFilter,
                                   
                                   ref filter
                                  );
                
                GlApi.TexParameter(
                                   TextureTarget.Texture2D,
                                   
                                   TextureParameterName.TextureMinFilter,
                                   
                                   ref filter
                                  );
                
                GlApi.TexParameter(
                                   TextureTarget.Texture2D,
                                   
                                   TextureParameterName.TextureWrapS,
                                   
                                   ref wrap
                                  );
                
                GlApi.TexParameter(
                                   TextureTarget.Texture2D,
                                   
                                   TextureParameterName.TextureWrapT,
                                   
                                   ref wrap
                                  );
                
                indexBuffer = GlApi.GenBuffer();
                
                neighborBuffer = GlApi.GenBuffer();
                
                colorBuffer = GlApi.GenBuffer();
                
                sizeBuffer = GlApi.GenBuffer();
                
                flagBuffer = GlApi.GenBuffer();
                
                initialized = true;
            } 
            
            // These capacities are only hints; the real lengths come from the point counts walked
            // below.
            System.Collections.Generic.List<float> positions = positionsDirty ? new System.Collections.Generic.List<float>(
                                                                                                                             Count * 4
                                                                                                                            ) : null;
            
            System.Collections.Generic.List<float> indices = positionsDirty ? new System.Collections.Generic.List<float>(
                                                                                                                           Count * 4
                                                                                                                          ) : null;
            
            System.Collections.Generic.List<float> neighbors = positionsDirty ? new System.Collections.Generic.List<float>(
                                                                                                                             Count * 2
                                                                                                                            ) : null;
            
            System.Collections.Generic.List<byte> colors = colorsDirty ? new System.Collections.Generic.List<byte>(
                                                                                                                    Count * 3
                                                                                                                   ) : null;
            
            System.Collections.Generic.List<float> sizes = sizesDirty ? new System.Collections.Generic.List<float>(
                                                                                                                    Count
                                                                                                                   ) : null;
            
            System.Collections.Generic.List<byte> flags = flagsDirty ? new System.Collections.Generic.List<byte>(
                                                                                                                  Count
                                                                                                                 ) : null;
            
            // Running vertex index across all visible items. It is a float because it is uploaded
            // as-is into the float index buffer.
            float vertexIndex = 0f;
            
            int segments = 0;
            
            foreach (ColorSettingsModel current in items)
            {
                // An item counts as closed when its first and last points compare equal. First
                // throws on an empty point list, so every item needs at least one point, even when
                // hidden.
                bool closed = System.Linq.Enumerable.First(
                                                           current.GetItems()
                                                          ) == System.Linq.Enumerable.Last(
                                                                                           current.GetItems()
                                                                                          );
                
                // Hidden items add no vertices and no segments.
                if (current.IsVisible)
                { 
                    // The flag packs three booleans as decimal digits: enabled adds 100, selected
                    // 10 and highlighted 1. For example, enabled and highlighted gives 101, and
                    // the maximum of 111 fits in a byte.
                    byte flag = 0;
                    
                    if (flags != null)
                    {
                        if (current.GetEnabled())
                        {
                            flag += 100;
                        }
                        
                        if (current.GetSelected())
                        {
                            flag += 10;
                        }
                        
                        if (current.GetHighlighted())
                        {
                            flag += 1;
                        }
                    }
                    
                    // One float carries both the size and IsSizeScaled through its sign; a GetY of
                    // 4 uploads as -4 when scaled and 4 otherwise.
                    float size = current.IsSizeScaled ? (-current.GetY()) : current.GetY();
                    
                    // A list of n points yields n-1 segments; a one-point item yields one vertex
                    // and no segment.
                    int last = current.GetItems().Count - 1;
                    
                    // Each iteration emits one segment starting at point u: one vertex into
                    // positions and one entry into every per-segment array, which keeps those
                    // arrays aligned by segment number.
                    for (int u = 0; u < last; u++)
                    {
                        if (positions != null)
                        {
                            Point22 vector = current.GetItems()[u];
                            
                            positions.Add(
                                          vector.X
                                         );
                            
                            positions.Add(
                                          vector.Y
                                         );
                            
                            // The third texel component is the item's GetX value, the same for all
                            // of its points.
                            positions.Add(
                                          current.GetX()
                                         );
                        }
                        
                        if (neighbors != null)
                        {
                            // Neighbor values are offsets relative to the segment's start vertex
                            // u. The previous value points at the vertex before u (-1), and the
                            // next value points at the vertex after the segment's end (+2). A zero
                            // points back at u itself and is used at open ends.
                            float previous;
                            
                            float next;
                            
                            if (u == 0)
                            {
                                // In a closed list the last point repeats the first, so the point
                                // before vertex 0 is at index Count-2. With 5 points P0..P4 where
                                // P4 equals P0, u=0 gets previous 3, which is P3.
                                if (closed)
                                {
                                    previous = current.GetItems().Count - 2;
                                }
                                else
                                {
                                    previous = 0;
                                }
                            }
                            else
                            {
                                previous = -1;
                            }
                            
                            if (u + 1 == last)
                            {
                                // The last segment of a closed list starts at Count-2, and the
                                // point after its end is P1, so the offset is 1-(Count-2), which
                                // is -(Count-3). With 5 points, u=3 gets next -2, which is P1.
                                if (closed)
                                {
                                    next = -((float)(current.GetItems().Count - 3));
                                }
                                else
                                {
                                    next = 0;
                                }
                            }
                            else
                            {
                                next = 2f;
                            }
                            
                            neighbors.Add(
                                          previous
                                         );
                            
                            neighbors.Add(
                                          next
                                         );
                        }
                        
                        if (colors != null)
                        {
                            colors.Add(
                                       current.Color.Red
                                      );
                            
                            colors.Add(
                                       current.Color.Green
                                      );
                            
                            colors.Add(
                                       current.Color.Blue
                                      );
                        }
                        
                        // This is the segment's start position in texture vertex order, which
                        // differs from the segment number. Items of 3 and 4 points give indices 0,
                        // 1, 3, 4, 5, because each item's last point takes a vertex without
                        // starting a segment.
                        indices?.Add(
                                     vertexIndex
                                    );
                        
                        sizes?.Add(
                                   size
                                  );
                        
                        flags?.Add(
                                   flag
                                  );
                        
                        segments++;
                        
                        vertexIndex += 1f;
                    }
                    
                    // The last point is stored as a vertex so the final segment has an end, which
                    // is why vertexIndex grows by one more below.
                    if (positions != null)
                    {
                        Point22 lastVector = current.GetItems()[last];
                        
                        positions.Add(
                                      lastVector.X
                                     );
                        
                        positions.Add(
                                      lastVector.Y
                                     );
                        
                        positions.Add(
                                      current.GetX()
                                     );
                    }
                    
                    vertexIndex += 1f;
                }
            }
            
            vertexCount = (int)vertexIndex;
            
            segmentCount = segments;
            
            if (indices != null)
            {
                float[] array = indices.ToArray();
                
                GlApi.BindBuffer(
                                 BufferTarget.ArrayBuffer,
                                 
                                 indexBuffer
                                );
                
                // Sizes are in bytes: four per float here and in the neighbor and size buffers,
                // and one per entry for colors and flags. Each upload leaves its buffer bound to
                // the array target.
                GlApi.BufferData(
                                 BufferTarget.ArrayBuffer,
                                 
                                 array.Length * 4,
                                 
                                 array,
                                 
                                 BufferUsage.StaticDraw
                                );
            }
            
            if (neighbors != null)
            {
                float[] neighborArray = neighbors.ToArray();
                
                GlApi.BindBuffer(
                                 BufferTarget.ArrayBuffer,
                                 
                                 neighborBuffer
                                );
                
                GlApi.BufferData(
                                 BufferTarget.ArrayBuffer,
                                 
                                 neighborArray.Length * 4,
                                 
                                 neighborArray,
                                 
                                 BufferUsage.StaticDraw
                                );
            }
            
            if (colors != null)
            {
                byte[] colorArray = colors.ToArray();
                
                GlApi.BindBuffer(
                                 BufferTarget.ArrayBuffer,
                                 
                                 colorBuffer
                                );
                
                GlApi.BufferData(
                                 BufferTarget.ArrayBuffer,
                                 
                                 colorArray.Length,
                                 
                                 colorArray,
                                 
                                 BufferUsage.StaticDraw
                                );
            }
            
            if (sizes != null)
            {
                float[] sizeArray = sizes.ToArray();
                
                GlApi.BindBuffer(
                                 BufferTarget.ArrayBuffer,
                                 
                                 sizeBuffer
                                );
                
                GlApi.BufferData(
                                 BufferTarget.ArrayBuffer,
                                 
                                 sizeArray.Length * 4,
                                 
                                 sizeArray,
                                 
                                 BufferUsage.StaticDraw
                                );
            }
            
            if (flags != null)
            {
                byte[] flagArray = flags.ToArray();
                
                GlApi.BindBuffer(
                                 BufferTarget.ArrayBuffer,
                                 
                                 flagBuffer
                                );
                
                GlApi.BufferData(
                                 BufferTarget.ArrayBuffer,
                                 
                                 flagArray.Length,
                                 
                                 flagArray,
                                 
                                 BufferUsage.StaticDraw
                                );
            }
            
            if (positions != null)
            {
                // Positions are laid out 1024 vertices per texture row, and the array is
                // zero-padded to whole rows. For example, 2500 vertices need 3 rows, giving 9216
                // floats of which 7500 are filled. With no visible vertices, rows is 0 and a
                // zero-height texture is uploaded.
                int rows = (int)System.Math.Ceiling(
                                                    (double)(vertexIndex / 1024f)
                                                   );
                
                float[] positionArray = new float[1024 * rows * 3];
                
                positions.CopyTo(
                                 positionArray
                                );
                
                GlApi.BindTexture(
                                  TextureTarget.Texture2D,
                                  
                                  texture
                                 );
                
                // Each texel holds one vertex as three 32-bit floats (x, y, GetX), so vertex i
                // sits at column i mod 1024 and row i / 1024. The texture is left bound
                // afterwards.
                GlApi.TexImage2D(
                                 TextureTarget.Texture2D,
                                 
                                 0,
                                 
                                 InternalFormat.Rgb32f,
                                 
                                 1024,
                                 
                                 rows,
                                 
                                 0,
                                 
                                 PixelFormat2.Rgb,
                                 
                                 PixelType.Float,
                                 
                                 positionArray
                                );
            }
            
            // Cleared only after every upload; if an exception escapes mid-rebuild, the flags stay
            // set and the next getter tries again.
            positionsDirty = false;
            
            colorsDirty = false;
            
            sizesDirty = false;
            
            flagsDirty = false;
        }
    }
    
    
    /// <summary>
    /// Used when the point layout may change (add, remove, visibility), where every per-segment
    /// array must be rebuilt so its length keeps matching the segment count.
    /// </summary>
    private void Invalidate()
    {
        positionsDirty = true;
        
        colorsDirty = true;
        
        sizesDirty = true;
        
        flagsDirty = true;
    }
    
    
    private void OnVisibilityChanged(bool visible)
    {
        Invalidate();
    }
    
    
    /// <summary>
    /// The new value is ignored; only the flag buffer is rebuilt on the next getter call.
    /// </summary>
    private void OnFlagChanged(bool value)
    {
        flagsDirty = true;
    }
}
