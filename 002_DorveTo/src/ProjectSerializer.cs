/*
 * Saves survey projects and an older storable type as encrypted text. That text is a resolved
 * header, which may carry a version, followed by Json.NET output with automatic type names.
 * SaveEntry writes the plugin version into the header. ReadEntry parses it back with
 * TrySplitHeader, refuses newer majors, reads older majors as ProjectData and steps them through
 * ProjectSnapshotBuilder until a SurveyProject results. SaveStorable and LoadEntry use the same
 * header-plus-JSON layout for TcpxStorable with version 0. CreateEntry and LoadStorable build
 * fresh objects from defaults, and CreateEntry shares its terrain-state and lens defaults with the
 * upgrade path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using DorveTo.Core.Common.Domain.ProductVersion;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.ViewMode;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.Storable._1_0_0.Defaults;
using DorveTo.Core.Storable.Tcpx;

internal sealed class ProjectSerializer : ISettingsStore
{
    /// <summary>
    /// Current format version; ReadEntry compares a file's major against this major (1) to decide
    /// whether the file is older, current or newer, and SaveEntry writes it into the header.
    /// </summary>
    private readonly ProjectVersion _pluginVersion = new(1, 0, 0);

    #region ISettingsStore implementation.

    int ISettingsStore.GetVersion()
    {
        return 0;
    }

    int ISettingsStore.GetCount()
    {
        // Reports the plugin version's major, which is 1.
        return _pluginVersion.Major;
    }

    TcpxStorable ISettingsStore.LoadStorable()
    {
        return new TcpxStorable
        {
            DataHorizontalWkt = string.Empty,
            DataVerticalWkt = string.Empty,
            IdCounter = 0,
            Photos = new List<PhotoStorable>(),
            Gcps = new List<GcpStorable>(),
            GcpMarks = new List<GcpMarkStorable>(),
            ViewMode = TcViewMode.PhotoMode,
            CamerasNeedAlignment = true,
            ProcessedDemFileFullName = null,
            ProcessedOrthoFileFullName = null
        };
    }

    void ISettingsStore.SaveStorable(TcpxStorable tcpxStorable, string filename)
    {
        // The header is formatted with 0 as its version. If the resolved header has no {0}
        // placeholder, the format leaves it unchanged and LoadEntry uses the 0 it passes in.
        var json = string.Format(StringResolver.ResolveString(-1973059226), 0);

        // TypeNameHandling.Auto writes a $type entry wherever a value's runtime type differs from
        // its declared type, which FromJson needs to rebuild derived members.
        var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
        json += JsonConvert.SerializeObject(tcpxStorable, settings);

        // Header and JSON are encrypted together as one text, so readers must decrypt before they
        // can check the header.
        SecretCipher.EncryptFile(json, filename);
    }

    SurveyProject ISettingsStore.CreateEntry(string dataHorizontalWkt, SurveyProfile profile)
    {
        var layers = new List<string>();
        var materials = new List<SurveyZoneStyle>();
        var currencySymbol = StringResolver.ResolveString(-1973059219);
        var showMaterialFill = true;
        var unknownMaterialColor = MaterialDefaults.DefaultUndefinedMaterialColor;

        // Without a profile the project has no layers or materials and takes the resolved currency
        // symbol, material fill on and the default undefined-material colour.
        if (profile != null)
        {
            layers.AddRange(profile.Layers);
            materials.AddRange(profile.Materials.Select(x => SurfaceExtensions.ToMaterialDto(x)));
            currencySymbol = profile.CurrencySymbol;
            // Material fill is shown only when the profile reports itself as primary.
            showMaterialFill = profile.IsPrimary();
            unknownMaterialColor = profile.UndefinedMaterialColor;
        }

        // The profile, water and stockpile naming infos are taken out of the default lookup and
        // kept in their own properties, so the lookup holds only the other item types.
        var namingInfoLookup = SurveyDefaults.CreateDefaultNamingInfos();
        var namingInfoProfiles = namingInfoLookup[ProjectItemType.Profile];
        namingInfoLookup.Remove(ProjectItemType.Profile);
        var namingInfoWaterPolys = namingInfoLookup[ProjectItemType.Water];
        namingInfoLookup.Remove(ProjectItemType.Water);
        var namingInfoStockpiles = namingInfoLookup[ProjectItemType.Stockpile];
        namingInfoLookup.Remove(ProjectItemType.Stockpile);

        var tfPrefs = DefaultTerrainLensSettings();

        var profileStyling = new List<SurveyLineStyle>();
        var shownProfileStates = new List<int>();

        // ActiveTerrainState 0 indexes the single state that DefaultTerrainStates creates.
        return new SurveyProject
        {
            Layers = layers,
            Materials = materials,
            TerrainStates = DefaultTerrainStates(),
            DataWkt = dataHorizontalWkt,
            ActiveTerrainState = 0,
            ActiveLayer = -1,
            ActiveMaterial = null,
            HomePosition = null,
            ShowEmptyLayers = true,

            NamingInfoLookup = namingInfoLookup,
            ProfileItemNamingInfo = namingInfoProfiles,
            WaterItemNamingInfo = namingInfoWaterPolys,
            StockpileItemNamingInfo = namingInfoStockpiles,

            // Terrain lens information.
            TerrainLensSettings = tfPrefs,

            // Profile visibility and styling.
            ProfileStyling = profileStyling,
            ShownProfileStates = shownProfileStates,

            // Must include all possible items.
            Boundaries = new List<PolygonStyle>(),
            Contours = new List<ContourStyle>(),
            Dems = new List<ClipItem>(),
            OffsetTerrainModifiers = new List<OffsetEntity>(),
            Orthophotos = new List<RasterLayerSettings>(),
            Surfaces = new List<TinEntity>(),
            SurveyLines = new List<PolylineStyle>(),
            SurveyPoints = new List<PointSymbolStyle3>(),
            TinTerrainModifiers = new List<TinTerrainModifier2>(),
            Positions = new List<PositionEntity>(),

            // These can only be added by the user - no defaults are provided.
            Measurements = new List<SlopeMeasurementAnnotation>(),
            CutFillMaps = new List<CutFillEntity>(),
            Multipoints = new List<PointSymbolStyle>(),
            WaterItems = new List<ClipAreaEntity>(),
            StockpileItems = null,

            ActiveCurrencySymbol = currencySymbol,
            ShowMaterialFill = showMaterialFill,
            UnknownMaterialColor = unknownMaterialColor,
            Profiles = new List<ProfileEntity>()
        };
    }

    void ISettingsStore.SaveEntry(SurveyProject projectStorable, string filename)
    {
        // Unlike SaveStorable, the header carries the plugin version, which ReadEntry later
        // compares against its own major.
        var json = string.Format(StringResolver.ResolveString(-1973059226), this._pluginVersion);

        var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
        json += JsonConvert.SerializeObject(projectStorable, settings);

        SecretCipher.EncryptFile(json, filename);
    }

    /// <summary>
    /// Reads a TerrainCreator file written by SaveStorable.
    /// </summary>
    ConfigSnapshot ISettingsStore.LoadEntry(string filename)
    {
        var text = SecretCipher.DecryptText(filename);

        // 0 is taken as the version when the header has no version placeholder.
        if (!TrySplitHeader(text, 0, out var version, out var json))
        {
            return NotReadable(MessageResources.ProjectLoadFailed_WarningMessage);
        }

        try
        {
            return new ConfigSnapshot(false, string.Empty, false, FromJson<TcpxStorable>(json), version.Major);
        }
        catch (JsonException e)
        {
            // A JSON error becomes an unreadable snapshot carrying the serializer's message.
            return NotReadable(e.Message);
        }
    }

    /// <summary>
    /// Reads a project file written by SaveEntry. A file of an older version is brought up to the
    /// current one; a file of a newer version is not read. The snapshot's priority is the file's
    /// major version.
    /// </summary>
    ConfigSnapshot ISettingsStore.ReadEntry(string filename)
    {
        var text = SecretCipher.DecryptText(filename);

        if (!TrySplitHeader(text, _pluginVersion, out var version, out var json))
        {
            return NotReadable(MessageResources.ProjectLoadFailed_WarningMessage);
        }

        // A newer major is refused before any JSON is parsed, e.g. header version 2.0.0 against
        // plugin 1.0.0. The result has no error, no data and its third flag set.
        if (version.Major > _pluginVersion.Major)
        {
            return new ConfigSnapshot(false, string.Empty, true, null, version.Major);
        }

        try
        {
            // An older major is read in the earlier ProjectData shape and the current major as
            // SurveyProject; minor and build numbers play no part here.
            MessageHandlerBase storable = version.Major < _pluginVersion.Major
                ? (MessageHandlerBase)FromJson<ProjectData>(json)
                : FromJson<SurveyProject>(json);

            // JSON that is just null deserializes to null, which is reported as unreadable rather
            // than passed to the upgrade loop.
            if (storable == null)
            {
                return NotReadable(MessageResources.ProjectLoadFailed_WarningMessage);
            }

            // A SurveyProject passes through ConvertToLatestStorable unchanged.
            return new ConfigSnapshot(false, string.Empty, false, ConvertToLatestStorable(storable), version.Major);
        }
        catch (JsonException e)
        {
            return NotReadable(e.Message);
        }
    }

    #endregion

    #region Private methods.

    private static ConfigSnapshot NotReadable(string reason)
    {
        // Error snapshots carry the reason, no data and priority 0.
        return new ConfigSnapshot(true, reason, false, null, 0);
    }

    /// <summary>
    /// Splits the text of a file into the version named by its header and the JSON after it. The
    /// header is the one the save methods put first; where it names no version, the version given
    /// here is taken. False when the text does not start with the header.
    /// </summary>
    private static bool TrySplitHeader(string text, object currentVersion, out Version version, out string json)
    {
        var header = StringResolver.ResolveString(-1973059226);
        var placeholder = header.IndexOf("{0}", StringComparison.Ordinal);
        // Text around {0} is escaped literally and {0} becomes a named group of dot-separated
        // digits. A header "P{0}|" gives ^P(?<version>[0-9]+(\.[0-9]+)*)\|, and text
        // "P1.0.0|{...}" yields version text 1.0.0. Without a placeholder the whole header must
        // match literally and there is no group.
        var pattern = placeholder < 0
            ? "^" + Regex.Escape(header)
            : "^" + Regex.Escape(header.Substring(0, placeholder)) + "(?<version>[0-9]+(\\.[0-9]+)*)" + Regex.Escape(header.Substring(placeholder + 3));
        // A null text is matched as empty, and the ^ anchor requires the header at the very start.
        var match = Regex.Match(text ?? string.Empty, pattern);

        if (!match.Success)
        {
            version = null;
            json = null;
            return false;
        }

        // When no version was captured, the ToString text of the caller's fallback is parsed
        // instead.
        var versionText = match.Groups["version"].Success ? match.Groups["version"].Value : currentVersion.ToString();
        // A bare number gets minor 0, e.g. "3" becomes 3.0; dotted text goes through Version's own
        // parser.
        version = versionText.Contains(".") ? new Version(versionText) : new Version(int.Parse(versionText), 0);
        // Because the match is anchored at index 0, its length is where the JSON begins.
        json = text.Substring(match.Length);
        return true;
    }

    private static TStorable FromJson<TStorable>(string jsonString)
    {
        // Color and project item converters are registered for reading only; the save methods
        // serialize with the same type-name handling but no extra converters.
        var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
        settings.Converters.Add(new ColorJsonConverter());
        settings.Converters.Add(new ProjectItemJsonConverter());
        return JsonConvert.DeserializeObject<TStorable>(jsonString, settings);
    }

    private SurveyProject ConvertToLatestStorable(MessageHandlerBase storable)
    {
        // The builder is given the same default terrain states and lens settings that CreateEntry
        // uses for new projects.
        var visitor = new ProjectSnapshotBuilder(DefaultTerrainStates(), DefaultTerrainLensSettings());

        var converted = storable as SurveyProject;

        // Each pass dispatches the current state to the builder and takes the state it produces
        // next. The loop stops at the first SurveyProject, so a current-version project never
        // enters it.
        while (converted is null)
        {
            storable.Dispatch(visitor);
            storable = visitor.GetCurrentState();
            converted = storable as SurveyProject;
        }

        return converted;
    }

    private static List<string> DefaultTerrainStates()
    {
        // A single terrain state under the localized undefined name, matching CreateEntry's active
        // index 0.
        var defaultTerrainState = MessageResources.UndefinedState_DefaultName;

        return new List<string> { defaultTerrainState };
    }

    /// <summary>
    /// Creates <see cref="LensSettings"/> using default values.
    /// </summary>
    /// <returns>The storable.</returns>
    private LensSettings DefaultTerrainLensSettings()
    {
        // All lenses start inactive, both elevation bounds are unset with their auto-update flags
        // on, and the contour interval is dynamic.
        return new LensSettings
        {
            ContourIntervalInMeters = 1d,
            GraticuleIntervalInMeters = 10d,
            ElevationLensColorPalette = 0,
            IsContourLensActive = false,
            IsElevationLensActive = false,
            IsSlopeDirectionLensActive = false,
            IsSlopeSteepnessLensActive = false,
            IsTransparentLensActive = false,
            IsGraticuleLensActive = false,
            MinimumElevationInMeters = null,
            MaximumElevationInMeters = null,
            AutoUpdateElevationLensMinimum = true,
            AutoUpdateElevationLensMaximum = true,
            SlopeSteepnessColorPalette = 0,
            SlopeThresholdDegrees = 45d,
            SlopeDirectionArrowColor = SurveyDefaults.GetHighlight(),
            MajorContourColor = SurveyDefaults.GetInk(),
            MinorContourColor = SurveyDefaults.GetGray(),
            GraticuleColor = SurveyDefaults.GetBlack(),
            UseDynamicContourInterval = true
        };
    }

    #endregion Private methods.
}
