/*
 * Implements two project operations: saving a new survey project after a storage check and an
 * overwrite prompt, and adding a terrain made of an elevation file and an image file. Adding opens
 * the terrain file through the cache and checks the storage state and both files. It copies files
 * that sit outside the folder given by the storage state, then registers one elevation label and
 * one image label under a shared index. Failures after the open are reported through toasts, and
 * the caller gets an empty OpenResponse. The constructor also subscribes to title changes from the
 * storage state.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Domain.ToastNotification;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

internal sealed class TerrainProjectStore : IProjectOperationsService
{
	private readonly IStatusMonitor _statusMonitor;
	private readonly IDocumentModel _documentModel;
	private readonly IVisibility _visibility;
	private readonly IFileDialogService _fileDialogService;
	private readonly Cache2 _cache;
	private readonly IProjectStorageState _storageState;
	private readonly IItemFactory _itemFactory;
	private readonly ISettingsStore _settingsStore;
	private readonly IProjectStorageQuery _storageQuery;
	private readonly IStatisticsProvider _statistics;
	private readonly IStateFlags _stateFlags;
	private readonly IEventStreamProvider _eventStream;
	private readonly IToastPresenter _toastPresenter;

	public TerrainProjectStore(IStatusMonitor statusMonitor, IDocumentModel documentModel, IVisibility visibility, IFileDialogService fileDialogService, Cache2 cache, IProjectStorageState storageState, IItemFactory itemFactory, ISettingsStore settingsStore, IProjectStorageQuery storageQuery, IStatisticsProvider statistics, IStateFlags stateFlags, IEventStreamProvider eventStream, IToastPresenter toastPresenter)
	{
		_statusMonitor = statusMonitor;
		_documentModel = documentModel;
		_visibility = visibility;
		_fileDialogService = fileDialogService;
		_cache = cache;
		_storageState = storageState;
		_itemFactory = itemFactory;
		_settingsStore = settingsStore;
		_storageQuery = storageQuery;
		_statistics = statistics;
		_stateFlags = stateFlags;
		_eventStream = eventStream;
		_toastPresenter = toastPresenter;
		// The subscription starts with construction, and nothing in this class disposes it.
		storageState.ObserveTitle().Subscribe(OnTitleChanged);
	}

	async Task<SaveResponse> IProjectOperationsService.SaveProjectAsync(ProjectStorageInfo storageInfo, string projectName, SurveyProfile profile)
	{
		SaveResponse response = new SaveResponse();
		// A non-null message means the target path is rejected; the user is shown it, and it is
		// returned without saving.
		ValidationMessage validation = _storageQuery.ValidateStorage(storageInfo.LocalFileFullName);
		if (validation != null)
		{
			await _fileDialogService.RenameAsync(validation.DisplayMessage, validation.DisplayCaption);
			response.ValidationResult.Add(validation);
			return response;
		}

		// An existing file needs explicit consent; declining returns a warning keyed by
		// ProjectExistsNoOverwrite, and nothing is written.
		if (File.Exists(storageInfo.LocalFileFullName))
		{
			string message = string.Format(GeneralProjectFunctionsResources.ProjectFileExistsWarningMessage, Environment.NewLine, storageInfo.LocalFileFullName);
			bool overwrite = await _fileDialogService.ExistsAsync(message, GeneralProjectFunctionsResources.ProjectFileExistsWarningCaption);
			if (!overwrite)
			{
				response.ValidationResult.AddWarning(CreateError.ProjectExistsNoOverwrite.ToString(), GeneralProjectFunctionsResources.ProjectCreationCancelledNoOverwriteWarningMessage);
				return response;
			}
		}

		SurveyProject project = _settingsStore.CreateEntry(projectName, profile);
		// The cache's response replaces the empty one, so its validation results are what the
		// caller sees.
		response = _cache.SaveProjectWithValidation(storageInfo, project);
		return response;
	}

	async Task<OpenResponse> IProjectOperationsService.OpenTerrainAsync(string terrainFile, string terrainName, string elevationFile, string imageFile)
	{
		OpenResponse response = await _cache.OpenProjectAsync(terrainFile);
		// Errors or warnings from the open are passed back as they are, and none of the steps
		// below run.
		if (response.HasErrors() || response.HasWarnings())
		{
			return response;
		}

		// A dirty storage state stops the add with a failure toast; the caller still gets an empty
		// response, so the refusal shows only in the toast.
		if (_storageState.IsDirty())
		{
			await _toastPresenter.ShowToastAsync(ToastNotificationType.Failure, MessageResources.CouldNotAddTerrainsViewOnly_WarningMessage);
			return new OpenResponse();
		}

		// Both files must pass the document model's checks before anything is copied.
		if (!_documentModel.CanIncludeElevation(elevationFile) || !_documentModel.CanIncludeRaster(imageFile))
		{
			await _toastPresenter.ShowToastAsync(ToastNotificationType.Failure, MessageResources.CouldNotAddTerrainsBounds_WarningMessage);
			return new OpenResponse();
		}

		string projectElevationFile = elevationFile;
		string projectImageFile = imageFile;
		try
		{
			string projectFolder = _storageState.GetFileName();
			string elevationFolder = Path.GetDirectoryName(elevationFile);
			string imageFolder = Path.GetDirectoryName(imageFile);
			// A file is copied only when its folder differs from the value the storage state
			// returns, e.g. an elevation file already there is used in place while an image from
			// elsewhere is copied.
			bool copyElevation = !PathHelper.PathEquals(projectFolder, elevationFolder);
			bool copyImage = !PathHelper.PathEquals(projectFolder, imageFolder);
			if (copyElevation | copyImage)
			{
				// The status monitor scope is disposed when copying ends, including when a copy
				// throws.
				using (_statusMonitor.Start())
				{
					if (copyElevation)
					{
						string elevationFileName = Path.GetFileName(elevationFile);
						// The target keeps the original file name inside the project folder,
						// passed through GetUniqueFilePath; File.Copy without an overwrite flag
						// throws if that path already exists, which lands in the catch below.
						projectElevationFile = FileUtilities.GetUniqueFilePath(Path.Combine(projectFolder, elevationFileName), Array.Empty<string>());
						File.Copy(elevationFile, projectElevationFile);
					}
					if (copyImage)
					{
						string imageFileName = Path.GetFileName(imageFile);
						projectImageFile = FileUtilities.GetUniqueFilePath(Path.Combine(projectFolder, imageFileName), Array.Empty<string>());
						File.Copy(imageFile, projectImageFile);
					}
				}
			}
		}
		catch (Exception)
		{
			// Any failure while resolving folders or copying ends the add here, so no labels are
			// created.
			await _toastPresenter.ShowToastAsync(ToastNotificationType.Failure, MessageResources.CouldNotAddTerrainsCantCopy_WarningMessage);
			return new OpenResponse();
		}

		// Read before the labels are added, so Show runs only when the first terrain enters the
		// document.
		bool hadTerrains = _documentModel.HasExtent();
		// Both layers share the index of this terrain name, added when no group has it yet.
		int index = _eventStream.FindValue(terrainName) ?? _eventStream.Add(terrainName);
		_eventStream.SetIndex(index);
		int missingCount = _statistics.GetMissingCount();
		// The elevation label's name joins the Elevation resource, a resolved separator and the
		// terrain name; it points at the elevation file's path as resolved above and takes the
		// missing count read just before.
		_itemFactory.CreateNumericLabel(StringResources.Elevation + StringResolver.ResolveString(-1973307195) + terrainName, null, -1, index, true, new TextFlag(projectElevationFile, true), missingCount, null, 0d);
		int totalCount = _statistics.GetTotalCount();
		// The image label uses the same naming with the Image resource, points at the image file's
		// path and takes the total count read after the elevation label was created.
		_itemFactory.CreateFloatLabel(StringResources.Image + StringResolver.ResolveString(-1973307195) + terrainName, null, -1, index, true, new TextFlag(projectImageFile, true), totalCount, 0f, DorveTo.Core.Common.Toolkit.Color.Colors.Black, 0, null);
		if (!hadTerrains)
		{
			_visibility.Show();
		}

		await _toastPresenter.ShowToastAsync(ToastNotificationType.Success, MessageResources.TerrainAddedToProject_SuccesToast);
		return new OpenResponse();
	}

	private void OnTitleChanged(string title)
	{
		// A non-empty title goes to HasKey; a null or empty one falls through to IsDirty.
		if (!string.IsNullOrEmpty(title))
		{
			_stateFlags.HasKey(title);
			return;
		}

		_stateFlags.IsDirty();
	}
}
