/*
 * Converts between the live workspace, spread over many injected services, and a serializable
 * SurveyProject, in both directions. Saving reads layers, terrain states and materials into dense
 * index maps, lets a LayerItemBuilder visit every item of every state, and packs the result with
 * naming, lens and profile settings. Loading resolves the files the project references, waits for
 * their transfer, writes lists, selections, coordinate system and lens settings back into the
 * services, then replays planned layers through a FeatureLayerVisitor while reporting progress.
 * ProcessAsync wraps that load in suspension and deferred list changes, and the other
 * IPropertyNode members pass straight to the settings store.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.TerrainLens;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Enum;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.Storable._1_0_0.Defaults;

/// <summary>
/// Holds no workspace state of its own: every read and write goes through the services below. As a
/// result, two snapshots taken at different times can differ even with no call into this class in
/// between.
/// </summary>
internal sealed class ProjectStateProvider
    : IWorkflowRunner, IPropertyNode
{
    /// <summary>
    /// Each dependency is stored as given, with no null check, so a missing service only fails when
    /// a method first uses it.
    /// </summary>
    readonly ICoordinateSystemService _coordinateSystemService;
    readonly IUnitSettings2 _unitSettings;
    readonly IDropboxService _dropboxService;
    readonly IProjectSettingsSink _settingsSink;
    readonly IProjectNamingSettings _namingSettings;
    readonly IRemoteGateway _remoteGateway;
    readonly IListSelection _listSelection;
    readonly IMaterialPalette _materialPalette;
    readonly IFileDialogService _fileDialogService;
    readonly IPositionProvider _positionProvider;
    readonly IObservableList _observableList;
    readonly IIndexSource _indexSource;
    readonly ILoadSuspender _loadSuspender;
    readonly IItemFactory _itemFactory;
    readonly ISettingsStore _settingsStore;
    readonly IAsyncRefreshable _refreshable;
    readonly ICollectionQuery _collectionQuery;
    readonly ICoordinateSystemFactory2 _coordinateSystemFactory;
    readonly ITerrainLensSettings _terrainLensSettings;
    readonly IHorizontalSystemProvider _horizontalSystemProvider;
    readonly IEventStreamProvider _eventStreamProvider;
    readonly IProjectImporter _projectImporter;

    public ProjectStateProvider( ICoordinateSystemService coordinateSystemService_,
                                 IUnitSettings2 unitSettings_,
                                 IDropboxService dropboxService_,
                                 IProjectSettingsSink settingsSink_,
                                 IProjectNamingSettings namingSettings_,
                                 IRemoteGateway remoteGateway_,
                                 IListSelection listSelection_,
                                 IMaterialPalette materialPalette_,
                                 IFileDialogService fileDialogService_,
                                 IPositionProvider positionProvider_,
                                 IObservableList observableList_,
                                 IIndexSource indexSource_,
                                 ILoadSuspender loadSuspender_,
                                 IItemFactory itemFactory_,
                                 ISettingsStore settingsStore_,
                                 IAsyncRefreshable refreshable_,
                                 ICollectionQuery collectionQuery_,
                                 ICoordinateSystemFactory2 coordinateSystemFactory_,
                                 ITerrainLensSettings terrainLensSettings_,
                                 IHorizontalSystemProvider horizontalSystemProvider_,
                                 IEventStreamProvider eventStreamProvider_,
                                 IProjectImporter projectImporter_ )
    {
        _coordinateSystemService = coordinateSystemService_;
        _unitSettings = unitSettings_;
        _dropboxService = dropboxService_;
        _settingsSink = settingsSink_;
        _namingSettings = namingSettings_;
        _remoteGateway = remoteGateway_;
        _listSelection = listSelection_;
        _materialPalette = materialPalette_;
        _fileDialogService = fileDialogService_;
        _positionProvider = positionProvider_;
        _observableList = observableList_;
        _indexSource = indexSource_;
        _loadSuspender = loadSuspender_;
        _itemFactory = itemFactory_;
        _settingsStore = settingsStore_;
        _refreshable = refreshable_;
        _collectionQuery = collectionQuery_;
        _coordinateSystemFactory = coordinateSystemFactory_;
        _terrainLensSettings = terrainLensSettings_;
        _horizontalSystemProvider = horizontalSystemProvider_;
        _eventStreamProvider = eventStreamProvider_;
        _projectImporter = projectImporter_;
    }

    /// <summary>
    /// The count comes straight from the settings store, with nothing added or filtered.
    /// </summary>
    int IPropertyNode.GetCount()
    {
        var count = _settingsStore.GetCount();
        return count;
    }

    /// <summary>
    /// Builds a fresh snapshot on each call; nothing is cached between calls.
    /// </summary>
    SurveyProject IWorkflowRunner.GetSession()
    {
        return CreateProjectState();
    }

    /// <summary>
    /// Loads with no load suspension and no deferred list changes, unlike ProcessAsync. A true
    /// result means loading did not have to change anything, such as picking a coordinate system.
    /// </summary>
    Task<bool> IWorkflowRunner.TryRunStepAsync( SurveyProject project_, string path_, Func<long, long, bool, int, int, Task> progressCallback_ )
    {
        return LoadProjectAsync( project_, path_, progressCallback_ );
    }

    object IPropertyNode.GetValue()
    {
        return CreateProjectState();
    }

    void IPropertyNode.SetValue( object value_, string path_ )
    {
        // Only a SurveyProject is accepted. Any other value, including null, throws
        // ArgumentException whose message is a resolved format string filled with the value's
        // runtime type (null for a null value) and TerrainLayerBase.
        var project = value_ as SurveyProject;
        if ( project == null )
        {
            throw new ArgumentException( string.Format( StringResolver.ResolveString( -1973153841 ), value_?.GetType(), typeof( TerrainLayerBase ) ) );
        }
        _settingsStore.SaveEntry( project, path_ );
    }

    /// <summary>
    /// Loads with loading suspended and list notifications deferred, then clears the change history
    /// after deferral ends, so the load itself cannot be undone. Dropbox only changes the progress
    /// wording.
    /// </summary>
    async Task<ProjectLoadResult> IPropertyNode.ProcessAsync( object value_, string path_, Func<double, string, Task> progress_, bool isDropbox_ )
    {
        var project = value_ as SurveyProject;
        if ( project == null )
        {
            throw new ArgumentException( string.Format( StringResolver.ResolveString( -1973153841 ), value_?.GetType(), typeof( TerrainLayerBase ) ) );
        }

        // The initial true is always overwritten by the load result. If loading throws, for
        // instance OperationCanceledException from the coordinate dialog, both using blocks still
        // dispose and the exception leaves this method.
        var unchanged = true;
        // Refresh runs before loading is suspended.
        _refreshable.Refresh();
        using ( _loadSuspender.Suspend() )
        {
            using ( _observableList.DeferChanges() )
            {
                // The lambda adapts the loader's five progress values into ReportProgressAsync and
                // adds the captured isDropbox_ flag.
                unchanged = await LoadProjectAsync(
                    project,
                    path_,
                    ( bytesCurrent_, bytesTotal_, isItemStep_, itemsDone_, itemsTotal_ ) =>
                        ReportProgressAsync( progress_, bytesCurrent_, bytesTotal_, isItemStep_, itemsDone_, itemsTotal_, isDropbox_ ) );
            }
            // Because this sits after the inner using, it runs once the deferred list changes have
            // been released, yet while loading is still suspended.
            _observableList.Clear();
        }
        // The second flag is always false on this path.
        return new ProjectLoadResult( unchanged, false );
    }

    /// <summary>
    /// The snapshot is read from the settings store by name, unchanged.
    /// </summary>
    ConfigSnapshot IPropertyNode.GetChild( string name_ )
    {
        var snapshot = _settingsStore.ReadEntry( name_ );
        return snapshot;
    }

    /// <summary>
    /// The three option maps must exist before the builder and the active-index lookups, since both
    /// translate service indices through them. The selected layer and the selected state must be
    /// keys in those maps, or the indexer throws KeyNotFoundException.
    /// </summary>
    SurveyProject CreateProjectState()
    {
        var homePosition = SurfaceExtensions.ToPose( _positionProvider.GetPosition() );

        GetLayerOptions( out var layerDict, out var layers );
        GetStateOptions( out var terrainStateDict, out var terrainStates );
        GetMaterialOptions( out var materialDict, out var materials );

        var builder = new LayerItemBuilder( layerDict, terrainStateDict, materialDict );
        // FillBuilder must finish before the builder getters in the object initializer below are
        // read.
        FillBuilder( builder );
        var activeLayerValueAsInt = layerDict[ _listSelection.GetSelectedCount() ];
        var activeStateAsInt = terrainStateDict[ _eventStreamProvider.GetIndex() ];
        // With no selected material the active material stays null. Otherwise the selected index
        // is translated through the material map.
        var activeMaterialAsInt = _materialPalette.GetSelectedIndex().HasValue
                                      ? materialDict[ _materialPalette.GetSelectedIndex().Value ]
                                      : ( int? )null;
        // With no horizontal system the WKT is an empty string rather than null.
        var dataWkt = _horizontalSystemProvider.GetHorizontalSystem()?.Wkt ?? string.Empty;

        // Profile, water and stockpile entries are moved out of the returned dictionary into their
        // own fields, so the lookup keeps only the remaining types. Each of the three must be
        // present, or the indexer throws. Loading adds them back.
        var namingInfo = _namingSettings.GetAllNamingInfo();
        var profileNamingInfo = namingInfo[ ProjectItemType.Profile ];
        namingInfo.Remove( ProjectItemType.Profile );
        var waterNamingInfo = namingInfo[ ProjectItemType.Water ];
        namingInfo.Remove( ProjectItemType.Water );
        var stockpileNamingInfo = namingInfo[ ProjectItemType.Stockpile ];
        namingInfo.Remove( ProjectItemType.Stockpile );

        var terrainLensSettings = GetTerrainLensSettings();
        // Both profile lists translate state indices through terrainStateDict, so they must run
        // after GetStateOptions.
        var profileStyling = GetProfileStyling( terrainStateDict );
        var shownProfileStates = GetShownProfileStates( terrainStateDict );

        return new SurveyProject
                   {
                       Layers = layers,
                       TerrainStates = terrainStates,
                       Materials = materials,
                       DataWkt = dataWkt,
                       ActiveLayer = activeLayerValueAsInt,
                       ActiveTerrainState = activeStateAsInt,
                       ActiveMaterial = activeMaterialAsInt,
                       ActiveCurrencySymbol = _materialPalette.GetName(),
                       ShowMaterialFill = _materialPalette.IsSelected(),
                       UnknownMaterialColor = _materialPalette.GetColor(),
                       ShowEmptyLayers = _listSelection.HasSelection(),
                       HomePosition = homePosition,
                       NamingInfoLookup = namingInfo,
                       ProfileItemNamingInfo = profileNamingInfo,
                       WaterItemNamingInfo = waterNamingInfo,
                       StockpileItemNamingInfo = stockpileNamingInfo,
                       TerrainLensSettings = terrainLensSettings,
                       ProfileStyling = profileStyling,
                       ShownProfileStates = shownProfileStates,
                       Boundaries = builder.GetPolygonLayers(),
                       Contours = builder.GetGridLayers(),
                       Dems = builder.GetImageLayers(),
                       OffsetTerrainModifiers = builder.GetOffsetLayers(),
                       Orthophotos = builder.GetRasterLayers(),
                       Surfaces = builder.GetTinLayers(),
                       SurveyLines = builder.GetPolylineLayers(),
                       SurveyPoints = builder.GetPointLayers(),
                       TinTerrainModifiers = builder.GetShapeLayers(),
                       Positions = builder.GetPositionLayers(),
                       Measurements = builder.GetMeasurementLayers(),
                       CutFillMaps = builder.GetVolumeLayers(),
                       Multipoints = builder.GetMultiPointLayers(),
                       WaterItems = builder.GetLevelLayers(),
                       StockpileItems = builder.GetMaterialVolumeLayers(),
                       Profiles = builder.Profiles
                   };
    }

    /// <summary>
    /// Maps each selected layer index to its position in the exported name list, keeping -1 as
    /// itself without a name. Example: indices [-1, 3, 7] give {-1:-1, 3:0, 7:1} and names [name of
    /// 3, name of 7]. Dictionary.Add throws if an index repeats.
    /// </summary>
    void GetLayerOptions( out Dictionary<int, int> layerDict_, out List<string> layers_ )
    {
        var layerOptions = _listSelection.GetSelectedIndices();
        layers_ = new List<string>();
        layerDict_ = new Dictionary<int, int>();
        foreach ( var option in layerOptions )
        {
            if ( option == -1 )
            {
                layerDict_.Add( option, option );
                continue;
            }
            layerDict_.Add( option, layers_.Count );
            layers_.Add( _listSelection.GetNameAt( option ) );
        }
    }

    /// <summary>
    /// Starts the map with the state count mapped to itself, then maps each state index to its list
    /// position. Example: count 2 and items {0, 1} give {2:2, 0:0, 1:1}. Add throws if the item set
    /// repeats an index or contains the count value.
    /// </summary>
    void GetStateOptions( out Dictionary<int, int> terrainStateDict_, out List<string> terrainStates_ )
    {
        var stateOptions = _eventStreamProvider.GetItemSet();
        terrainStates_ = new List<string>();
        terrainStateDict_ = new Dictionary<int, int>();
        terrainStateDict_.Add( _eventStreamProvider.GetCount(), _eventStreamProvider.GetCount() );
        foreach ( var option in stateOptions )
        {
            terrainStateDict_.Add( option, terrainStates_.Count );
            terrainStates_.Add( _eventStreamProvider.GetNameAt( option ) );
        }
    }

    /// <summary>
    /// Unlike layers and states, materials get no sentinel entry. Each palette material is
    /// converted to its DTO, in the order the palette returns its indices.
    /// </summary>
    void GetMaterialOptions( out Dictionary<int, int> materialDict_, out List<SurveyZoneStyle> materials_ )
    {
        var materialOptions = _materialPalette.GetIndices();
        materials_ = new List<SurveyZoneStyle>();
        materialDict_ = new Dictionary<int, int>();
        foreach ( var option in materialOptions )
        {
            materialDict_.Add( option, materials_.Count );
            materials_.Add( SurfaceExtensions.ToMaterialDto( _materialPalette.GetMaterial( option ) ) );
        }
    }

    /// <summary>
    /// A null selection yields an empty list. Each selected index must be a key in the state map.
    /// </summary>
    List<int> GetShownProfileStates( IReadOnlyDictionary<int, int> terrainStateDict_ )
    {
        var shownProfileStates = new List<int>();
        var selectedIndices = _indexSource.GetSelectedIndices();
        if ( selectedIndices != null )
        {
            foreach ( var index in selectedIndices )
            {
                shownProfileStates.Add( terrainStateDict_[ index ] );
            }
        }
        return shownProfileStates;
    }

    /// <summary>
    /// A null color map yields an empty list. Each entry's state key is translated to its exported
    /// position, and its color is kept.
    /// </summary>
    List<SurveyLineStyle> GetProfileStyling( IReadOnlyDictionary<int, int> terrainStateDict_ )
    {
        var styling = new List<SurveyLineStyle>();
        var colorMap = _indexSource.GetColorMap();
        if ( colorMap != null )
        {
            foreach ( var entry in colorMap )
            {
                styling.Add( new SurveyLineStyle
                                 {
                                     LineColor = entry.Value,
                                     StateId = terrainStateDict_[ entry.Key ]
                                 } );
            }
        }
        return styling;
    }

    /// <summary>
    /// Values are held in the current display length unit and exported in meters. For example, with
    /// feet as the unit, a stored value of 3.28084 becomes about 1 meter.
    /// </summary>
    LensSettings GetTerrainLensSettings()
    {
        var unitSet = _unitSettings.GetUnitSet().Value;

        // An unset minimum or maximum stays null and is not converted.
        double? minimumElevation = null;
        var minimumValue = _terrainLensSettings.GetMinimumValue();
        if ( minimumValue.HasValue )
        {
            minimumElevation = MeasurementSystemHelper.ConvertTo( unitSet.LengthUnit, LengthUnit.Meter, minimumValue.Value );
        }

        double? maximumElevation = null;
        var maximumValue = _terrainLensSettings.GetMaximumValue();
        if ( maximumValue.HasValue )
        {
            maximumElevation = MeasurementSystemHelper.ConvertTo( unitSet.LengthUnit, LengthUnit.Meter, maximumValue.Value );
        }
        var contourIntervalInMeters = MeasurementSystemHelper.ConvertTo(
                                                                        unitSet.LengthUnit,
                                                                        LengthUnit.Meter,
                                                                        _terrainLensSettings.GetStepSize() );
        var graticuleIntervalInMeters = MeasurementSystemHelper.ConvertTo(
                                                                          unitSet.LengthUnit,
                                                                          LengthUnit.Meter,
                                                                          _terrainLensSettings.GetOpacity() );

        // Palettes are stored as their integer enum values, and the slope threshold as degrees.
        var previewModel = new LensSettings
            {
                IsTransparentLensActive = _terrainLensSettings.IsSmoothing(),
                IsSlopeSteepnessLensActive = _terrainLensSettings.IsFilled(),
                IsSlopeDirectionLensActive = _terrainLensSettings.IsSlopeDirectionShown(),
                IsElevationLensActive = _terrainLensSettings.IsClipped(),
                IsContourLensActive = _terrainLensSettings.IsReversed(),
                IsGraticuleLensActive = _terrainLensSettings.IsShadowEnabled(),
                ContourIntervalInMeters = contourIntervalInMeters,
                GraticuleIntervalInMeters = graticuleIntervalInMeters,
                AutoUpdateElevationLensMinimum = _terrainLensSettings.IsInterpolated(),
                AutoUpdateElevationLensMaximum = _terrainLensSettings.IsCapped(),
                MinimumElevationInMeters = minimumElevation,
                MaximumElevationInMeters = maximumElevation,
                SlopeThresholdDegrees = _terrainLensSettings.GetStyle().ToDegrees(),
                ElevationLensColorPalette = ( int )_terrainLensSettings.GetElevationPalette(),
                SlopeSteepnessColorPalette = ( int )_terrainLensSettings.GetSlopePalette(),
                SlopeDirectionArrowColor = _terrainLensSettings.GetLowColor(),
                MajorContourColor = _terrainLensSettings.GetMidColor(),
                MinorContourColor = _terrainLensSettings.GetHighColor(),
                GraticuleColor = _terrainLensSettings.GetOutlineColor(),
                UseDynamicContourInterval = _terrainLensSettings.HasOutline()
            };
        return previewModel;
    }

    /// <summary>
    /// Walks every state index, then every item on that index's page. Each item dispatches itself
    /// to the builder, which sorts it into the per-kind layer lists.
    /// </summary>
    void FillBuilder( LayerItemBuilder builder_ )
    {
        foreach ( var index in _eventStreamProvider.GetItems() )
        {
            foreach ( var item in _collectionQuery.GetItemsPage( index ) )
            {
                item.Accept( builder_ );
            }
        }
    }

    /// <summary>
    /// Maps each referenced DEM and orthophoto file, by full name and ignoring case, to its display
    /// name and a type label. The label is the localized file type followed by a resolved suffix.
    /// The first entry for a name wins, and DEMs are added first, so a file listed as both keeps
    /// the DEM label.
    /// </summary>
    async Task<TextMapping> CollectFileEntriesAsync( SurveyProject project_, string folder_ )
    {
        var demType = ImportExportResources.ElevationTerrain_FileType + StringResolver.ResolveString( -1973150561 );
        var imageType = ImportExportResources.ImageTerrain_FileType + StringResolver.ResolveString( -1973150516 );
        var seriesDict = new Dictionary<string, Tuple<string, string>>( StringComparer.OrdinalIgnoreCase );
        foreach ( var dem in project_.Dems )
        {
            if ( false == seriesDict.ContainsKey( dem.FileFullName ) )
            {
                seriesDict.Add( dem.FileFullName, new Tuple<string, string>( DisplayNameFacade.GetDisplayName( dem.Descriptor, dem.Number ), demType ) );
            }
        }
        foreach ( var orthophoto in project_.Orthophotos )
        {
            if ( false == seriesDict.ContainsKey( orthophoto.FileFullName ) )
            {
                seriesDict.Add( orthophoto.FileFullName, new Tuple<string, string>( DisplayNameFacade.GetDisplayName( orthophoto.Descriptor, orthophoto.Number ), imageType ) );
            }
        }

        // The map and the project folder go to the importer, which returns the source names and a
        // flag read as "already modified".
        return await _projectImporter.ImportProject( folder_, seriesDict, false );
    }

    /// <summary>
    /// The order of steps matters here. Files are resolved and transferred first. Then lists and
    /// selections are restored, the coordinate system is chosen, and naming and lens settings are
    /// written. Items are replayed last. A cancellation in the coordinate step leaves every earlier
    /// service write in place. The return value is true only when nothing had to be changed.
    /// </summary>
    async Task<bool> LoadProjectAsync( SurveyProject project_, string projectPath_, Func<long, long, bool, int, int, Task> progressCallback_ )
    {
        var folder = Path.GetDirectoryName( projectPath_ );
        var fileEntries = await CollectFileEntriesAsync( project_, folder );
        var sourceNames = fileEntries.GetEntries();
        var isModified = fileEntries.IsEnabled();
        // Layers are planned before any progress is reported, because itemCount is the denominator
        // of every report.
        var layers = OperationPlanner.PlanLayers( project_ );
        var itemCount = layers.Count;

        // During transfer, the file index and count are dropped: each report passes a false item
        // step and 0 of itemCount items.
        Func<long, long, int, int, Task> reportTransfer =
            ( bytesCurrent_, bytesTotal_, fileIndex_, fileCount_ ) => progressCallback_( bytesCurrent_, bytesTotal_, false, 0, itemCount );

        // Only names whose Dropbox root path is non-null get an entry, and the ContainsKey check
        // skips names already added.
        IDictionary<string, string> localPaths = new ConcurrentDictionary<string, string>();
        foreach ( var sourceName in sourceNames.Values )
        {
            var localPath = _dropboxService.GetRootPathForLocalPath( sourceName );
            if ( localPath != null && localPaths.ContainsKey( sourceName ) == false )
            {
                localPaths.Add( sourceName, localPath );
            }
        }

        // Returns null for names outside any local Dropbox root, so no download progress is
        // tracked for those files.
        Func<string, Tuple<long, long>> getDownloadProgress =
            sourceName_ => localPaths.ContainsKey( sourceName_ )
                               ? LocalDropboxPathHelper.GetDownloadProgress( localPaths[ sourceName_ ], sourceName_ )
                               : null;

        // The result becomes the item-step flag in later reports, which sets how those reports are
        // weighted.
        var syncSucceeded = await FileBatchRunner.ProcessFilesAsync( sourceNames.Values, getDownloadProgress, reportTransfer );

        // Bytes current and total are both the source count, so ReportProgressAsync shows the
        // item-creation message. If syncSucceeded is true, progress is the item fraction alone:
        // step 2 of 4 gives 0.5. If false, it is 0.75 + 0.25 × fraction: step 2 of 4 gives 0.875.
        Func<int, Task> reportStep =
            step_ => progressCallback_( sourceNames.Count, sourceNames.Count, syncSucceeded, step_, itemCount );

        _listSelection.GetFocusIndex();
        foreach ( var layer in project_.Layers )
        {
            _listSelection.IndexOfName( layer );
        }
        _listSelection.SetFocusIndex( project_.ActiveLayer );

        // ActiveTerrainState was written as a position in TerrainStates, so the states are added
        // first, in list order, before the active index is applied.
        foreach ( var state in project_.TerrainStates )
        {
            _eventStreamProvider.Add( state );
        }
        _eventStreamProvider.SetIndex( project_.ActiveTerrainState );

        // A project with no Materials list skips the palette additions, but the active material
        // below is still applied and may be null.
        if ( project_.Materials != null )
        {
            foreach ( var material in project_.Materials )
            {
                _materialPalette.IndexOf( SurfaceExtensions.ToMaterial( material ) );
            }
        }

        _materialPalette.SetIndex( project_.ActiveMaterial );
        _materialPalette.SetName( project_.ActiveCurrencySymbol );
        _materialPalette.SetSelected( project_.ShowMaterialFill );

        var undefinedColor = project_.UnknownMaterialColor;
        // A fully transparent stored color (alpha 0) stands for "not set" and is replaced by the
        // default undefined-material color.
        undefinedColor = undefinedColor.Alpha == 0 ? MaterialDefaults.DefaultUndefinedMaterialColor : project_.UnknownMaterialColor;
        _materialPalette.SetColor( undefinedColor );

        // The coordinate dialog is shown only when the WKT matches no known system and there is at
        // least one layer to load. With zero layers, a null system is passed on unchanged.
        var coordinateSystem = _coordinateSystemService.FindHorizontalSystem( project_.DataWkt );
        if ( coordinateSystem == null && itemCount > 0 )
        {
            var coordinateSystemList = _coordinateSystemService.GetAllHorizontalSystems().ToList();
            const bool enforceLonLat = false;
            MeasurementSystem? measurementSystem = null;

            // The dialog lists every horizontal system, with none preselected, longitude/latitude
            // not enforced and no measurement system given.
            var survey = await _remoteGateway.ConfigureImportCoordinateSettingsForm(
                                                                      new CoordinateSettings(
                                                                                             null,
                                                                                             coordinateSystemList,
                                                                                             enforceLonLat,
                                                                                             measurementSystem ) );
            // A system the user picked directly takes priority. Otherwise the default system for a
            // manually chosen measurement system is used. If neither is given, loading is
            // cancelled.
            if ( survey.GetSelectedCoordinateSystem() != null )
            {
                coordinateSystem = survey.GetSelectedCoordinateSystem();
            }
            else if ( survey.ManuallySelectedMeasurementSystem.HasValue )
            {
                coordinateSystem = _coordinateSystemService.GetDefaultHorizontalSystemFor( survey.ManuallySelectedMeasurementSystem.Value );
            }

            if ( coordinateSystem == null )
            {
                throw new OperationCanceledException();
            }
            // Choosing a system here marks the load as modified, so the method returns false.
            isModified = true;
        }
        _settingsSink.SetCoordinateSystem( coordinateSystem );
        _listSelection.SetMultiSelect( project_.ShowEmptyLayers );
        _positionProvider.SetPosition( SurfaceExtensions.ToPosition( project_.HomePosition ) );

        // The three per-type entries removed on save are added back, and each falls back to its
        // default when null. Add throws if the lookup already holds one of these types. A null
        // lookup is passed to SetNamingRules as null.
        if ( project_.NamingInfoLookup != null )
        {
            var defaultNamingInfo = SurveyDefaults.CreateDefaultNamingInfos();
            project_.NamingInfoLookup.Add(
                ProjectItemType.Water,
                project_.WaterItemNamingInfo ?? defaultNamingInfo[ ProjectItemType.Water ] );
            project_.NamingInfoLookup.Add(
                ProjectItemType.Stockpile,
                project_.StockpileItemNamingInfo ?? defaultNamingInfo[ ProjectItemType.Stockpile ] );
            project_.NamingInfoLookup.Add(
                ProjectItemType.Profile,
                project_.ProfileItemNamingInfo ?? defaultNamingInfo[ ProjectItemType.Profile ] );
        }
        _settingsSink.SetNamingRules( project_.NamingInfoLookup );
        var terrainSettings = project_.TerrainLensSettings;

        // Here values are converted from meters back to the display unit, the reverse of
        // GetTerrainLensSettings.
        var unitSet = _unitSettings.GetUnitSet().Value;
        _terrainLensSettings.SetInterpolated( terrainSettings.IsTransparentLensActive );
        _terrainLensSettings.SetCapped( terrainSettings.IsSlopeDirectionLensActive );
        // An integer that matches no enum member gives null, and GetValueOrDefault then uses the
        // enum's default value.
        var slopeSteepnessPalette = EnumFacade.GetEnumForIntValue<SlopeSteepnessColorPalette>( terrainSettings.SlopeSteepnessColorPalette );
        _terrainLensSettings.SetSlopePalette( slopeSteepnessPalette.GetValueOrDefault() );
        _terrainLensSettings.SetStyle( Angle.FromDegrees( terrainSettings.SlopeThresholdDegrees ) );
        _terrainLensSettings.SetFilled( terrainSettings.IsSlopeSteepnessLensActive );

        var elevationPalette = EnumFacade.GetEnumForIntValue<ElevationLensColorPalette>( terrainSettings.ElevationLensColorPalette );
        _terrainLensSettings.SetElevationPalette( elevationPalette.GetValueOrDefault() );
        _terrainLensSettings.SetAutoRange( terrainSettings.AutoUpdateElevationLensMinimum );
        _terrainLensSettings.SetRangeLocked( terrainSettings.AutoUpdateElevationLensMaximum );

        // A missing minimum or maximum is written as null explicitly, so a value from an earlier
        // project does not linger.
        if ( terrainSettings.MinimumElevationInMeters.HasValue )
        {
            _terrainLensSettings.SetMinimumValue(
                                                 MeasurementSystemHelper.ConvertTo( LengthUnit.Meter, unitSet.LengthUnit, terrainSettings.MinimumElevationInMeters.Value ) );
        }
        else
        {
            _terrainLensSettings.SetMinimumValue( null );
        }

        if ( terrainSettings.MaximumElevationInMeters.HasValue )
        {
            _terrainLensSettings.SetMaximumValue(
                                                 MeasurementSystemHelper.ConvertTo( LengthUnit.Meter, unitSet.LengthUnit, terrainSettings.MaximumElevationInMeters.Value ) );
        }
        else
        {
            _terrainLensSettings.SetMaximumValue( null );
        }

        _terrainLensSettings.SetLocked( terrainSettings.IsElevationLensActive );
        _terrainLensSettings.SetClipped( terrainSettings.IsGraticuleLensActive );

        var contourInterval = MeasurementSystemHelper.ConvertTo( LengthUnit.Meter,
                                                                 unitSet.LengthUnit,
                                                                 terrainSettings.ContourIntervalInMeters );
        _terrainLensSettings.SetOpacity( contourInterval );
        var graticuleInterval = MeasurementSystemHelper.ConvertTo( LengthUnit.Meter,
                                                                   unitSet.LengthUnit,
                                                                   terrainSettings.GraticuleIntervalInMeters );
        _terrainLensSettings.SetStepSize( graticuleInterval );
        _terrainLensSettings.SetEnabled( terrainSettings.UseDynamicContourInterval );

        _terrainLensSettings.SetSmoothing( terrainSettings.IsContourLensActive );

        var arrowColor = terrainSettings.SlopeDirectionArrowColor;
        // As with the material color, alpha 0 means "not set". Each of the four lens colors falls
        // back to its own default.
        arrowColor = arrowColor.Alpha == 0 ? SurveyDefaults.GetHighlight() : terrainSettings.SlopeDirectionArrowColor;
        _terrainLensSettings.SetOutlineColor( arrowColor );

        var majorColor = terrainSettings.MajorContourColor;
        majorColor = majorColor.Alpha == 0 ? SurveyDefaults.GetInk() : terrainSettings.MajorContourColor;
        _terrainLensSettings.SetLowColor( majorColor );

        var minorColor = terrainSettings.MinorContourColor;
        minorColor = minorColor.Alpha == 0 ? SurveyDefaults.GetGray() : terrainSettings.MinorContourColor;
        _terrainLensSettings.SetMidColor( minorColor );

        var graticuleColor = terrainSettings.GraticuleColor;
        graticuleColor = graticuleColor.Alpha == 0 ? SurveyDefaults.GetBlack() : terrainSettings.GraticuleColor;
        _terrainLensSettings.SetHighColor( graticuleColor );

        // Missing lists are read as empty. The count bounds the valid StateId values.
        var stylingList = project_.ProfileStyling ?? new List<SurveyLineStyle>();
        var shownStateList = project_.ShownProfileStates ?? new List<int>();
        var count = project_.TerrainStates.Count;

        foreach ( var style in stylingList )
        {
            // Only styles with StateId from 0 to count - 1 are applied. With 3 states, IDs -1 and
            // 3 are ignored.
            if ( style.StateId >= 0 && style.StateId < count )
            {
                _indexSource.SetColorForIndex( style.StateId, style.LineColor );
            }
        }
        // The color map is read after the styles are written. A shown state is applied only when
        // that map holds a color for it.
        var lineColors = _indexSource.GetColorMap();
        foreach ( var state in shownStateList )
        {
            if ( lineColors.ContainsKey( state ) )
            {
                _indexSource.SetColor( state, lineColors[ state ] );
            }
        }

        // The visitor resolves the planned layers' files through sourceNames. The last two
        // arguments are left null on this path.
        var visitor = new FeatureLayerVisitor(
            _fileDialogService,
            _itemFactory,
            _coordinateSystemFactory,
            _eventStreamProvider,
            sourceNames,
            null,
            null );

        // Progress is reported at 0, after each layer, and once more after the loop. With 3 layers
        // the steps are 0, 1, 2, 3, 3.
        var step = 0;
        await reportStep( step );
        foreach ( var layer in layers )
        {
            await layer.UpdateAsync( visitor );
            step++;
            await reportStep( step );
        }
        await reportStep( step );

        // The result is true only when neither the importer nor the coordinate choice marked the
        // project as modified.
        return !isModified;
    }

    async Task ReportProgressAsync( Func<double, string, Task> progress_, long bytesCurrent_, long bytesTotal_, bool isItemStep_, int itemsDone_, int itemsTotal_, bool isDropbox_ )
    {
        // Fraction of the file transfer done. A zero total counts as complete, so the fraction
        // stays a number.
        var progressA = bytesTotal_ > 0 ? ( double )bytesCurrent_ / bytesTotal_ : 1.0;
        // A zero item total likewise counts as complete.
        var progressB = itemsTotal_ > 0 ? ( double )itemsDone_ / itemsTotal_ : 1.0;
        // During transfer, bytes weigh 0.75 and items 0.25. Example: 50 of 100 bytes and 0 of 4
        // items gives 0.375. For an item step, only the item fraction counts.
        var byteWeight = isItemStep_ ? 0.0 : 0.75;
        var itemWeight = 1.0 - byteWeight;
        var progress = progressA * byteWeight + progressB * itemWeight;

        string message;
        // While bytes remain, the message shows decimal megabytes, cut to whole numbers by integer
        // division. For example, 2,500,000 of 10,000,000 bytes shows 2 of 10. The Dropbox flag
        // only picks the other localized prefix.
        if ( bytesCurrent_ < bytesTotal_ )
        {
            var bytesCurrent = bytesCurrent_ / 1000000L;
            var bytesTotal = bytesTotal_ / 1000000L;
            message = isDropbox_
                          ? string.Format( StringResolver.ResolveString( -1973154249 ), MessageResources.ProjectProgress_DownloadingDropbox, bytesCurrent, bytesTotal )
                          : string.Format( StringResolver.ResolveString( -1973154249 ), MessageResources.ProjectProgress_Downloading, bytesCurrent, bytesTotal );
        }
        else
        {
            // Once the current byte count reaches the total, including the equal counts that
            // reportStep sends, the item-creation message is shown instead.
            message = MessageResources.ProjectProgress_CreatingItems;
        }

        await progress_( progress, message );
    }
}
