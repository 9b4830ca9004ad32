/*
 * Keeps recent and shared-with-me project lists for the DorveTo and TerrainCreator products in six
 * list fields, and exposes them as ProjectInfo streams for project browsing. The AccountEvents
 * methods edit a product's list in place and then hand the whole list on, either to the event bus
 * through SetCache or to the catalog through UploadEntries or DownloadEntries. The constructor
 * fills every field with an empty list before subscribing, so those edits never meet a null list.
 * Incoming emissions replace the list fields, and the openable-project streams read those fields
 * each time the connection service emits an account pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.ProductVersion;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Collection;
using DorveTo.Core.Common.Toolkit.Observable;

/// <summary>
/// Implements both AccountEvents, whose methods edit the lists, and IProjectSource, which picks a
/// stream by ProductInfoHelper.Product. Every interface member is implemented explicitly, so
/// callers reach it only through those interfaces.
/// </summary>
internal sealed class RecentProjectStore : AccountEvents, IProjectSource
{
    /// <summary>
    /// Source of the four Dropbox entry streams subscribed in the constructor, and the receiver of
    /// UploadEntries and DownloadEntries.
    /// </summary>
    private readonly IProductCatalog productCatalog;


    /// <summary>
    /// 同步状态管理，用于构建ProjectInfo
    /// </summary>
    private readonly IDropboxService dropboxService;


    /// <summary>
    /// Holds the per-product local recent lists under DrawingSettingKey values. They are read
    /// through Cache and written through SetCache.
    /// </summary>
    private readonly EventBus eventBus;


    /// <summary>
    /// 最近打开过的项目，虚拟测量师专用项目
    /// </summary>
    private List<RecentProjectEntry> recentLocalProjects_DorveTo;

    /// <summary>
    /// 最近打开过的项目，地形创建者专用项目
    /// </summary>
    private List<RecentProjectEntry> recentLocalProjects_TerrainCreator;


    /// <summary>
    /// 最近打开的 Dropbox 项目
    /// </summary>
    private List<DropboxEntry> recentDropboxProjects_TerrainCreator;


    /// <summary>
    /// 最近打开的 Dropbox 项目
    /// </summary>
    private List<DropboxEntry> recentDropboxProjects_DorveTo;


    /// <summary>
    /// 共享给我的项目
    /// </summary>
    private List<DropboxEntry> sharedWithMeProjects_TerrainCreator;


    /// <summary>
    /// 共享给我的项目
    /// </summary>
    private List<DropboxEntry> sharedWithMeProjects_DorveTo;


    /// <summary>
    /// DorveTo local recent entries mapped to ProjectInfo. It is built from the cache stream, not
    /// from the Dropbox list fields.
    /// </summary>
    private readonly IObservable<IReadOnlyList<ProjectInfo>> recentDropboxProjects_DorveTo_Observable;

    /// <summary>
    /// The same mapping for the TerrainCreator setting key. ObserveProjects returns it when that
    /// product runs.
    /// </summary>
    private readonly IObservable<IReadOnlyList<ProjectInfo>> recentDropboxProjects_TerrainCreator_Observable;


    /// <summary>
    /// 最近打开过的项目，失效通知。
    /// </summary>
    private readonly ISubject<ObservableBoolean> recentLocalProjectsInvalidatedSubject;


    /// <summary>
    /// The recent local projects of each product are kept as settings; the recent and
    /// shared-with-me Dropbox projects come from the product catalog and are resolved against the
    /// connected Dropbox accounts. An invalidation of the recent list hands the stored local lists
    /// on again.
    /// </summary>
    public RecentProjectStore(IProductCatalog productCatalog, IDropboxService dropboxService, IDropboxConnectionService connectionService, EventBus eventBus)
    {
        this.productCatalog = productCatalog;
        this.dropboxService = dropboxService;
        this.eventBus = eventBus;
        recentLocalProjectsInvalidatedSubject = new Subject<ObservableBoolean>();

        // Every list starts empty, so AccountEvents calls made before the first cache or catalog
        // emission still find a list to edit.
        SetRecentLocalProjects_DorveTo(new List<RecentProjectEntry>());
        SetRecentLocalProjects_TerrainCreator(new List<RecentProjectEntry>());
        SetRecentDropboxProjects_DorveTo(new List<DropboxEntry>());
        SetRecentDropboxProjects_TerrainCreator(new List<DropboxEntry>());
        SetSharedWithMeProjects_DorveTo(new List<DropboxEntry>());
        SetSharedWithMeProjects_TerrainCreator(new List<DropboxEntry>());

        // Reads each product's local recent list from the event bus under its setting key, with an
        // empty list passed as the default.
        var localDorveTo = eventBus.Cache(DrawingSettingKey.RecentProjectsDorveTo, new List<RecentProjectEntry>());
        var localTerrainCreator = eventBus.Cache(DrawingSettingKey.RecentProjectsTerrainCreator, new List<RecentProjectEntry>());
        // The emitted list instance is stored as is, so RegisterProject and UnregisterProject
        // later mutate that same instance.
        localDorveTo.Subscribe(AddToRecentLocalProjects_DorveTo);
        localTerrainCreator.Subscribe(AddToRecentLocalProjects_TerrainCreator);
        // The catalog streams are wired as follows: folders to DorveTo recent, files to
        // TerrainCreator recent, images to DorveTo shared and models to TerrainCreator shared.
        // Each handler stores a ToList copy.
        productCatalog.ObserveFolders().Subscribe(AddToRecentDropboxProjects_DorveTo);
        productCatalog.ObserveFiles().Subscribe(AddToRecentDropboxProjects_TerrainCreator);
        productCatalog.ObserveImages().Subscribe(AddToSharedWithMeProjects_DorveTo);
        productCatalog.ObserveModels().Subscribe(AddToSharedWithMeProjects_TerrainCreator);

        // Loops over both products, so a single invalidation rewrites both setting keys even if
        // only one product's list changed.
        recentLocalProjectsInvalidatedSubject.Subscribe(_ =>
        {
            foreach (var product in new[] { Product.DorveTo, Product.TerrainCreator })
            {
                eventBus.SetCache(GetRecentProjectInfoListKind(product), GetRecentLocalProjects(product));
            }
        });

        // Uses the single-argument GetProjectInfos, so every item is a Local project with Owner
        // permission and its stored LastOpenedUtc.
        recentDropboxProjects_DorveTo_Observable = localDorveTo.Select(list => GetProjectInfos(list));
        recentDropboxProjects_TerrainCreator_Observable = localTerrainCreator.Select(list => GetProjectInfos(list));

        // The list properties are read inside the Select lambdas, so each pair emission sees the
        // list fields as they are at that moment. A later change to a list shows up only with the
        // next pair.
        var connections = connectionService.ObserveConnectionPairs();
        // DorveTo uses only the team account. A null pair or a null TeamAccount gives empty recent
        // and shared lists.
        ProjectBrowsingOpenableProjectsDto_Combine_Observable = CreateCombineProjectBrowsingObservable(
            connections.Select(pair => GetLocalProjects(pair?.TeamAccount, RecentDropboxProjects_DorveTo)),
            connections.Select(pair => GetSharedWithMeProjects(pair?.TeamAccount, SharedWithMeProjects_DorveTo)));
        // TerrainCreator builds one combined stream for the team account and one for the personal
        // account, then merges them, so projects from both accounts appear in one DTO.
        ProjectBrowsingOpenableProjectsDto_Merge_Observable = CreateMergeProjectBrowsingObservable(
            CreateCombineProjectBrowsingObservable(
                connections.Select(pair => GetLocalProjects(pair?.TeamAccount, RecentDropboxProjects_TerrainCreator)),
                connections.Select(pair => GetSharedWithMeProjects(pair?.TeamAccount, SharedWithMeProjects_TerrainCreator))),
            CreateCombineProjectBrowsingObservable(
                connections.Select(pair => GetLocalShareProjects_PersonalOnly(pair?.PersonalAccount, RecentDropboxProjects_TerrainCreator)),
                connections.Select(pair => GetSharedWithMeProjects_PersonalOnly(pair?.PersonalAccount, SharedWithMeProjects_TerrainCreator))));
    }

    #region 属性方法

    /// <summary>
    /// These getters and setters only read or replace a field reference. Code that captured an
    /// older list keeps that instance after a replace.
    /// </summary>
    private List<RecentProjectEntry> RecentLocalProjects_DorveTo
    {
        get { return recentLocalProjects_DorveTo; }
    }

    private void SetRecentLocalProjects_DorveTo(List<RecentProjectEntry> recentLocalProjects)
    {
        this.recentLocalProjects_DorveTo = recentLocalProjects;
    }


    private List<RecentProjectEntry> RecentLocalProjects_TerrainCreator
    {
        get { return recentLocalProjects_TerrainCreator; }
    }

    private void SetRecentLocalProjects_TerrainCreator(List<RecentProjectEntry> recentLocalProjects)
    {
        this.recentLocalProjects_TerrainCreator = recentLocalProjects;
    }


    private List<DropboxEntry> RecentDropboxProjects_TerrainCreator
    {
        get { return recentDropboxProjects_TerrainCreator; }
    }

    private void SetRecentDropboxProjects_TerrainCreator(List<DropboxEntry> recentDropboxProjects)
    {
        this.recentDropboxProjects_TerrainCreator = recentDropboxProjects;
    }


    private List<DropboxEntry> RecentDropboxProjects_DorveTo
    {
        get { return recentDropboxProjects_DorveTo; }
    }

    private void SetRecentDropboxProjects_DorveTo(List<DropboxEntry> recentDropboxProjects)
    {
        this.recentDropboxProjects_DorveTo = recentDropboxProjects;
    }


    private List<DropboxEntry> SharedWithMeProjects_TerrainCreator
    {
        get { return sharedWithMeProjects_TerrainCreator; }
    }

    private void SetSharedWithMeProjects_TerrainCreator(List<DropboxEntry> sharedWithMeProjects_TerrainCreator)
    {
        this.sharedWithMeProjects_TerrainCreator = sharedWithMeProjects_TerrainCreator;
    }


    private List<DropboxEntry> SharedWithMeProjects_DorveTo
    {
        get { return sharedWithMeProjects_DorveTo; }
    }

    private void SetSharedWithMeProjects_DorveTo(List<DropboxEntry> sharedWithMeProjects_DorveTo)
    {
        this.sharedWithMeProjects_DorveTo = sharedWithMeProjects_DorveTo;
    }


    private IObservable<IReadOnlyList<ProjectInfo>> RecentDropboxProjects_DorveTo_Observable
    {
        get { return recentDropboxProjects_DorveTo_Observable; }
    }

    private IObservable<IReadOnlyList<ProjectInfo>> RecentDropboxProjects_TerrainCreator_Observable
    {
        get { return recentDropboxProjects_TerrainCreator_Observable; }
    }


    private IObservable<OpenableDropboxProjectsDto> ProjectBrowsingOpenableProjectsDto_Combine_Observable { get; }


    private IObservable<OpenableDropboxProjectsDto> ProjectBrowsingOpenableProjectsDto_Merge_Observable { get; }

    #endregion


    /// <summary>
    /// Returns the DorveTo stream whatever the running product is, unlike
    /// IProjectSource.ObserveProjects.
    /// </summary>
    IObservable<IReadOnlyList<ProjectInfo>> AccountEvents.ObserveProjects2()
    {
        return RecentDropboxProjects_DorveTo_Observable;
    }

    /// <summary>
    /// Likewise fixed to the DorveTo team-account stream.
    /// </summary>
    IObservable<OpenableDropboxProjectsDto> AccountEvents.ObserveDropboxProjects()
    {
        return ProjectBrowsingOpenableProjectsDto_Combine_Observable;
    }


    #region 最近打开过的项目

    /// <summary>
    /// Moves or adds a local project to the head of its product's recent list, then stores the
    /// whole list under that product's key.
    /// </summary>
    void AccountEvents.RegisterProject(string localProjectFileFullName, Product product)
    {
        var t = new RecentProjectEntry();
        t.ProjectFileFullName = localProjectFileFullName;
        t.LastOpenedUtc = DateTime.UtcNow;
        // Both lookups throw ArgumentOutOfRangeException for an unknown product before any list is
        // changed.
        List<RecentProjectEntry> recentLocalProjects = GetRecentLocalProjects(product);
        var t2 = GetRecentProjectInfoListKind(product);
        // Paths match ignoring case. Reopening C:\Work\Site.prj while c:\work\site.prj is stored
        // removes the old entry, so the list length is unchanged after the insert.
        recentLocalProjects.RemoveAll(p => string.Equals(p.ProjectFileFullName, localProjectFileFullName, StringComparison.OrdinalIgnoreCase));
        recentLocalProjects.Insert(0, t);
        // The fresh entry is at index 0 before KeepFirst(100) runs, so it survives any trimming of
        // older entries.
        recentLocalProjects.KeepFirst(100);
        eventBus.SetCache(t2, recentLocalProjects);
    }

    void AccountEvents.UnregisterProject(string localProjectFileFullName, Product product)
    {
        // Removal uses the same case-insensitive match as RegisterProject. A path not in the list
        // leaves the list unchanged, but it is still written back.
        var recentLocalProjects = GetRecentLocalProjects(product);
        var recentProjectInfoListKind = GetRecentProjectInfoListKind(product);
        recentLocalProjects.RemoveAll(p => string.Equals(p.ProjectFileFullName, localProjectFileFullName, StringComparison.OrdinalIgnoreCase));
        eventBus.SetCache(recentProjectInfoListKind, recentLocalProjects);
    }


    #region 最近打开的Dropbox文件
    /// <summary>
    /// Uses the same move-to-front steps as RegisterProject, but on the product's recent Dropbox
    /// list, matched by the path relative to the Dropbox root.
    /// </summary>
    void AccountEvents.PinProject(string dropboxRelativeProjectFileFullName, Product product)
    {
        var t = new DropboxEntry { ProjectFileRelativeToRootName = dropboxRelativeProjectFileFullName, LastOpenedUtc = DateTime.UtcNow };
        List<DropboxEntry> list;
        switch (product)
        {
            case Product.DorveTo:
                list = RecentDropboxProjects_DorveTo;
                break;
            case Product.TerrainCreator:
                list = RecentDropboxProjects_TerrainCreator;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(product), product, null);
        }

        list.RemoveAll(p => string.Equals(p.ProjectFileRelativeToRootName, dropboxRelativeProjectFileFullName, StringComparison.OrdinalIgnoreCase));
        list.Insert(0, t);
        list.KeepFirst(100);
        // The list edited here is the copy stored by an AddToRecentDropboxProjects handler, so the
        // catalog learns of the change only through this call.
        productCatalog.UploadEntries(list, product);
    }

    /// <summary>
    /// Mirrors PinProject, but edits the shared-with-me list and hands it to DownloadEntries. The
    /// timestamp is taken once into utcNow.
    /// </summary>
    void AccountEvents.UnpinProject(string dropboxRelativeProjectFileFullName, Product product)
    {
        DateTime utcNow = DateTime.UtcNow;
        var t = new DropboxEntry { ProjectFileRelativeToRootName = dropboxRelativeProjectFileFullName, LastOpenedUtc = utcNow };
        List<DropboxEntry> list;
        switch (product)
        {
            case Product.DorveTo:
                list = SharedWithMeProjects_DorveTo;
                break;
            case Product.TerrainCreator:
                list = SharedWithMeProjects_TerrainCreator;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(product), product, null);
        }

        list.RemoveAll(p => string.Equals(p.ProjectFileRelativeToRootName, dropboxRelativeProjectFileFullName, StringComparison.OrdinalIgnoreCase));
        list.Insert(0, t);
        list.KeepFirst(100);
        productCatalog.DownloadEntries(list, product);
    }


    /// <summary>
    /// Only removes the matching entry from the recent Dropbox list. Nothing is inserted, so the
    /// list shrinks by one when a match exists.
    /// </summary>
    void AccountEvents.RenameProject(string dropboxRelativeProjectFileFullName, Product product)
    {
        List<DropboxEntry> recentDropboxProjects;
        switch (product)
        {
            case Product.DorveTo:
                recentDropboxProjects = RecentDropboxProjects_DorveTo;
                break;
            case Product.TerrainCreator:
                recentDropboxProjects = RecentDropboxProjects_TerrainCreator;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(product), product, null);
        }

        recentDropboxProjects.RemoveAll(p => string.Equals(p.ProjectFileRelativeToRootName, dropboxRelativeProjectFileFullName, StringComparison.OrdinalIgnoreCase));
        productCatalog.UploadEntries(recentDropboxProjects, product);
    }

    /// <summary>
    /// The same removal, on the shared-with-me list, handed on through DownloadEntries.
    /// </summary>
    void AccountEvents.DeleteProject(string dropboxRelativeProjectFileFullName, Product product)
    {
        List<DropboxEntry> sharedWithMeDropboxProjects;
        switch (product)
        {
            case Product.DorveTo:
                sharedWithMeDropboxProjects = SharedWithMeProjects_DorveTo;
                break;
            case Product.TerrainCreator:
                sharedWithMeDropboxProjects = SharedWithMeProjects_TerrainCreator;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(product), product, null);
        }

        sharedWithMeDropboxProjects.RemoveAll(p => string.Equals(p.ProjectFileRelativeToRootName, dropboxRelativeProjectFileFullName, StringComparison.OrdinalIgnoreCase));
        productCatalog.DownloadEntries(sharedWithMeDropboxProjects, product);
    }
    #endregion


    /// <summary>
    /// Raises the invalidation subject, and the constructor's handler does the writing. No list is
    /// emptied here.
    /// </summary>
    void AccountEvents.ClearRecent()
    {
        ((IObserver<ObservableBoolean>)recentLocalProjectsInvalidatedSubject).OnNext(ObservableBoolean.Default);
    }

    /// <summary>
    /// Hands an empty recent Dropbox list for each product to UploadEntries. The in-memory lists
    /// are replaced only when the catalog streams emit again.
    /// </summary>
    void AccountEvents.RefreshCatalog()
    {
        productCatalog.UploadEntries(new List<DropboxEntry>(), Product.TerrainCreator);
        productCatalog.UploadEntries(new List<DropboxEntry>(), Product.DorveTo);
    }

    void AccountEvents.RefreshDropboxProjects()
    {
        // Clears the stored shared-with-me lists of both products.
        productCatalog.DownloadEntries(new List<DropboxEntry>(), Product.TerrainCreator);
        productCatalog.DownloadEntries(new List<DropboxEntry>(), Product.DorveTo);
    }
    #endregion


    /// <summary>
    /// Chooses by ProductInfoHelper.Product. Any other value throws ArgumentOutOfRangeException.
    /// </summary>
    IObservable<IReadOnlyList<ProjectInfo>> IProjectSource.ObserveProjects()
    {
        switch (ProductInfoHelper.Product)
        {
            case Product.DorveTo:
                return RecentDropboxProjects_DorveTo_Observable;
            case Product.TerrainCreator:
                return RecentDropboxProjects_TerrainCreator_Observable;
        }

        throw new ArgumentOutOfRangeException();
    }


    /// <summary>
    /// DorveTo gets the team-only combined stream, and TerrainCreator gets the merged
    /// team-plus-personal stream.
    /// </summary>
    IObservable<OpenableDropboxProjectsDto> IProjectSource.ObserveOpenableDropboxProjects()
    {
        switch (ProductInfoHelper.Product)
        {
            case Product.DorveTo:
                return ProjectBrowsingOpenableProjectsDto_Combine_Observable;
            case Product.TerrainCreator:
                return ProjectBrowsingOpenableProjectsDto_Merge_Observable;
        }

        throw new ArgumentOutOfRangeException();
    }


    /// <summary>
    /// Returns the live list field, not a copy, so callers edit the stored list in place.
    /// </summary>
    private List<RecentProjectEntry> GetRecentLocalProjects(Product product)
    {
        switch (product)
        {
            case Product.DorveTo:
                return RecentLocalProjects_DorveTo;
            case Product.TerrainCreator:
                return RecentLocalProjects_TerrainCreator;
        }

        throw new ArgumentOutOfRangeException(nameof(product), product, null);
    }

    /// <summary>
    /// Maps a product to the setting key its local recent list is stored under. The constructor's
    /// Cache calls use the same keys.
    /// </summary>
    private static DrawingSettingKey GetRecentProjectInfoListKind(Product product)
    {
        switch (product)
        {
            case Product.DorveTo:
                return DrawingSettingKey.RecentProjectsDorveTo;
            case Product.TerrainCreator:
                return DrawingSettingKey.RecentProjectsTerrainCreator;
        }

        throw new ArgumentOutOfRangeException(nameof(product), product, null);
    }


    /// <summary>
    /// 合并两个列表时，根据LastOpened降序排序。
    /// </summary>
    private static IObservable<OpenableDropboxProjectsDto> CreateMergeProjectBrowsingObservable(IObservable<OpenableDropboxProjectsDto> teamProjectsObservable, IObservable<OpenableDropboxProjectsDto> personalProjectsObservable)
    {
        // The two single-side selectors pass a DTO through unchanged. The combining function
        // concatenates the team lists before the personal ones and then re-sorts each list.
        return teamProjectsObservable.MergeOrCombineLatest(personalProjectsObservable, p => p, q => q, (x, y) =>
        {
            var r = new OpenableDropboxProjectsDto();
            r.RecentDropboxProjects = x.RecentDropboxProjects.Concat(y.RecentDropboxProjects).OrderByDescending(s => s.LastOpened).ToList();
            r.SharedWithMeProjects = x.SharedWithMeProjects.Concat(y.SharedWithMeProjects).OrderByDescendingNullFirst(s => s.LastOpened).ToList();
            return r;
        });
    }


    private static IObservable<OpenableDropboxProjectsDto> CreateCombineProjectBrowsingObservable(
        IObservable<IReadOnlyList<ProjectInfo>> ownRecentProjectsObservable,
        IObservable<IReadOnlyList<ProjectInfo>> sharedWithMeProjectsObservable)
    {
        // The first two functions build a DTO from one side alone and leave the other list empty.
        // The third function joins both sides.
        return ownRecentProjectsObservable.MergeOrCombineLatest(sharedWithMeProjectsObservable, r =>
        {
            var dto = new OpenableDropboxProjectsDto();
            dto.RecentDropboxProjects = r.OrderByDescending(t => t.LastOpened).ToList();
            dto.SharedWithMeProjects = new List<ProjectInfo>();
            return dto;
        }, s =>
        {
            var dto = new OpenableDropboxProjectsDto
            {
                RecentDropboxProjects = new List<ProjectInfo>()
            };
            dto.SharedWithMeProjects = s.OrderByDescendingNullFirst(t => t.LastOpened).ToList();
            return dto;
        }, (x, y) =>
        {
            IReadOnlyList<ProjectInfo> readOnlyList = y;
            // Keys are lower-cased local paths. ToDictionary throws ArgumentException if two
            // shared entries differ only by case, because they would share a key.
            var dictionary = readOnlyList.ToDictionary(p => p.LocalFileFullName.ToLower(), p => p);
            // Example: a recent C:\Box\Site.prj opened at 09:00 and a shared c:\box\site.prj both
            // key to c:\box\site.prj. The recent item takes the shared item's Permission, and the
            // shared item takes LastOpened 09:00. Both objects are changed in place.
            foreach (var projectInfo in x)
            {
                var text = projectInfo.LocalFileFullName.ToLower();
                if (dictionary.ContainsKey(text))
                {
                    var projectInfo2 = dictionary[text];
                    projectInfo.Permission = projectInfo2.Permission;
                    projectInfo2.LastOpened = projectInfo.LastOpened;
                }
            }

            var dto = new OpenableDropboxProjectsDto();
            dto.RecentDropboxProjects = x.OrderByDescending(t => t.LastOpened).ToList();
            // The shared output holds every shared entry, matched or not. Recent entries without a
            // shared match keep their own Permission.
            dto.SharedWithMeProjects = dictionary.Values.OrderByDescendingNullFirst(t => t.LastOpened).ToList();
            return dto;
        });
    }


    /// <summary>
    /// A local entry is always Owner and Synced. The full path fills both the first and third
    /// ProjectInfo arguments, and the relative path is null. For D:\Jobs\site.prj the file name is
    /// site.prj.
    /// </summary>
    private static ProjectInfo CreateLocalProjectInfo(RecentProjectEntry recentProjectEntry)
    {
        var fileName = Path.GetFileName(recentProjectEntry.ProjectFileFullName);
        return new ProjectInfo(recentProjectEntry.ProjectFileFullName, fileName, recentProjectEntry.ProjectFileFullName, null, recentProjectEntry.LastOpenedUtc,
            ProjectStorageType.Local, SyncStatus.Synced, AccessPermission.Owner);
    }

    private static IReadOnlyList<ProjectInfo> GetProjectInfos(IReadOnlyList<RecentProjectEntry> recentProjectEntries)
    {
        // Produces one ProjectInfo per entry, in the same order, with no filtering.
        return recentProjectEntries.Select(CreateLocalProjectInfo).ToList();
    }

    private IReadOnlyList<ProjectInfo> GetProjectInfos(IReadOnlyList<DropboxEntry> recentProjects, string parentDataDirectoryFullPath, DropboxAccountType dropboxAccountType, string accountName)
    {
        // Entries whose ProjectInfo constructor failed come back null and are dropped. A missing
        // permission instead throws out of this call.
        return recentProjects
            .Select(recentDropboxProject => GetProjectMetaData_DorveTo(recentDropboxProject, parentDataDirectoryFullPath, dropboxAccountType, accountName))
            .Where(projectInfo => projectInfo != null)
            .ToList();
    }

    private ProjectInfo GetProjectMetaData_DorveTo(DropboxEntry recentDropboxProject, string parentDataDirectoryFullPath, DropboxAccountType dropboxAccountType, string accountName)
    {
        return GetProjectMetaData_DorveTo(recentDropboxProject.ProjectFileRelativeToRootName, new DateTime?(recentDropboxProject.LastOpenedUtc), parentDataDirectoryFullPath, dropboxAccountType, accountName);
    }

    /// <summary>
    /// Resolves one Dropbox-relative path to a ProjectInfo. The local path sits under the given
    /// root, the permission comes from dropboxService, the display name is prefixed by accountName,
    /// and the storage type follows the account type.
    /// </summary>
    private ProjectInfo GetProjectMetaData_DorveTo(string relativeToRootName, DateTime? lastOpenedUtc, string parentDataDirectoryFullPath, DropboxAccountType dropboxAccountType, string accountName)
    {
        var localPathForRelativeToRootPath_RAW = LocalDropboxPathHelper.GetLocalPathForRelativeToRootPath_RAW(parentDataDirectoryFullPath, relativeToRootName);
        var num = dropboxService.GetAccessPermission(dropboxAccountType, localPathForRelativeToRootPath_RAW);
        // A null permission throws InvalidOperationException outside the try below, so it ends the
        // whole GetProjectInfos call rather than skipping one entry.
        if (num == null)
        {
            throw new InvalidOperationException("Fatal error: sync status could not be found for project [" + relativeToRootName + "], possibly DropboxRoot folder changed C06AA3B3");
        }

        // The display name is the account name followed directly by the display form of the
        // relative path. No separator is added here.
        var arg = accountName + LocalDropboxPathHelper.GetDropboxRelativeToRootPathForRelativePathForDisplay(relativeToRootName);
        ProjectStorageType projectStorageType;
        // Only Team and Personal are accepted. Any other account type throws
        // ArgumentOutOfRangeException.
        if (dropboxAccountType != DropboxAccountType.Team)
        {
            if (dropboxAccountType != DropboxAccountType.Personal)
            {
                throw new ArgumentOutOfRangeException(nameof(dropboxAccountType), dropboxAccountType, null);
            }

            projectStorageType = ProjectStorageType.DropboxPersonal;
        }
        else
        {
            projectStorageType = ProjectStorageType.DropboxTeam;
        }

        // A failure in the ProjectInfo constructor becomes null, so the callers' null filters skip
        // that single entry.
        try
        {
            return new ProjectInfo(localPathForRelativeToRootPath_RAW, Path.GetFileName(localPathForRelativeToRootPath_RAW), arg, relativeToRootName, lastOpenedUtc, projectStorageType,
                SyncStatus.Synced, num.Value);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Runs the scan on the thread pool. Any exception is caught and yields result, which is still
    /// empty then, because items are added only after the loop.
    /// </summary>
    private Task<List<ProjectInfo>> ScanDropboxProjectsAsync(DropboxAccountType dropboxAccountType, string dropboxRootDirectoryFullName, string accountName, Product product)
    {
        return Task.Run(async () =>
        {
            var result = new List<ProjectInfo>();
            try
            {
                using (ILogger3.StartWithDefaults("GetLocalProjectInfosOrderedByLastOpenedUtc"))
                {
                    IReadOnlyList<string> localFileNames;
                    using (ILogger3.Start(StringResolver.ResolveString(-1973058877)))
                    {
                        // Directory.GetFiles with SearchOption.AllDirectories walks every
                        // subfolder of the root, matching names that end in the product name.
                        var searchPattern = "*" + ProductSettings.GetProductName(product);
                        localFileNames = Directory.GetFiles(dropboxRootDirectoryFullName, searchPattern, SearchOption.AllDirectories).ToList();
                    }

                    using (ILogger3.Start("listRecentEntries"))
                    {
                        // The awaited ResetAccountAsync finishes before any permission lookup in
                        // the loop below.
                        await dropboxService.ResetAccountAsync(dropboxAccountType);
                    }

                    var list = new List<ProjectInfo>();
                    foreach (var localFileName in localFileNames)
                    {
                        var relativeToRootPathForLocalPath = LocalDropboxPathHelper.GetRelativeToRootPathForLocalPath_RAW(dropboxRootDirectoryFullName, localFileName);
                        // Scanned files have no last-opened time, so null is passed. A null
                        // permission throws here, and the catch then returns an empty result for
                        // the whole scan.
                        var projectMetaData = GetProjectMetaData_DorveTo(relativeToRootPathForLocalPath, null, dropboxRootDirectoryFullName, dropboxAccountType, accountName);
                        // Keeps only resolved projects whose Permission is not None.
                        if (projectMetaData != null && projectMetaData.Permission != AccessPermission.None) list.Add(projectMetaData);
                    }

                    result.AddRange(list);
                    return result;
                }
            }
            catch (Exception)
            {
            }

            return result;
        });
    }

    /// <summary>
    /// The local handlers keep the emitted instance, while the Dropbox handlers below store a
    /// ToList copy.
    /// </summary>
    private void AddToRecentLocalProjects_DorveTo(List<RecentProjectEntry> localProjects)
    {
        SetRecentLocalProjects_DorveTo(localProjects);
    }

    private void AddToRecentLocalProjects_TerrainCreator(List<RecentProjectEntry> localProjects)
    {
        SetRecentLocalProjects_TerrainCreator(localProjects);
    }

    private void AddToRecentDropboxProjects_TerrainCreator(List<DropboxEntry> recentProjects)
    {
        // ToList makes a new list, so edits from PinProject or RenameProject never touch the
        // instance the catalog emitted.
        SetRecentDropboxProjects_TerrainCreator(recentProjects.ToList());
    }

    private void AddToRecentDropboxProjects_DorveTo(List<DropboxEntry> recentProjects)
    {
        SetRecentDropboxProjects_DorveTo(recentProjects.ToList());
    }

    /// <summary>
    /// Resolves the recent list against the team account. A null connection gives an empty list.
    /// </summary>
    private IReadOnlyList<ProjectInfo> GetLocalProjects(DropboxConnection connection, List<DropboxEntry> recentProjects)
    {
        if (connection == null)
        {
            return new List<ProjectInfo>();
        }

        return GetProjectInfos(recentProjects, connection.DropboxRootDirectoryFullName, DropboxAccountType.Team, connection.AccountName);
    }

    /// <summary>
    /// The same team-account resolution, for the shared-with-me list.
    /// </summary>
    private IReadOnlyList<ProjectInfo> GetSharedWithMeProjects(DropboxConnection dropboxConnection, List<DropboxEntry> sharedWithMeProjects)
    {
        if (dropboxConnection == null)
        {
            return new List<ProjectInfo>();
        }

        return GetProjectInfos(sharedWithMeProjects, dropboxConnection.DropboxRootDirectoryFullName, DropboxAccountType.Team, dropboxConnection.AccountName);
    }

    private void AddToSharedWithMeProjects_TerrainCreator(List<DropboxEntry> sharedWithMeProjects)
    {
        SetSharedWithMeProjects_TerrainCreator(sharedWithMeProjects.ToList());
    }

    private void AddToSharedWithMeProjects_DorveTo(List<DropboxEntry> sharedWithMeProjects)
    {
        SetSharedWithMeProjects_DorveTo(sharedWithMeProjects.ToList());
    }

    /// <summary>
    /// Personal-account counterparts, used only by the TerrainCreator merged stream.
    /// </summary>
    private IReadOnlyList<ProjectInfo> GetLocalShareProjects_PersonalOnly(DropboxConnection connection, List<DropboxEntry> recentProjects)
    {
        if (connection == null)
        {
            return new List<ProjectInfo>();
        }

        return GetProjectInfos(recentProjects, connection.DropboxRootDirectoryFullName, DropboxAccountType.Personal, connection.AccountName);
    }

    private IReadOnlyList<ProjectInfo> GetSharedWithMeProjects_PersonalOnly(DropboxConnection dropboxConnection, List<DropboxEntry> sharedWithMeProjects)
    {
        if (dropboxConnection == null)
        {
            return new List<ProjectInfo>();
        }

        return GetProjectInfos(sharedWithMeProjects, dropboxConnection.DropboxRootDirectoryFullName, DropboxAccountType.Personal, dropboxConnection.AccountName);
    }
}
