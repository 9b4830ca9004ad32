using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Holds viewing-angle and filter settings; SetVariables keeps the cached cosines and scale factor
/// in step with the angles.
/// </summary>
internal sealed class TrackingSettings
{
    bool enabled;
    bool valid;
    bool paused;
    bool centered;
    bool inverted;
    bool isDefault = true;
    bool visible;
    bool locked;

    Func<IScalarSettings, double, bool> distanceFilter;
    int mode;

    double primaryAngle;
    double secondaryAngle;
    double threshold = -1;

    internal bool hasThreshold;
    internal bool isReady = true;
    internal bool isFrozen;
    internal double cosPrimary, cosSecondary, scaleFactor;

    static bool debugMode;

    /// <summary>
    /// With validate false the angles stay at zero and the cached values are left unset until a
    /// setter runs.
    /// </summary>
    public TrackingSettings(bool validate = false, double angle = 20)
    {
        if (validate)
        {
            valid = true;
            primaryAngle = angle;
            SetVariables();
        }
    }

    /// <summary>
    /// Clamps out-of-range angles to zero and marks the settings invalid, then rebuilds the cached
    /// values from whatever angles remain.
    /// </summary>
    void SetVariables()
    {
        valid = true;
        if (primaryAngle < 0 || primaryAngle > 60)
        {
            primaryAngle = 0;
            valid = false;
            MessageLog.GetInstance().WriteWithContext(StringResolver.ResolveString(-1973029041), StringResolver.ResolveString(-1973029007));
        }
        // A secondary angle of zero means unused, so only a nonzero value is checked against 60 to
        // 180 degrees.
        if (secondaryAngle != 0)
        {
            if (secondaryAngle < 60 || secondaryAngle > 180)
            {
                secondaryAngle = 0;
                valid = false;
                MessageLog.GetInstance().WriteWithContext(StringResolver.ResolveString(-1973029107), StringResolver.ResolveString(-1973029007));
            }
        }

        // Readiness is recomputed here only; SetEnabled and SetCentered do not refresh it.
        isReady = enabled || valid || centered;

        cosPrimary = Math.Cos(primaryAngle * Math.PI / 180);
        cosSecondary = Math.Cos(secondaryAngle * Math.PI / 180);

        // A zero primary angle gives a cosine of 1, where the square root would divide by zero.
        if (cosPrimary == 1) scaleFactor = 0;
        else scaleFactor = (0.4750) * Math.Sqrt((1 + cosPrimary) / (1 - cosPrimary));

        // Stored squared after the scale factor is taken, so readers of cosPrimary get cos², e.g.
        // 0.25 at 60 degrees.
        cosPrimary *= cosPrimary;
    }

    public static bool GetDebugMode()
    {
        return debugMode;
    }

    public static void SetDebugMode(bool b)
    {
        debugMode = b;
    }
    //-------------------------------------------------------------

    public bool GetValid()
    {
        return valid;
    }

    public void SetValid(bool b)
    {
        valid = b;
        if (valid) SetVariables();
    }

    public double GetPrimaryAngle()
    {
        return primaryAngle;
    }

    public void SetPrimaryAngle(double value)
    {
        primaryAngle = value;
        SetVariables();
    }

    public double GetSecondaryAngle()
    {
        return secondaryAngle;
    }

    public void SetSecondaryAngle(double value)
    {
        secondaryAngle = value;
        SetVariables();
    }

    public double GetThreshold()
    {
        return threshold;
    }

    /// <summary>
    /// Any value of zero or below, including the default -1, counts as no threshold.
    /// </summary>
    public void SetThreshold(double value)
    {
        threshold = value;
        hasThreshold = (value > 0);
    }

    public bool GetPaused()
    {
        return paused;
    }

    public void SetPaused(bool value)
    {
        paused = value;
    }

    public bool GetEnabled()
    {
        return enabled;
    }

    public void SetEnabled(bool value)
    {
        enabled = value;
    }

    public Func<IScalarSettings, double, bool> GetDistanceFilter()
    {
        return distanceFilter;
    }

    public void SetDistanceFilter(Func<IScalarSettings, double, bool> value)
    {
        distanceFilter = value;
    }

    public bool GetCentered()
    {
        return centered;
    }

    public void SetCentered(bool value)
    {
        centered = value;
    }

    public bool GetLocked()
    {
        return locked;
    }

    public void SetLocked(bool value)
    {
        locked = value;
    }

    public int GetMode()
    {
        return mode;
    }

    public void SetMode(int value)
    {
        mode = value;
        // Values outside 0 to 2 fall back to mode 0.
        if (mode < 0 || mode > 2) mode = 0;
    }

    public bool GetDefault()
    {
        return isDefault;
    }

    public void SetDefault(bool value)
    {
        isDefault = value;
    }

    public bool GetVisible()
    {
        return visible;
    }

    public void SetVisible(bool value)
    {
        visible = value;
    }

    public bool GetInverted()
    {
        return inverted;
    }

    public void SetInverted(bool value)
    {
        inverted = value;
    }
}

/// <summary>
/// Packs eight 32x32 RGBA face images into one OpenGL 2D array texture, one layer per colour key.
/// </summary>
internal sealed class SkyboxTexture : IGridCellInfo, IResettable4
{
    /// <summary>
    /// One layer is 32 * 32 pixels * 4 bytes = 4096 bytes.
    /// </summary>
    const int LayerSize = 4096;

    readonly IImageLoader imageLoader;
    readonly Dictionary<ColorValue, byte> layers;
    int textureHandle;

    public SkyboxTexture(IImageLoader imageLoader)
    {
        this.imageLoader = imageLoader;
        layers = new Dictionary<ColorValue, byte>();
        layers.Add(ColorValue.White, 0);
        layers.Add(ColorValue.Black, 1);
        layers.Add(ColorValue.Green, 2);
        layers.Add(ColorValue.Red, 3);
        layers.Add(ColorValue.Blue, 4);
        layers.Add(ColorValue.Yellow, 5);
        layers.Add(ColorValue.Cyan, 6);
        layers.Add(ColorValue.Magenta, 7);
    }

    int IGridCellInfo.GetRowIndex() => 32;

    int IGridCellInfo.GetColumnIndex() => 32;

    int IGridCellInfo.GetRowSpan() => layers.Count;

    int IGridCellInfo.GetColumnSpan() => textureHandle;

    /// <summary>
    /// Colours without a layer map to layer 0.
    /// </summary>
    byte IGridCellInfo.GetCellStyle(ColorValue a)
    {
        if (layers.ContainsKey(a))
            return layers[a];

        return 0;
    }

    /// <summary>
    /// The texture must be bound before parameters and image data are set, as those calls act on
    /// the bound texture.
    /// </summary>
    void IResettable4.Reset()
    {
        textureHandle = GlApi.GenTexture();
        GlApi.BindTexture(TextureTarget.Texture2DArray, textureHandle);

        var data_pointer = LoadLayers();

        int linear = 9729;
        GlApi.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureMagFilter, ref linear);
        GlApi.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureMinFilter, ref linear);
        int maxLevel = 4;
        GlApi.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureMaxLevel, ref maxLevel);
        int clampToEdge = 33071;
        GlApi.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureWrapS, ref clampToEdge);
        GlApi.TexParameter(TextureTarget.Texture2DArray, TextureParameterName.TextureWrapT, ref clampToEdge);

        // Layer count comes from the dictionary, so it must match the eight images packed by
        // LoadLayers.
        GlApi.TexImage3D<byte>(TextureTarget.Texture2DArray, 0, InternalFormat.Rgba8, 32, 32, layers.Count, 0, PixelFormat2.Rgba, PixelType.UnsignedByte, data_pointer);
        // Mipmaps are built after the base level is uploaded; the max level of 4 covers 32 down to
        // 2 pixels.
        GlApi.GenerateMipmap(GlTextureTarget.Texture2DArray);
        ErrorGuard.ThrowIfFailed(StringResolver.ResolveString(-1973130165));
    }

    private byte[] LoadLayers()
    {
        var resourceIds = new[]
        {
            -1973130238, -1973130209, -1973130185, -1973129791,
            -1973129768, -1973129742, -1973129846, -1973129823
        };

        var images = new List<byte[]>();
        foreach (var id in resourceIds)
            images.Add(ReadResource(StringResolver.ResolveString(id)));

        // Sized for exactly eight layers; a ninth resource would overflow the buffer.
        var data_pointer = new byte[8 * LayerSize];
        for (int layer = 0; layer < images.Count; ++layer)
            images[layer].CopyTo(data_pointer, layer * LayerSize);

        return data_pointer;
    }

    private byte[] ReadResource(string uri)
    {
        var resourceURI = StringResolver.ResolveString(-1973129794) + uri;
        var buffer = new byte[32 * 32 * 4];

        using (Stream resource = DorveTo.Core.Common.Facade.ResourceFacade.ReadEmbeddedResourceAsStream(resourceURI))
        {
            var bitmap = imageLoader.Load(resource, 32, 32);
            var counter = 0;

            for (int j = 0; j < bitmap.Width; ++j)
            {
                for (int k = 0; k < bitmap.Height; ++k)
                {
                    // The outer loop runs over width and GetPixel takes the inner index first, so
                    // the fill order depends on the image being square.
                    var pixel = bitmap.GetPixel(k, j);

                    buffer[counter] = pixel.Red;
                    buffer[counter + 1] = pixel.Green;
                    buffer[counter + 2] = pixel.Blue;
                    buffer[counter + 3] = pixel.Alpha;
                    counter += 4;
                }
            }
        }
        return buffer;
    }
}
