/*
 * Manages the company logo setting: it checks a chosen image file, copies it into a shared folder
 * under an id obtained from the guid store, and records that id in the event bus cache. A replayed
 * observable built on that cache entry turns each id into an (id, path) state and writes it into
 * the two mutable fields. The validation methods read those fields when removing the previous
 * logo. Removal clears the cache entry, deletes the store entry and then deletes the file.
 * Browsing is reported valid only once the first state has arrived.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ProductVersion;
using DorveTo.Core.Common.Domain.RuntimeEnvironment;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.Resources.L10N.Common;

/// <summary>
/// The collection of data used when viewing and manipulating
/// the CustomCompanyLogoPlugin plugin.
/// </summary>
internal sealed partial class CompanyLogoSettings : IValidationSession, ILogoPathSource
{
    private const int mMaxLogoSizeInMb = 10;
    /// <summary>
    /// 10 * 1024 * 1024 = 10485760 bytes; a file of exactly this length passes the size check, and
    /// one byte more fails it.
    /// </summary>
    private const int mMaxLogoSizeInBytes = mMaxLogoSizeInMb * 1024 * 1024;
    /// <summary>
    /// Resolved once at type load. ValidateCompatibility compares lower-cased extensions against
    /// these entries, and GetBrowseFilterAsync builds the dialog filter from them.
    /// </summary>
    private static readonly string[] mCompatibleExtensions = new[]
    {
        StringResolver.ResolveString(-1973090473),
        StringResolver.ResolveString(-1973051916),
        StringResolver.ResolveString(-1973051912),
        StringResolver.ResolveString(-1973052017),
        StringResolver.ResolveString(-1973052014),
        StringResolver.ResolveString(-1973052221),
        StringResolver.ResolveString(-1973052007)
    };
    /// <summary>
    /// Chosen from the runtime environment type at type load; it becomes the last segment of the
    /// shared logo directory.
    /// </summary>
    private static readonly string mSharedFilesSuffix = RunTimeEnvironmentHelper.ActiveRuntimeEnvironmentType == RuntimeEnvironmentType.Release
            ? "_LMS"
            : "_DEV";
    /// <summary>
    /// Lazy, so the product switch runs on first use of Value. An unlisted product throws
    /// ArgumentOutOfRangeException there, not at construction.
    /// </summary>
    private static readonly Lazy<string> mSharedLogoFileDirectoryPath = new Lazy<string>(() =>
    {
        string basePath;
        switch (ProductInfoHelper.Product)
        {
            case Product.DorveTo:
            case Product.TheModelMaker:
                basePath = AppPaths.GetRootPath();
                break;
            case Product.TerrainCreator:
                basePath = AppPaths.GetSecondaryPath();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return Path.Combine(basePath, mSharedFilesSuffix);
    });

    private readonly IImageLoader mImageLoader;
    private readonly ITextService mTextService;
    private readonly IGuidStore mGuidStore;
    private readonly EventBus mEventBus;
    private readonly IFileDialogService mFileDialogService;
    /// <summary>
    /// Emits (logo id, logo file path) each time the cached setting changes; a null id means no
    /// logo is set.
    /// </summary>
    private readonly IObservable<(Guid?, string)> mLogoState;
    private readonly IObservable<bool> mCanUserBrowseState;

    /// <summary>
    /// Written only by ApplyCompanyLogoState, so they track the latest state emitted by mLogoState.
    /// </summary>
    private Guid? mCompanyLogoId;
    private string mCompanyLogoPath;

    public CompanyLogoSettings(IImageLoader imageLoader,
                               ITextService textService,
                               IGuidStore guidStore,
                               EventBus eventBus,
                               IFileDialogService fileDialogService)
    {
        mImageLoader = imageLoader;
        mTextService = textService;
        mGuidStore = guidStore;
        mEventBus = eventBus;
        mFileDialogService = fileDialogService;

        // Must come before the next line, because the browse-state observable is derived from
        // mLogoState.
        mLogoState = CreateFilePathObservable();
        mCanUserBrowseState = CreateCanUserBrowseObservable();
    }

    IObservable<string> IValidationSession.ObserveMessage()
    {
        // The message reported is the current logo file path, or null when no logo is set.
        return mLogoState.Select((state) => state.Item2);
    }

    IObservable<bool> IValidationSession.ObserveIsValid()
    {
        return mCanUserBrowseState;
    }

    string ILogoPathSource.GetDisplayText()
    {
        return mCompanyLogoPath;
    }

    Task IValidationSession.CommitAsync()
    {
        // Passed as displayWarning, so committing asks for confirmation before it removes the
        // current logo.
        var usingCompanyLogo = true;

        return SetCompanyLogoAsync(usingCompanyLogo);
    }

    async Task<ValidatedResponse> IValidationSession.ValidateAsync()
    {
        var response = new ValidatedResponse();

        // The string returned by the text service is treated as the chosen file path. A blank
        // result skips validation and returns an empty response.
        var logoPath = await GetBrowseFilterAsync();
        if (!string.IsNullOrWhiteSpace(logoPath))
        {
            response = await ValidateAsync(logoPath);
        }

        return response;
    }

    Task<ValidatedResponse> IValidationSession.ValidateAsync(string inputFilePath)
    {
        return ValidateAsync(inputFilePath);
    }

    /// <summary>
    /// Null, empty or unparsable text all give null, so a missing or corrupt setting reads as "no
    /// logo".
    /// </summary>
    private static Guid? ParseCompanyLogoRepositoryId(string code)
    {
        Guid? retVal = null;

        if (!string.IsNullOrEmpty(code) && Guid.TryParse(code,
                                                         out var result))
        {
            retVal = result;
        }

        return retVal;
    }

    private static string FormatCompanyLogoRepositoryId(Guid? repoId)
    {
        // A null id formats to a string that ParseCompanyLogoRepositoryId turns back into null, so
        // clearing the setting round-trips.
        return repoId.ToString();
    }

    private async Task<ValidationMessage> ValidateNewCompanyLogoAsync(string inputFilePath)
    {
        ValidationMessage retVal = null;

        // The store decides the id for this file; no id means the logo cannot be registered, and
        // nothing is copied.
        var id = await mGuidStore.GetGuidAsync(inputFilePath);
        if (id.HasValue)
        {
            //We have our ID, go ahead and copy over the logo now.
            CopyLogoToUserData(inputFilePath,
                               id.Value);

            //Keep track.
            SetCompanyLogoRepositoryId(id);
        }
        else
        {
            // Returned to the caller as a warning rather than thrown, so ValidateAsync adds it to
            // the response.
            retVal = ValidationMessage.CreateWarningMessage(StringResolver.ResolveString(-1973052302),
                                                            StringResolver.ResolveString(-1973052407),
                                                            StringResolver.ResolveString(-1973051948));
        }

        return retVal;
    }

    private async Task SetCompanyLogoAsync(bool displayWarning)
    {
        // Snapshot taken before the cache is cleared, because clearing it moves the observable
        // pipeline to the empty state and overwrites these fields.
        var companyLogoId = mCompanyLogoId;
        var companyLogoPath = mCompanyLogoPath;

        // With no current logo there is nothing to remove, and the method returns without
        // prompting.
        if (companyLogoId.HasValue)
        {
            bool confirmed = true;
            if (displayWarning)
            {
                confirmed = await mFileDialogService.ConfirmOverwriteAsync(MessageResources.CompanyLogoSetting_RemoveWarningMessage,
                                                                           StringResources.RemoveLogo);

            }

            if (!confirmed)
            {
                return;
            }

            // Clearing the setting first makes observers see "no logo" before the store entry and
            // file are removed.
            SetCompanyLogoRepositoryId(null);

            await mGuidStore.DeleteAsync(companyLogoId.Value);

            try
            {
                // Failure to delete the old file is ignored; the setting and store entry are
                // already gone by then.
                File.Delete(companyLogoPath);
            }
            catch
            {
                //We will not bother, just continue.
            }
        }
    }

    private void CopyLogoToUserData(string inputFilePath,
                                    Guid companyLogoRepoId)
    {
        var extension = Path.GetExtension(inputFilePath);
        // Keeps the source extension with its original casing; for example, an input ending ".PNG"
        // with id G becomes "G.PNG" in the shared directory.
        var newName = companyLogoRepoId.ToString() + extension;

        var newPath = Path.Combine(mSharedLogoFileDirectoryPath.Value,
                                   newName);

        // Overwrites an existing file of the same name.
        File.Copy(inputFilePath,
                  newPath,
                  true);
    }

    private string GetExistingSharedFilePath(Guid companyLogoRepoId)
    {
        //This is somewhat error-prone in general because the logo code could
        //correspond to numerous files if the underlying image has been changed.
        //Therefore, we prefer to search out any file matching our pattern and confirm there is
        //only the one.  If that isn't the case, we throw in an effort to set the
        //develop up for the best possible troubleshooting use case.

        //Get all the files matching our pattern.
        var files = Directory.GetFiles(mSharedLogoFileDirectoryPath.Value,
                                       string.Format("{0}.*",
                                                     companyLogoRepoId),
                                       SearchOption.TopDirectoryOnly);

        //If there is more than one, let's send that off to the developers immediately.
        if (files.Length > 1)
        {
            // Fails loudly rather than guessing which of several files belongs to this id.
            throw new Exception(string.Format("We have found multiple files on the user shared logo directory matching ID {0}.\nFiles: {1}",
                                              companyLogoRepoId,
                                              string.Join("\t",
                                                          files)));
        }
        else if (!files.Any())
        {
            return null;
        }
        else
        {
            return files.Single();
        }
    }

    private async Task<ValidatedResponse> ValidateAsync(string inputFilePath)
    {
        // An empty response means the file was accepted, or that no path was given.
        var response = new ValidatedResponse();

        var warning = ValidateCompatibility(inputFilePath);

        if ((warning is null) && !string.IsNullOrWhiteSpace(inputFilePath))
        {
            // The current logo is removed without a prompt before the new one is registered, so at
            // most one logo is recorded at a time.
            await SetCompanyLogoAsync(false);

            // Any warning from registration replaces the null compatibility result.
            warning = await ValidateNewCompanyLogoAsync(inputFilePath);
        }

        if (warning != null)
        {
            response.ValidationResult.Add(warning);
        }

        return response;
    }

    private ValidationMessage ValidateCompatibility(string inputFilePath)
    {
        // A blank path gives no warning here, and ValidateAsync then does nothing further.
        if (string.IsNullOrWhiteSpace(inputFilePath))
        {
            return null;
        }

        // Checks run cheapest first: existence, extension, size, then a full image load. The first
        // failing check decides the warning.
        if (!File.Exists(inputFilePath))
        {
            return ValidationMessage.CreateWarningMessage(StringResolver.ResolveString(-1973052105),
                                                          StringResolver.ResolveString(-1973051698),
                                                          StringResolver.ResolveString(-1973051667));
        }

        var extension = Path.GetExtension(inputFilePath)
                            .ToLowerInvariant();
        // The lower-cased extension must match an entry exactly, including its leading dot.
        if (!mCompatibleExtensions.Contains(extension))
        {
            var extensions = string.Join(", ",
                                         mCompatibleExtensions);
            var message = string.Format(MessageResources.CompanyLogoSetting_InvalidExtension,
                                        extension,
                                        Environment.NewLine,
                                        extensions);

            return ValidationMessage.CreateWarningMessage(StringResolver.ResolveString(-1973051767),
                                                          message,
                                                          StringResolver.ResolveString(-1973051732));
        }

        var fileInfo = new FileInfo(inputFilePath);

        // For example, a 12 MB file has 12582912 bytes, more than 10485760, so it is rejected with
        // the limit given in megabytes.
        if (fileInfo.Length > mMaxLogoSizeInBytes)
        {
            var message = string.Format(MessageResources.CompanyLogoSetting_FileTooLarge,
                                        mMaxLogoSizeInMb);
            return ValidationMessage.CreateWarningMessage(StringResolver.ResolveString(-1973051829),
                                                          message,
                                                          StringResolver.ResolveString(-1973051806));
        }

        // The loaded image is only tested for null and is disposed at once; it is not kept.
        using (var image = mImageLoader.Load(inputFilePath))
        {
            if (image is null)
            {
                return ValidationMessage.CreateWarningMessage(StringResolver.ResolveString(-1973051784),
                                                              MessageResources.CompanyLogoSetting_InvalidImage,
                                                              StringResolver.ResolveString(-1973051885));
            }
        }

        return null;
    }

    private async Task<string> GetCompanyLogoPathAsync(Guid companyLogoRepoId)
    {
        // Prefers a file already in the shared directory. If there is none, it asks the store to
        // name one in that directory and returns null when the store gives back an empty name.
        string path = GetExistingSharedFilePath(companyLogoRepoId);

        if (string.IsNullOrWhiteSpace(path))
        {
            var newPath = await mGuidStore.SetNameAsync(companyLogoRepoId,
                                                        mSharedLogoFileDirectoryPath.Value);

            if (!string.IsNullOrEmpty(newPath))
            {
                return newPath;
            }
            else
            {
                return null;
            }
        }

        return path;
    }

    private void SetCompanyLogoRepositoryId(Guid? companyLogoRepoId)
    {
        // Writing the cache entry feeds back into mLogoState, which reloads the id and path into
        // the fields.
        var key = FormatCompanyLogoRepositoryId(companyLogoRepoId);

        mEventBus.SetCache(SecondarySetting.CustomCompanyLogoRepositoryId,
                                key);
    }

    private Task<(Guid?, string)> LoadCompanyLogoStateAsync(Guid companyLogoRepoId)
    {
        // Runs the directory search and store call off the calling thread, pairing the id with
        // whatever path was found, which may be null.
        return Task.Run(async () =>
        {
            var path = await GetCompanyLogoPathAsync(companyLogoRepoId);

            return ((Guid?)companyLogoRepoId, path);
        });
    }

    /// <summary>
    /// The logo that the setting names, with its file path, each time the setting changes; the
    /// fields follow it from the start, whether or not anyone listens yet.
    /// </summary>
    private IObservable<(Guid?, string)> CreateFilePathObservable()
    {
        // Switch drops the result of an earlier load once a newer id arrives. Replay(1) with
        // AutoConnect(0) connects immediately and hands the latest state to every later
        // subscriber.
        return mEventBus.Cache(SecondarySetting.CustomCompanyLogoRepositoryId, (string)null)
                        .Select(ParseCompanyLogoRepositoryId)
                        .Select(id => id.HasValue
                                          ? Observable.FromAsync(() => LoadCompanyLogoStateAsync(id.Value))
                                          : Observable.Return(((Guid?)null, (string)null)))
                        .Switch()
                        .Do(ApplyCompanyLogoState)
                        .Replay(1)
                        .AutoConnect(0);
    }

    /// <summary>
    /// Browsing for a new logo removes the current one first, so it waits until the current logo
    /// is known.
    /// </summary>
    private IObservable<bool> CreateCanUserBrowseObservable()
    {
        // Starts with false and becomes true on the first state. DistinctUntilChanged keeps later
        // states from emitting true again.
        return mLogoState.Select(_ => true).StartWith(false).DistinctUntilChanged();
    }

    private void ApplyCompanyLogoState((Guid?, string) state)
    {
        mCompanyLogoId = state.Item1;
        mCompanyLogoPath = state.Item2;
    }

    private async Task<string> GetBrowseFilterAsync()
    {
        // Prefixes each extension with "*", so a ".x" entry becomes "*.x".
        var filter = mCompatibleExtensions.Select((value) => string.Concat("*",
                                                                           value))
                                          .ToArray();

        var fileNameFilter = string.Join(",",
                                         filter);

        var pathFilter = string.Join(";",
                                     filter);

        // Produces "<Image label>(*.a,*.b)|*.a;*.b": a display part with comma-separated patterns,
        // then the match part with semicolon-separated patterns.
        var browseFilter = string.Concat(StringResources.Image,
                                         "(",
                                         fileNameFilter,
                                         ")|",
                                         pathFilter);

        // The filter is passed with the value 1 and the Browse label, and the returned string is
        // used as the selected path.
        var fileResult = await mTextService.Localize(browseFilter,
                                                     1,
                                                     StringResources.Browse);

        return fileResult;
    }
}
