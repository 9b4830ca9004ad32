/*
 * Draws instanced markers through OpenGL, grouping renderers into batches keyed by the object each
 * renderer returns from GetBounds. Refresh must run first: it creates the buffers and gets two
 * program handles and a uniform location, all of which EndDrag uses. EndDrag uploads each
 * non-empty batch's shared mesh, then issues up to two instanced draws per batch: one for
 * color-mapped markers and one for solid-colored markers. Afterwards it resets the vertex
 * attribute state it changed. Add and Remove keep the batches current, and CancelDrag drops all of
 * them.
 */
using System;
using System.Collections.Generic;

internal sealed class UpdateViewModel : IDragHandler, UpdateModel
{
    private readonly IVersionComparer _programLoader;
    /// <summary>
    /// Renderers that return the same key from GetBounds share one batch, and their mesh data is
    /// drawn together.
    /// </summary>
    private readonly IDictionary<MeshDataBase, IRenderBatch> _entityRenderers;

    /// <summary>
    /// Buffer and program fields hold GL names and stay zero until Refresh has run.
    /// </summary>
    private int _vertexPositionsBuffer;
    private int _vertexColorsBuffer;
    private int _indicesBuffer;

    private int _markerDataBuffer;
    private int _instanceTransformsBuffer;
    private int _instanceColorsBuffer;
    private int _colorMapProgram;
    private int _solidColorProgram;
    private int _colorMapLocation;

    public UpdateViewModel( IVersionComparer programLoader )
    {
        _programLoader = programLoader;
        _entityRenderers = new Dictionary<MeshDataBase, IRenderBatch>();
    }

    void UpdateModel.Refresh()
    {
        _vertexPositionsBuffer = GlApi.GenBuffer();
        _vertexColorsBuffer = GlApi.GenBuffer();
        _markerDataBuffer = GlApi.GenBuffer();
        _indicesBuffer = GlApi.GenBuffer();
        _instanceTransformsBuffer = GlApi.GenBuffer();
        _instanceColorsBuffer = GlApi.GenBuffer();

        _solidColorProgram = _programLoader.CompareVersions( StringResolver.ResolveString( -1973129622 ), StringResolver.ResolveString( -1973129705 ), null );
        _colorMapProgram = _programLoader.CompareVersions( StringResolver.ResolveString( -1973129666 ), StringResolver.ResolveString( -1973129249 ), null );
        _colorMapLocation = GlApi.GetUniformLocation( _colorMapProgram, StringResolver.ResolveString( -1973129222 ) );
        ErrorGuard.ThrowIfFailed( StringResolver.ResolveString( -1973129323 ) );
    }

    void IDragHandler.AddDragListener( ShapeRenderer renderer )
    {
        // The first renderer seen for a key creates that key's batch; later renderers with the
        // same key join the existing batch.
        if( !_entityRenderers.ContainsKey( renderer.GetBounds() ) )
        {
            _entityRenderers.Add( renderer.GetBounds(), new RenderDataSource( renderer.GetBounds() ) );
        }

        _entityRenderers[renderer.GetBounds()].AddDragListener( renderer );
    }

    void IDragHandler.RemoveDragListener( ShapeRenderer renderer )
    {
        // The dictionary indexer throws KeyNotFoundException if no renderer with this key was ever
        // added.
        _entityRenderers[renderer.GetBounds()].RemoveDragListener( renderer );
    }

    void IDragHandler.EndDrag()
    {
        // Attribute slots: 0 is vertex position, 1 is vertex color, 2 to 5 are the four four-float
        // parts of one per-instance 4x4 transform, and 6 is marker data in the mapped pass or
        // instance color in the colored pass.
        GlApi.EnableVertexAttribArray( 0 );
        GlApi.EnableVertexAttribArray( 1 );
        GlApi.EnableVertexAttribArray( 2 );
        GlApi.EnableVertexAttribArray( 3 );
        GlApi.EnableVertexAttribArray( 4 );
        GlApi.EnableVertexAttribArray( 5 );
        GlApi.EnableVertexAttribArray( 6 );

        foreach( var batch in _entityRenderers.Values )
        {
            // Batches with a count of zero or less are skipped, so no buffers are uploaded for
            // them.
            if( batch.GetCount() <= 0 )
                continue;

            uint[] indices = batch.GetIndices();
            GlApi.BindBuffer( BufferTarget.ElementArrayBuffer, _indicesBuffer );
            // The index buffer stays bound to the element array target, and both instanced draws
            // below read from it.
            GlApi.BufferData( BufferTarget.ElementArrayBuffer, indices.Length * sizeof( uint ), indices, BufferUsage.StaticDraw );

            float[] positions = batch.GetPositions();
            GlApi.BindBuffer( BufferTarget.ArrayBuffer, _vertexPositionsBuffer );
            GlApi.BufferData( BufferTarget.ArrayBuffer, positions.Length * sizeof( float ), positions, BufferUsage.StaticDraw );
            // Three tightly packed floats per vertex; for example, 4 vertices need 12 floats.
            GlApi.VertexAttribPointer( 0, 3, GlDataType.Float, false, 0, 0 );

            float[] colors = batch.GetColors();
            GlApi.BindBuffer( BufferTarget.ArrayBuffer, _vertexColorsBuffer );
            GlApi.BufferData( BufferTarget.ArrayBuffer, colors.Length * sizeof( float ), colors, BufferUsage.StaticDraw );
            GlApi.VertexAttribPointer( 1, 3, GlDataType.Float, false, 0, 0 );

            int mappedCount = batch.GetMarkerCount( MarkerKind.ColorMapped );
            if( mappedCount > 0 )
            {
                GlApi.UseProgram( _colorMapProgram );

                float[] colorMap = batch.GetColorMap();
                // The color map is sent as vec4 entries, so the count is the float count divided
                // by 4; for example, 32 floats give 8 entries.
                GlApi.Uniform4( _colorMapLocation, colorMap.Length / 4, colorMap );

                float[] transforms = batch.GetMarkerTransforms( MarkerKind.ColorMapped );
                // vectorSize is a byte offset of 16, which is four floats. The stride of 64 bytes
                // covers one 4x4 float matrix per instance, so attributes 2 to 5 read at offsets
                // 0, 16, 32 and 48. A divisor of 1 advances them once per instance.
                int vectorSize = 16;
                int stride = 4 * vectorSize;
                GlApi.BindBuffer( BufferTarget.ArrayBuffer, _instanceTransformsBuffer );
                GlApi.BufferData( BufferTarget.ArrayBuffer, transforms.Length * sizeof( float ), transforms, BufferUsage.StaticDraw );
                GlApi.VertexAttribPointer( 2, 4, GlDataType.Float, false, stride, 0 );
                GlApi.VertexAttribPointer( 3, 4, GlDataType.Float, false, stride, vectorSize );
                GlApi.VertexAttribPointer( 4, 4, GlDataType.Float, false, stride, vectorSize * 2 );
                GlApi.VertexAttribPointer( 5, 4, GlDataType.Float, false, stride, vectorSize * 3 );
                GlApi.VertexAttribDivisor( 2, 1 );
                GlApi.VertexAttribDivisor( 3, 1 );
                GlApi.VertexAttribDivisor( 4, 1 );
                GlApi.VertexAttribDivisor( 5, 1 );

                float[] markerDataArray = batch.GetMarkerData();
                GlApi.BindBuffer( BufferTarget.ArrayBuffer, _markerDataBuffer );
                GlApi.BufferData( BufferTarget.ArrayBuffer, markerDataArray.Length * sizeof( float ), markerDataArray, BufferUsage.StaticDraw );
                // Attribute 6 has divisor zero at this point, because it starts at zero and the
                // colored pass resets it. One float is therefore read per vertex here, not per
                // instance.
                GlApi.VertexAttribPointer( 6, 1, GlDataType.Float, false, 0, 0 );

                GlApi.DrawElementsInstanced( GlPrimitiveMode.Triangles, indices.Length, DrawElementsType.UnsignedInt, IntPtr.Zero, mappedCount );
            }

            int coloredCount = batch.GetMarkerCount( MarkerKind.Colored );
            if( coloredCount > 0 )
            {
                GlApi.UseProgram( _solidColorProgram );

                // The colored pass reuses the same transform buffer, replacing the color-mapped
                // transforms just drawn.
                float[] transforms = batch.GetMarkerTransforms( MarkerKind.Colored );
                int vectorSize = 16;
                int stride = 4 * vectorSize;
                GlApi.BindBuffer( BufferTarget.ArrayBuffer, _instanceTransformsBuffer );
                GlApi.BufferData( BufferTarget.ArrayBuffer, transforms.Length * sizeof( float ), transforms, BufferUsage.StaticDraw );
                GlApi.VertexAttribPointer( 2, 4, GlDataType.Float, false, stride, 0 );
                GlApi.VertexAttribPointer( 3, 4, GlDataType.Float, false, stride, vectorSize );
                GlApi.VertexAttribPointer( 4, 4, GlDataType.Float, false, stride, vectorSize * 2 );
                GlApi.VertexAttribPointer( 5, 4, GlDataType.Float, false, stride, vectorSize * 3 );
                GlApi.VertexAttribDivisor( 2, 1 );
                GlApi.VertexAttribDivisor( 3, 1 );
                GlApi.VertexAttribDivisor( 4, 1 );
                GlApi.VertexAttribDivisor( 5, 1 );

                byte[] markerColors = batch.GetMarkerColors();
                GlApi.BindBuffer( BufferTarget.ArrayBuffer, _instanceColorsBuffer );
                // The length of the byte array is already its size in bytes. Four unsigned bytes
                // per instance are normalized to 0..1, so 255 reads as 1.0.
                GlApi.BufferData( BufferTarget.ArrayBuffer, markerColors.Length, markerColors, BufferUsage.StaticDraw );
                GlApi.VertexAttribPointer( 6, 4, GlDataType.UnsignedByte, true, 0, 0 );
                GlApi.VertexAttribDivisor( 6, 1 );

                GlApi.DrawElementsInstanced( GlPrimitiveMode.Triangles, indices.Length, DrawElementsType.UnsignedInt, IntPtr.Zero, coloredCount );

                // The divisor is reset so the next batch's color-mapped pass reads attribute 6 per
                // vertex again.
                GlApi.VertexAttribDivisor( 6, 0 );
            }
        }

        // The transform divisors are reset only after all batches, so later draws that use these
        // slots are not instanced.
        GlApi.VertexAttribDivisor( 2, 0 );
        GlApi.VertexAttribDivisor( 3, 0 );
        GlApi.VertexAttribDivisor( 4, 0 );
        GlApi.VertexAttribDivisor( 5, 0 );

        GlApi.DisableVertexAttribArray( 0 );
        GlApi.DisableVertexAttribArray( 1 );
        GlApi.DisableVertexAttribArray( 2 );
        GlApi.DisableVertexAttribArray( 3 );
        GlApi.DisableVertexAttribArray( 4 );
        GlApi.DisableVertexAttribArray( 5 );
        GlApi.DisableVertexAttribArray( 6 );
    }

    void IDragHandler.CancelDrag()
    {
        // Only the batches are dropped; the buffers, programs and uniform location from Refresh
        // are kept for the next drawing pass.
        _entityRenderers.Clear();
    }
}
