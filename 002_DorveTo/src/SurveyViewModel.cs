/*
 * Renders a sky cube textured from embedded images. IRefreshable3.Refresh creates the vertex
 * buffer, the cube map texture and the program handle and keeps them in fields;
 * IRefreshable5.Refresh draws with those handles, so setup has to run before any draw, since the
 * fields start at zero. CreateCubeMapTexture loads three images through LoadFace, which turns each
 * into packed RGBA bytes.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Facade;

/// <summary>
///     Draws a cube-mapped sky box behind the scene.
/// </summary>
internal sealed partial class SurveyViewModel : IRefreshable5, IRefreshable3
{
    private readonly IImageLoader _imageLoader;
    private readonly IVersionComparer _versionComparer;
    /// <summary>
    /// GL handles, zero until IRefreshable3.Refresh runs.
    /// </summary>
    private int _vertexBuffer;
    private int _program;
    private int _texture;

    public SurveyViewModel(IImageLoader imageLoader, IVersionComparer versionComparer)
    {
        _imageLoader = imageLoader;
        _versionComparer = versionComparer;
    }

    void IRefreshable3.Refresh()
    {
        _vertexBuffer = GlApi.GenBuffer();
        var vertices = GetCubeVertices();
        GlApi.BindBuffer(BufferTarget.ArrayBuffer, _vertexBuffer);
        // 432 bytes is the 108 floats from GetCubeVertices times 4 bytes each: 36 vertices of 3
        // coordinates.
        GlApi.BufferData(BufferTarget.ArrayBuffer, 432, vertices, BufferUsage.StaticDraw);

        _texture = CreateCubeMapTexture();
        GlApi.ActiveTexture(TextureUnit.Texture0);
        GlApi.BindTexture(TextureTarget.TextureCubeMap, _texture);

        // The program handle is the integer this call returns; the draw binds it with UseProgram.
        _program = _versionComparer.CompareVersions(
            StringResolver.ResolveString(-1973135193),
            StringResolver.ResolveString(-1973135296),
            null
        );
        ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973135253));
    }

    void IRefreshable5.Refresh()
    {
        // Depth writes are off while drawing the cube, so it leaves the depth buffer untouched,
        // and are turned back on afterwards for the rest of the scene.
        GlApi.DepthMask(false);
        GlApi.UseProgram(_program);
        GlApi.EnableVertexAttribArray(0);
        GlApi.BindBuffer(BufferTarget.ArrayBuffer, _vertexBuffer);
        // Attribute 0 reads 3 floats per vertex with stride 0, matching the packed layout of
        // GetCubeVertices.
        GlApi.VertexAttribPointer(0, 3, GlDataType.Float, false, 0, IntPtr.Zero);
        GlApi.ActiveTexture(TextureUnit.Texture0);
        GlApi.BindTexture(TextureTarget.TextureCubeMap, _texture);
        // 36 vertices make the 12 triangles of the cube.
        GlApi.DrawArrays(GlPrimitiveMode.Triangles, 0, 36);
        GlApi.DisableVertexAttribArray(0);
        GlApi.DepthMask(true);
        ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973135324));
    }

    private int CreateCubeMapTexture()
    {
        GlApi.ActiveTexture(TextureUnit.Texture0);
        var texture = GlApi.GenTexture();
        GlApi.BindTexture(TextureTarget.TextureCubeMap, texture);

        var internalFormat = InternalFormat.Rgba;
        var pixelFormat = PixelFormat2.Rgba;
        var pixelType = PixelType.UnsignedByte;

        // One side image fills all four faces around the vertical axis; the top and bottom faces
        // get their own images.
        var side = LoadFace(StringResolver.ResolveString(-1973134912));
        // Width and height are both the returned size, which is why LoadFace keeps faces square.
        GlApi.TexImage2D(TextureTarget.TextureCubeMapNegativeX, 0, internalFormat, side.Item1, side.Item1, 0, pixelFormat, pixelType, side.Item2);
        GlApi.TexImage2D(TextureTarget.TextureCubeMapPositiveX, 0, internalFormat, side.Item1, side.Item1, 0, pixelFormat, pixelType, side.Item2);
        GlApi.TexImage2D(TextureTarget.TextureCubeMapNegativeZ, 0, internalFormat, side.Item1, side.Item1, 0, pixelFormat, pixelType, side.Item2);
        GlApi.TexImage2D(TextureTarget.TextureCubeMapPositiveZ, 0, internalFormat, side.Item1, side.Item1, 0, pixelFormat, pixelType, side.Item2);

        var top = LoadFace(StringResolver.ResolveString(-1973135097));
        GlApi.TexImage2D(TextureTarget.TextureCubeMapPositiveY, 0, internalFormat, top.Item1, top.Item1, 0, pixelFormat, pixelType, top.Item2);

        var bottom = LoadFace(StringResolver.ResolveString(-1973135065));
        GlApi.TexImage2D(TextureTarget.TextureCubeMapNegativeY, 0, internalFormat, bottom.Item1, bottom.Item1, 0, pixelFormat, pixelType, bottom.Item2);

        var magFilter = 9729;
        var minFilter = 9729;
        var wrap = 33071;
        GlApi.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureMagFilter, ref magFilter);
        GlApi.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureMinFilter, ref minFilter);
        GlApi.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureWrapR, ref wrap);
        GlApi.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureWrapS, ref wrap);
        GlApi.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureWrapT, ref wrap);

        return texture;
    }

    private Tuple<int, byte[]> LoadFace(string resourceName)
    {
        using (var stream = ResourceFacade.ReadEmbeddedResourceAsStream(resourceName))
        {
            var bitmap = _imageLoader.Load(stream);
            var size = bitmap.Height;

            // Faces that are not square or exceed 256 on a side are reloaded at 256 by 256; the
            // stream is rewound first because the first load has read it. A 512 by 512 image thus
            // yields size 256 and 262,144 bytes.
            if (bitmap.Width != bitmap.Height || bitmap.Width > 256 || bitmap.Height > 256)
            {
                stream.Position = 0;
                bitmap = _imageLoader.Load(stream, 256, 256);
                size = 256;
            }

            var data = new byte[size * size * 4];
            for (var y = 0; y < bitmap.Height; y++)
            {
                for (var x = 0; x < bitmap.Width; x++)
                {
                    var color = bitmap.GetPixel(x, y);
                    // Row-major RGBA: with width 128, pixel (2, 1) starts at 4 × (128 + 2) = 520.
                    var index = 4 * (y * bitmap.Width + x);
                    data[index] = color.Red;
                    data[index + 1] = color.Green;
                    data[index + 2] = color.Blue;
                    data[index + 3] = color.Alpha;
                }
            }

            return new Tuple<int, byte[]>(size, data);
        }
    }

    /// <summary>
    /// The sky cube around the camera: six faces of two triangles each, corners at -1 and 1.
    /// </summary>
    private static float[] GetCubeVertices()
    {
        // Capacity 108 is 6 faces × 6 vertices × 3 floats.
        var vertices = new List<float>(108);
        // Each face: the axis it is normal to, its sign, and the two axes that span it.
        for (var axis = 0; axis < 3; axis++)
        {
            for (var sign = -1; sign <= 1; sign += 2)
            {
                // The spanning axes follow cyclically: axis 0 gives u = 1, v = 2; axis 1 gives u =
                // 2, v = 0; axis 2 gives u = 0, v = 1.
                int u = (axis + 1) % 3, v = (axis + 2) % 3;
                // Two triangles, (-1,-1)(1,-1)(1,1) and (1,1)(-1,1)(-1,-1), sharing the diagonal
                // from (-1,-1) to (1,1).
                float[][] corners = { new[] { -1f, -1f }, new[] { 1f, -1f }, new[] { 1f, 1f }, new[] { 1f, 1f }, new[] { -1f, 1f }, new[] { -1f, -1f } };
                foreach (var corner in corners)
                {
                    var point = new float[3];
                    point[axis] = sign;
                    point[u] = corner[0];
                    point[v] = corner[1];
                    vertices.AddRange(point);
                }
            }
        }
        return vertices.ToArray();
    }
}
