/*
 * Several standalone types live here: an immutable record of sample statistics read through
 * getters, a settings store that keeps string values in a JSON file and converts typed values with
 * Newtonsoft.Json, a serializable holder for two messages, a mutable rectangle value type with
 * containment and equality, and a visitor that maps item kinds to localized display names. The
 * settings store reads its file only on first use and writes the whole storage back after each
 * change. The rectangle does not reorder its corners, and its containment test works whichever way
 * round they are.
 */
using System;
using System.Diagnostics;
using System.IO;
using App.Views;
using DorveTo.Core.Resources;
using L10N = DorveTo.Core.Resources.L10N;

sealed class SampleStatistics
{
    readonly double minimum;
    readonly double maximum;
    readonly double average;
    readonly double total;
    readonly long sampleCount;
    readonly double tolerance;
    readonly double threshold;
    readonly double scale;
    readonly double offset;
    readonly long timestamp;

    /// <summary>
    /// The constructor stores the arguments as given and checks none of them, so nothing ensures
    /// minimum ≤ average ≤ maximum. Many parameters share a type, so swapping two at a call site
    /// still compiles.
    /// </summary>
    public SampleStatistics(double minimum, double maximum, double average, double total, long sampleCount,
        double tolerance, double threshold, double scale, double offset, long timestamp)
    {
        this.minimum = minimum;
        this.maximum = maximum;
        this.average = average;
        this.total = total;
        this.sampleCount = sampleCount;
        this.tolerance = tolerance;
        this.threshold = threshold;
        this.scale = scale;
        this.offset = offset;
        this.timestamp = timestamp;
    }

    #region Public methods

    public double GetMinimum() => minimum;
    public double GetMaximum() => maximum;
    public double GetAverage() => average;
    public double GetTotal() => total;
    public long GetSampleCount() => sampleCount;
    public double GetTolerance() => tolerance;
    public double GetThreshold() => threshold;
    public double GetScale() => scale;
    public double GetOffset() => offset;
    public long GetTimestamp() => timestamp;

    #endregion

}

sealed class JsonSettingsStore : ISettingsStore2
{
    /// <summary>
    /// Lazy defers reading the file until the first get, set, contains or remove. The static
    /// SettingsFilePath is already initialized by then, because static initializers run before any
    /// instance exists.
    /// </summary>
    readonly Lazy<SettingStorage> _settingsStorage = new Lazy<SettingStorage>(() => LoadStorage(SettingsFilePath));

    static readonly string SettingsFilePath = ResolveSettingsFilePath();

    #region Private properties

    private Lazy<SettingStorage> SettingsStorage => _settingsStorage;

    #endregion

    #region ISettingsStore2 implementation

    /// <summary>
    /// The key must exist, or SettingNotFoundException is thrown. The stored text is parsed as
    /// JSON: stored 42 gives int 42, and stored "abc" in quotes gives the string abc. Only
    /// JsonSerializationException is wrapped; other exceptions pass through unchanged.
    /// </summary>
    TSettingValue ISettingsStore2.GetValue<TSettingValue>(string key)
    {
        TSettingValue result = default;

        EnsureSettingExists(key);
        string settingValueStr = SettingsStorage.Value[key];
        try
        {
            TSettingValue settingValue =
                Newtonsoft.Json.JsonConvert.DeserializeObject<TSettingValue>(settingValueStr);
            result = settingValue;
        }
        catch (Newtonsoft.Json.JsonSerializationException e)
        {
            throw new InvalidOperationException(
                "Tried to read " + $"a setting with value type {typeof(TSettingValue)} which could not automatically be deserialized. " +
                $"The setting string was '{settingValueStr}', setting value raw key is '{key}'.", e);
        }

        return result;
    }

    /// <summary>
    /// The value is stored as JSON text, so the string abc is saved with its quotes. The raw string
    /// GetValue returns that quoted form.
    /// </summary>
    void ISettingsStore2.SetValue<TSettingValue>(string key, TSettingValue value)
    {
        string settingValueStr = Newtonsoft.Json.JsonConvert.SerializeObject(value);
        StoreSetting(key, settingValueStr);
    }

    /// <summary>
    /// Returns the stored text unchanged, including any JSON quoting added by the typed setter.
    /// </summary>
    string ISettingsStore2.GetValue(string key)
    {
        EnsureSettingExists(key);
        return SettingsStorage.Value[key];
    }

    /// <summary>
    /// Stores the text verbatim. A later typed GetValue must be able to parse it as JSON.
    /// </summary>
    void ISettingsStore2.SetValue(string key, string value)
    {
        StoreSetting(key, value);
    }

    bool ISettingsStore2.Contains(string key)
    {
        return SettingExists(key);
    }

    /// <summary>
    /// The file is rewritten whether or not the key was present.
    /// </summary>
    void ISettingsStore2.Remove(string key)
    {
        SettingsStorage.Value.Remove(key);
        SaveStorage();
    }

    #endregion

    #region Private methods

    #region Build-up methods

    static string GetSettingsDirectory()
    {
        return PathHelper.EnsureFolder(Path.Combine(AppPaths.GetCommonDataPath(), StringResolver.ResolveString(-1973039175)));
    }

    static string ResolveSettingsFilePath()
    {
        return Path.Combine(GetSettingsDirectory(), "scalar_settings.json");
    }

    /// <summary>
    /// Falls back to defaults when the file is missing, deserializes to null, or throws
    /// InvalidOperationException. Any other exception propagates out of the Lazy on first access.
    /// </summary>
    static SettingStorage LoadStorage(string filePath)
    {
        if (File.Exists(filePath))
        {
            try
            {
                SettingStorage storage = DorveTo.Core.Common.Toolkit.Serialization.SerializationFacade.JsonDeserializeFileToObject<SettingStorage>(SettingsFilePath);
                if (storage == null)
                    storage = SettingStorage.CreateDefault();
                return storage;
            }
            catch (InvalidOperationException)
            {
            }
        }

        return SettingStorage.CreateDefault();
    }
    #endregion

    /// <summary>
    /// Writes the entire storage on every save, not just the changed key.
    /// </summary>
    void SaveStorage()
    {
        DorveTo.Core.Common.Toolkit.Serialization.SerializationFacade.JsonSerializeObjectToFile<SettingStorage>(SettingsStorage.Value, SettingsFilePath);
    }

    void EnsureSettingExists(string key)
    {
        if (!SettingExists(key))
            throw new SettingNotFoundException(key, SettingsFilePath);
    }

    bool SettingExists(string key)
    {
        return SettingsStorage.Value.ContainsKey(key);
    }

    /// <summary>
    /// Skips the write when the key already holds exactly the same text. The comparison is on
    /// strings, so "1" and "1.0" count as different and both trigger a save.
    /// </summary>
    void StoreSetting(string key, string value)
    {
        if (SettingExists(key) && value == SettingsStorage.Value[key])
            return;

        SettingsStorage.Value[key] = value;
        SaveStorage();
    }
    #endregion
}

/// <summary>
/// The two fields are the serialized state. The message is read and written through methods, and
/// the warning through a property.
/// </summary>
[Serializable]
sealed class DiagnosticInfo
{
    string message;
    string warningMessage;

    public string GetMessage()
    {
        return message;
    }

    public void SetMessage(string value)
    {
        message = value;
    }

    public string WarningMessage
    {
        get
        {
            return warningMessage;
        }

        set
        {
            warningMessage = value;
        }
    }
}

/// <summary>
/// Public fields allow Min to exceed Max. Width and Height take absolute differences, so a reversed
/// box still reports positive size.
/// </summary>
struct BoundingBox : IEquatable<BoundingBox>
{
    public double MinX;
    public double MaxX;
    public double MinY;
    public double MaxY;

    /// <summary>
    /// a becomes the Min corner and b the Max corner, with no reordering.
    /// </summary>
    public BoundingBox(Vector22 a, Vector22 b)
    {
        MinX = a.X;
        MinY = a.Y;
        MaxX = b.X;
        MaxY = b.Y;
    }

    public BoundingBox(double minX, double minY, double maxX, double maxY)
    {
        MinX = minX;
        MinY = minY;
        MaxX = maxX;
        MaxY = maxY;
    }

    /// <summary>
    /// Read once when the type initializes, so later changes to the current culture do not affect
    /// ToString.
    /// </summary>
    private static string SeparatorStr = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;

    /// <summary>
    /// The first argument is y1. For (1, 2, 3, 4) this gives MinX 2, MinY 1, MaxX 3, MaxY 4.
    /// </summary>
    public static BoundingBox FromSwappedXY(double y1, double x1, double x2, double y2)
    {
        BoundingBox result = new BoundingBox(x1, y1, x2, y2);

        return result;
    }

    /// <summary>
    /// A negative size yields Max below Min. For example x 5 with w -2 gives MinX 5 and MaxX 3.
    /// </summary>
    public static BoundingBox FromOriginAndSize(double x, double y, double w, double h)
    {
        BoundingBox result = new BoundingBox(x, y, x + w, y + h);

        return result;
    }

    public static BoundingBox FromPoints(Vector22 d, Vector22 e)
    {
        BoundingBox result = new BoundingBox(d, e);
        return result;
    }

    #region Public members

    public double Width => Math.Abs(MaxX - MinX);

    public double Height => Math.Abs(MaxY - MinY);

    #region Public methods

    public bool Contains(Vector22 point)
    {
        var result = Contains(point, true);

        return result;
    }

    /// <summary>
    /// Each axis is tested as the interval between its two values in either order, closed when
    /// inclusive and open otherwise. The ternary picks the comparison pair from the corner order
    /// and the mode, and the point is inside when exactly one comparison holds. With MinX 1 and
    /// MaxX 5 and X 5, inclusive tests X&gt;=1 (true) against X&gt;5 (false); they differ, so X is
    /// inside. Exclusive tests X&gt;1 (true) against X&gt;=5 (true); they are equal, so X is
    /// outside.
    /// </summary>
    public bool Contains(Vector22 point, bool inclusive)
    {
        bool withinX = inclusive == MinX <= MaxX
            ? !(point.X >= MinX == point.X > MaxX)
            : !(point.X > MinX == point.X >= MaxX);
        bool withinY = inclusive == MinY <= MaxY
            ? !(point.Y >= MinY == point.Y > MaxY)
            : !(point.Y > MinY == point.Y >= MaxY);

        var result = withinX && withinY;

        return result;
    }

    /// <summary>
    /// Returns a new box and leaves this one untouched.
    /// </summary>
    public BoundingBox Translate(Vector22 offset)
    {
        BoundingBox moved = new BoundingBox(MinX + offset.X, MinY + offset.Y, MaxX + offset.X, MaxY + offset.Y);

        return moved;
    }

    /// <summary>
    /// Mutates in place. When called on a copy, such as a struct returned by a property, only that
    /// copy moves.
    /// </summary>
    public void Shift(Vector22 offset)
    {
        MinX += offset.X;
        MaxX += offset.X;
        MinY += offset.Y;
        MaxY += offset.Y;
    }

    #region Macro-forming operators

    /// <summary>
    /// Compares exactly with double equality, so a box with a NaN coordinate never equals itself.
    /// </summary>
    public static bool operator ==(BoundingBox a, BoundingBox b)
    {
        bool result =
            a.MaxY == b.MaxY &&
            a.MinY == b.MinY &&
            a.MinX == b.MinX &&
            a.MaxX == b.MaxX;

        return result;
    }

    public static bool operator !=(BoundingBox a, BoundingBox b)
    {
        bool result = !(a == b);

        return result;
    }

    #endregion

    #region Equality

    public bool Equals(BoundingBox other)
    {
        bool result = this == other;

        return result;
    }

    #region Overrides of Object

    public override bool Equals(object obj)
    {
        if (!(obj is BoundingBox))
            return false;

        bool result = this.Equals((BoundingBox) obj);

        return result;
    }

    /// <summary>
    /// Combines the four field hashes in a fixed order with multiply-by-397 and xor. Boxes equal
    /// under == have identical fields and therefore equal hashes.
    /// </summary>
    public override int GetHashCode()
    {
        int result = MinX.GetHashCode();
        result = (result * 397) ^ (MaxX.GetHashCode());
        result = (result * 397) ^ (MinY.GetHashCode());
        result = (result * 397) ^ (MaxY.GetHashCode());

        return result;
    }

    #endregion

    #endregion

    #region Overrides of ValueType

    /// <summary>
    /// Uses the current culture for the number format and the cached separator. For example, with
    /// list separator "," the output is "1, 2, 3, 4".
    /// </summary>
    public override string ToString()
    {
        string result = $"{MinX}{SeparatorStr} {MinY}{SeparatorStr} {MaxX}{SeparatorStr} {MaxY}";

        return result;
    }

    #endregion

    #endregion

    #endregion
}

#region Item type handler visitors

/// <summary>
/// A caller routes an item to one Visit overload and then reads Name, which holds the localized
/// label for that item kind.
/// </summary>
sealed class FeatureNameVisitor : ItemVisitor2
{
    #region Public properties

    /// <summary>
    /// Null until a Visit overload runs. Reusing the visitor overwrites the previous name.
    /// </summary>
    public string Name { get; private set; }

    #endregion

    #region Implementation of ItemVisitor2

    /// <inheritdoc />
    public override void Visit(PointElement item) => Name = L10N.Common.StringResources.Point;

    /// <inheritdoc />
    public override void Visit(IStyledItem item) => Name = L10N.Common.StringResources.Polyline;

    /// <inheritdoc />
    public override void Visit(IStrokeStyleProvider item) => Name = L10N.Common.StringResources.Boundary;

    /// <inheritdoc />
    public override void Visit(IMarkerStyle item) => Name = L10N.Common.StringResources.Surface;

    /// <inheritdoc />
    public override void Visit(ITerrainSource item) => Name = L10N.Common.StringResources.TerrainModifier_FirstUpperCase;

    /// <inheritdoc />
    public override void Visit(IDocumentModel2 item) => Name = L10N.Common.StringResources.TerrainOffset_FirstUpperCase;

    /// <inheritdoc />
    public override void Visit(
        IScalableItem item) =>
        Name = L10N.Common.StringResources.ElevationTerrain_FirstUpperCase;

    /// <inheritdoc />
    public override void Visit(
        IColorLayer item
        ) =>
        Name = L10N.Common.StringResources.ImageTerrain_FirstUpperCase;

    /// <inheritdoc />
    public override void Visit(AccountEvent item) => Name = L10N.Common.StringResources.Measurement;

    /// <inheritdoc />
    public override void Visit(PositionItem item) => Name = L10N.Common.StringResources.Position;

    /// <inheritdoc />
    public override void Visit(ICompositeItem item) => Name = L10N.Common.StringResources.CutFill;

    /// <inheritdoc />
    public override void Visit(IScopedItem item) => Name = L10N.Common.StringResources.Stockpile;

    /// <inheritdoc />
    public override void Visit(IPointSymbol item) => Name = L10N.Common.StringResources.Multipoint;

    /// <inheritdoc />
    public override void Visit(IStyledLayer item) => Name = L10N.Common.StringResources.Profile;

    /// <inheritdoc />
    public override void Visit(AreaResult item) => Name = L10N.Common.StringResources.Water;

    #endregion
}

#endregion
