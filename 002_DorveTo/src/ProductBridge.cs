/*
 * Stores per-product project paths and entry lists as EventBus cache entries keyed by
 * SecondarySetting, and hands out cached observables for reading them back. Each per-product
 * method picks one of two settings by the Product value and writes the argument with SetCache; any
 * other Product value throws before anything is written. The recently opened paths also live in an
 * in-memory list that the cache subscription replaces and that SelectFolder and OpenFolder edit
 * before writing the whole list back, each path passed through m_StringDataStore on the way out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using DorveTo.Core.Common.Domain.ProductVersion;

internal sealed class ProductBridge
    : IProductCatalog
{
    /// <summary>
    /// Converts every recently opened path before it is written to the cache.
    /// </summary>
    private readonly SecureStringBridge m_StringDataStore;
    private readonly AppCredentials m_AppCredentials;
    private readonly EventBus m_EventBus;
    private readonly SecondarySetting m_PrimarySetting;
    private readonly SecondarySetting m_SecondarySetting;
    private readonly IObservable<string> m_ProjectSelectedSubject;
    private readonly IObservable<string> m_ProjectCreatedSubject;
    private readonly IObservable<string> m_ProjectSavedSubject;
    private readonly IObservable<string> m_ProjectFileOpenedSubject;
    /// <summary>
    /// Not readonly because SetM_RecentlyOpenedProjectPathListBySerialization swaps in a new list
    /// on every value the cache emits.
    /// </summary>
    private List<string> m_RecentlyOpenedProjectPathList;
    private readonly IObservable<string> m_ProjectCurrentlySavingPreprocessSubject;
    private readonly IObservable<string> m_ProjectCurrentlySavingPostprocessSubject;
    private readonly IObservable<IEnumerable<string>> m_RecentlyOpenedProjectsListChangedSubject;
    private readonly IObservable<List<DropboxEntry>> m_DorveToReferenceVertexListChangedSubject;
    private readonly IObservable<List<DropboxEntry>> m_TerrainCreatorReferenceVertexListChangedSubject;
    private readonly IObservable<List<DropboxEntry>> m_DorveToAntennaVertexListChangedSubject;
    private readonly IObservable<List<DropboxEntry>> m_TerrainCreatorAntennaVertexListChangedSubject;
    private readonly string m_ProductApplicationDataFilePath;

    /// <summary>
    /// The catalog keeps its lists as settings: the Dropbox project lists of each product, and the
    /// recently opened paths, read back as they were stored.
    /// </summary>
    public ProductBridge(EventBus eventBus)
    {
        m_EventBus = eventBus;
        // Passed as a method group, so the SecureStringBridge decides when GetInitialPassword
        // runs.
        m_StringDataStore = new SecureStringBridge(GetInitialPassword);
        m_RecentlyOpenedProjectPathList = new List<string>();
        // Each cached entry list is seeded with an empty List, the same type UploadEntries and
        // DownloadEntries later write.
        m_DorveToReferenceVertexListChangedSubject = eventBus.Cache(SecondarySetting.DorveToReferenceVertexList, new List<DropboxEntry>());
        m_TerrainCreatorReferenceVertexListChangedSubject = eventBus.Cache(SecondarySetting.TerrainCreatorReferenceVertexList, new List<DropboxEntry>());
        m_DorveToAntennaVertexListChangedSubject = eventBus.Cache(SecondarySetting.DorveToAntennaVertexList, new List<DropboxEntry>());
        m_TerrainCreatorAntennaVertexListChangedSubject = eventBus.Cache(SecondarySetting.TerrainCreatorAntennaVertexList, new List<DropboxEntry>());
        // The observable itself is not kept; each emitted array replaces the in-memory list,
        // starting from an empty array seed.
        eventBus.Cache(SecondarySetting.RecentlyOpenedProjectPathList, new string[0]).Subscribe(SetM_RecentlyOpenedProjectPathListBySerialization);
    }

    private IObservable<string> ProjectSelectedSubject => m_ProjectSelectedSubject;
    private IObservable<string> ProjectCreatedSubject => m_ProjectCreatedSubject;
    private IObservable<string> ProjectSavedSubject => m_ProjectSavedSubject;
    private IObservable<string> ProjectFileOpenedSubject => m_ProjectFileOpenedSubject;
    private IObservable<string> ProjectCurrentlySavingPreprocessSubject => m_ProjectCurrentlySavingPreprocessSubject;
    private IObservable<string> ProjectCurrentlySavingPostprocessSubject => m_ProjectCurrentlySavingPostprocessSubject;
    private IObservable<IEnumerable<string>> RecentlyOpenedProjectsListChangedSubject => m_RecentlyOpenedProjectsListChangedSubject;
    private IObservable<List<DropboxEntry>> DorveToReferenceVertexListChangedSubject => m_DorveToReferenceVertexListChangedSubject;
    private IObservable<List<DropboxEntry>> TerrainCreatorReferenceVertexListChangedSubject => m_TerrainCreatorReferenceVertexListChangedSubject;
    private IObservable<List<DropboxEntry>> DorveToAntennaVertexListChangedSubject => m_DorveToAntennaVertexListChangedSubject;
    private IObservable<List<DropboxEntry>> TerrainCreatorAntennaVertexListChangedSubject => m_TerrainCreatorAntennaVertexListChangedSubject;

    private List<string> RecentlyOpenedProjectPathList
    {
        get { return m_RecentlyOpenedProjectPathList; }
        set { m_RecentlyOpenedProjectPathList = value; }
    }

    /// <summary>
    /// These interface members return the private observables one to one, as paired here and not by
    /// their names.
    /// </summary>
    IObservable<string> IProductCatalog.ObserveStatus() => ProjectSelectedSubject;
    IObservable<string> IProductCatalog.ObserveError() => ProjectCreatedSubject;
    IObservable<string> IProductCatalog.ObserveRootPath() => ProjectSavedSubject;
    IObservable<string> IProductCatalog.ObserveTeamPath() => ProjectFileOpenedSubject;
    IObservable<IEnumerable<string>> IProductCatalog.ObserveNames() => RecentlyOpenedProjectsListChangedSubject;
    /// <summary>
    /// These four return the cached entry-list observables created in the constructor.
    /// </summary>
    IObservable<List<DropboxEntry>> IProductCatalog.ObserveFolders() => DorveToReferenceVertexListChangedSubject;
    IObservable<List<DropboxEntry>> IProductCatalog.ObserveFiles() => TerrainCreatorReferenceVertexListChangedSubject;
    IObservable<List<DropboxEntry>> IProductCatalog.ObserveImages() => DorveToAntennaVertexListChangedSubject;
    IObservable<List<DropboxEntry>> IProductCatalog.ObserveModels() => TerrainCreatorAntennaVertexListChangedSubject;
    IObservable<string> IProductCatalog.ObservePersonalPath() => ProjectCurrentlySavingPreprocessSubject;
    IObservable<string> IProductCatalog.ObserveCurrentPath() => ProjectCurrentlySavingPostprocessSubject;

    private static SecureString GetInitialPassword()
    {
        // The cast throws InvalidCastException if the reader returns anything other than a
        // SecureString.
        return (SecureString)ResourceLoader.CreateReader().Read(ResourceLoader.GetResourceStream(), string.Empty, null);
    }

    private string[] GetRecentlyOpenedProjectPathListForSerialization()
    {
        List<string> projectPathList = RecentlyOpenedProjectPathList;
        // Produces one element per stored path, in list order, so the written array has the list's
        // length.
        return projectPathList
            .Select(ConvertFromVmProjectPathToAppDataPath)
            .ToArray();
    }

    private void SetM_RecentlyOpenedProjectPathListBySerialization(IEnumerable<string> recentlyOpenedProjectPathList)
    {
        // ToList copies the emitted sequence, so later Add and Remove calls never change the value
        // the cache emitted.
        RecentlyOpenedProjectPathList = recentlyOpenedProjectPathList.ToList();
    }

    private string ConvertFromVmProjectPathToAppDataPath(string vmProjectPath)
    {
        // Null and empty paths become null instead of being dropped, keeping each written position
        // matched to the list.
        if (!string.IsNullOrEmpty(vmProjectPath))
        {
            return m_StringDataStore.InvokeMethod(vmProjectPath);
        }

        return null;
    }

    void IProductCatalog.SelectFolder(string recentlyOpenedProjectPath)
    {
        // Add does not check for an existing entry, so selecting the same path twice stores it
        // twice.
        RecentlyOpenedProjectPathList.Add(recentlyOpenedProjectPath);
        string[] recentlyOpenedProjectPathListForSerialization = GetRecentlyOpenedProjectPathListForSerialization();
        // The whole converted list is written each time, not only the added path.
        m_EventBus.SetCache(SecondarySetting.RecentlyOpenedProjectPathList, recentlyOpenedProjectPathListForSerialization);
    }

    void IProductCatalog.OpenFolder(string recentlyOpenedProjectPath)
    {
        // List.Remove drops only the first equal entry and does nothing if none matches, yet the
        // list is still written back.
        RecentlyOpenedProjectPathList.Remove(recentlyOpenedProjectPath);
        string[] recentlyOpenedProjectPathListForSerialization = GetRecentlyOpenedProjectPathListForSerialization();
        m_EventBus.SetCache(SecondarySetting.RecentlyOpenedProjectPathList, recentlyOpenedProjectPathListForSerialization);
    }

    void IProductCatalog.Upload(string projectPath, Product product)
    {
        SecondarySetting setting;
        // Writes the path under the chosen product's ProjectCreated setting.
        switch (product)
        {
            case Product.DorveTo:
                {
                    setting = SecondarySetting.DorveToProjectCreated;
                    break;
                }
            case Product.TerrainCreator:
                {
                    setting = SecondarySetting.TerrainCreatorProjectCreated;
                    break;
                }
            default:
                {
                    throw new System.ArgumentOutOfRangeException(nameof(product), product, null);
                }
        }

        // Reached only for the two handled products, so an unknown Product leaves the cache
        // unchanged.
        m_EventBus.SetCache(setting, projectPath);
    }

    void IProductCatalog.Download(string projectPath, Product product)
    {
        // Writes the path under the chosen product's ProjectSelected setting.
        SecondarySetting setting;
        switch (product)
        {
            case Product.DorveTo:
                {
                    setting = SecondarySetting.DorveToProjectSelected;
                    break;
                }
            case Product.TerrainCreator:
                {
                    setting = SecondarySetting.TerrainCreatorProjectSelected;
                    break;
                }
            default:
                {
                    throw new System.ArgumentOutOfRangeException(nameof(product), product, null);
                }
        }

        m_EventBus.SetCache(setting, projectPath);
    }

    void IProductCatalog.Delete(string projectPath, Product product)
    {
        // Writes the path under the chosen product's ProjectSaved setting.
        SecondarySetting setting;
        switch (product)
        {
            case Product.DorveTo:
                {
                    setting = SecondarySetting.DorveToProjectSaved;
                    break;
                }
            case Product.TerrainCreator:
                {
                    setting = SecondarySetting.TerrainCreatorProjectSaved;
                    break;
                }
            default:
                {
                    throw new System.ArgumentOutOfRangeException(nameof(product), product, null);
                }
        }

        m_EventBus.SetCache(setting, projectPath);
    }

    void IProductCatalog.Rename(string projectFilePath, Product product)
    {
        // Writes the path under the chosen product's ProjectFileOpened setting.
        SecondarySetting setting;
        switch (product)
        {
            case Product.DorveTo:
                {
                    setting = SecondarySetting.DorveToProjectFileOpened;
                    break;
                }
            case Product.TerrainCreator:
                {
                    setting = SecondarySetting.TerrainCreatorProjectFileOpened;
                    break;
                }
            default:
                {
                    throw new System.ArgumentOutOfRangeException(nameof(product), product, null);
                }
        }

        m_EventBus.SetCache(setting, projectFilePath);
    }

    void IProductCatalog.UploadEntries(IEnumerable<DropboxEntry> currentlyOpenedReferenceVertexList, Product product)
    {
        switch (product)
        {
            case Product.DorveTo:
                {
                    // ToList snapshots the caller's sequence so later changes to it do not reach
                    // the cache; a null sequence throws ArgumentNullException.
                    m_EventBus.SetCache(SecondarySetting.DorveToReferenceVertexList, currentlyOpenedReferenceVertexList.ToList());
                    break;
                }
            case Product.TerrainCreator:
                {
                    m_EventBus.SetCache(SecondarySetting.TerrainCreatorReferenceVertexList, currentlyOpenedReferenceVertexList.ToList());
                    break;
                }
            default:
                {
                    throw new System.ArgumentOutOfRangeException(nameof(product), product, null);
                }
        }
    }

    void IProductCatalog.DownloadEntries(IEnumerable<DropboxEntry> currentlyOpenedAntennaVertexList, Product product)
    {
        switch (product)
        {
            case Product.DorveTo:
                {
                    // Same as UploadEntries, but writes to the antenna lists, matching the
                    // observables ObserveImages and ObserveModels return.
                    m_EventBus.SetCache(SecondarySetting.DorveToAntennaVertexList, currentlyOpenedAntennaVertexList.ToList());
                    break;
                }
            case Product.TerrainCreator:
                {
                    m_EventBus.SetCache(SecondarySetting.TerrainCreatorAntennaVertexList, currentlyOpenedAntennaVertexList.ToList());
                    break;
                }
            default:
                {
                    throw new System.ArgumentOutOfRangeException(nameof(product), product, null);
                }
        }
    }

    /// <summary>
    /// These four pass both products' settings and let SetProductPath choose one.
    /// </summary>
    void IProductCatalog.SetCurrentTeamProjectPath(string path, Product product) => SetProductPath(SecondarySetting.DorveToTeamProjectPath, SecondarySetting.TerrainCreatorTeamProjectPath, path, product);

    void IProductCatalog.SetCurrentPersonalProjectPath(string path, Product product) => SetProductPath(SecondarySetting.DorveToPersonalProjectPath, SecondarySetting.TerrainCreatorPersonalProjectPath, path, product);

    void IProductCatalog.SaveTeamRelativePath(string path, Product product) => SetProductPath(SecondarySetting.DorveToTeamRelativePath, SecondarySetting.TerrainCreatorTeamRelativePath, path, product);

    void IProductCatalog.SavePersonalRelativePath(string path, Product product) => SetProductPath(SecondarySetting.DorveToPersonalRelativePath, SecondarySetting.TerrainCreatorPersonalRelativePath, path, product);

    /// <summary>
    /// Writes path under dorveToSetting or terrainCreatorSetting by product; any other value throws
    /// and nothing is written.
    /// </summary>
    private void SetProductPath(SecondarySetting dorveToSetting, SecondarySetting terrainCreatorSetting, string path, Product product)
    {
        switch (product)
        {
            case Product.DorveTo:
                m_EventBus.SetCache(dorveToSetting, path);
                break;
            case Product.TerrainCreator:
                m_EventBus.SetCache(terrainCreatorSetting, path);
                break;
            default:
                throw new System.ArgumentOutOfRangeException(nameof(product), product, null);
        }
    }
}
