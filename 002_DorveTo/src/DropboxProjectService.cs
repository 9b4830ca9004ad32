/*
 * Holds the Dropbox and local folder paths that project storage works with, and turns a chosen
 * project directory into a stored setting. Each cached path field starts null and changes only
 * through its setter; the private On*Changed handlers forward new values to those setters. The
 * IDropboxService3 members are explicit and map onto these getters and onto six observable fields.
 * ValidatePath classifies a directory with IProjectStorageQuery. It then either returns a warning
 * built from the Dropbox account label, or records the directory in the event bus cache or the
 * product catalog. The Set*FolderPath methods write other folder choices into the event bus cache
 * under fixed setting keys.
 */
using System;
using System.IO;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.ProductVersion;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Validation;

//=====================================================================================================================
internal sealed class DropboxProjectService : IDropboxService3
{
	/**************************************************************************************************************/
	private readonly IDropboxService dropboxService;
	/// <summary>
	/// Gives ValidatePath the Dropbox root directories: the primary connection for team paths and
	/// the secondary one for personal paths.
	/// </summary>
	private readonly IDropboxConnectionService dropboxConnectionService;
	/// <summary>
	/// Receives the team and personal project paths per product, from both ValidatePath and
	/// SetAccount.
	/// </summary>
	private readonly IProductCatalog productCatalog;
	/// <summary>
	/// Decides, for a full directory path, which storage type ValidatePath handles.
	/// </summary>
	private readonly IProjectStorageQuery projectStorageQuery;
	/// <summary>
	/// Used only through SetCache, which stores each folder choice under a DrawingSettingKey.
	/// </summary>
	private readonly EventBus eventBus;

	//-----------------------------------------------------------------------------------------------
	private string dropboxRootPath;
	/// <summary>
	/// Cached path state: each field is written only by its setter, and a getter returns null until
	/// then.
	/// </summary>
	private string dropboxTeamPath;
	private string currentProjectFolderName;
	private string teamFolderName;
	private string personalFolderName;
	private string teamRootFullName;
	private string personalRootFullName;
	private string lastLocalPath;
	private string lastRemotePath;

	//-----------------------------------------------------------------------------------------------
	private readonly IObservable<string> teamRootDirectoryFullNameChanged;
	/// <summary>
	/// The interface Observe* members return these readonly fields unchanged, with no wrapping or
	/// filtering.
	/// </summary>
	private readonly IObservable<DropboxDirectoryInfo> teamRootOrProjectDirectoryChanged;
	private readonly IObservable<DropboxDirectoryInfo> currentUsersPersonalRootOrProjectDirectoryChanged;
	private readonly IObservable<string> personalRootDirectoryFullNameChanged;
	private readonly IObservable<DropboxDirectoryInfo> personalRootOrProjectDirectoryChanged;
	private readonly IObservable<DropboxDirectoryInfo> enterpriseTeamRootOrProjectDirectoryChanged;

	// Personal My Documents folder.
	private static readonly string defaultLocalSharedFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

	//==============================================================================================================
	public DropboxProjectService(IDropboxService dropboxService, IDropboxConnectionService dropboxConnectionService, IProductCatalog productCatalog, IProjectStorageQuery projectStorageQuery, EventBus eventBus)
	{
		// The constructor only stores collaborators, so no path field or handler gets a value
		// here.
		this.dropboxService = dropboxService;
		this.dropboxConnectionService = dropboxConnectionService;
		this.productCatalog = productCatalog;
		this.projectStorageQuery = projectStorageQuery;
		this.eventBus = eventBus;
	}

	//==============================================================================================================
	public string GetDropboxRootPath()
	{
		return dropboxRootPath;
	}

	private void SetDropboxRootPath(string value)
	{
		dropboxRootPath = value;
	}

	//==============================================================================================================
	public string GetDropboxTeamPath()
	{
		return dropboxTeamPath;
	}

	private void SetDropboxTeamPath(string value)
	{
		dropboxTeamPath = value;
	}

	//==============================================================================================================
	public string GetCurrentProjectFolderName()
	{
		return currentProjectFolderName;
	}

	/// <summary>
	/// The interface asks for an account id, and this member answers with the current project
	/// folder name.
	/// </summary>
	string IDropboxService3.GetAccountId() => GetCurrentProjectFolderName();

	private void SetCurrentProjectFolderName(string value)
	{
		currentProjectFolderName = value;
	}

	//==============================================================================================================
	public string GetTeamFolderName()
	{
		return teamFolderName;
	}

	/// <summary>
	/// Unlike the root and Dropbox path setters, this setter is public, so outside code can
	/// overwrite the value as well as the team-directory handler.
	/// </summary>
	public void SetTeamFolderName(string value)
	{
		teamFolderName = value;
	}

	//==============================================================================================================
	public string GetPersonalFolderName()
	{
		return personalFolderName;
	}

	public void SetPersonalFolderName(string value)
	{
		personalFolderName = value;
	}

	//==============================================================================================================
	public string GetTeamRootFullName()
	{
		return teamRootFullName;
	}

	private void SetTeamRootFullName(string value)
	{
		teamRootFullName = value;
	}

	//==============================================================================================================
	public string GetPersonalRootFullName()
	{
		return personalRootFullName;
	}

	public void SetPersonalRootFullName(string value)
	{
		personalRootFullName = value;
	}

	//==============================================================================================================
	public string GetLastLocalPath()
	{
		return lastLocalPath;
	}

	public void SetLastLocalPath(string value)
	{
		lastLocalPath = value;
	}

	//==============================================================================================================
	public string GetLastRemotePath()
	{
		return lastRemotePath;
	}

	public void SetLastRemotePath(string value)
	{
		lastRemotePath = value;
	}

	//==============================================================================================================
	public string GetDocumentsFolder()
	{
		// The folder is looked up once in the static initializer, so the result stays fixed for
		// the life of the process.
		return defaultLocalSharedFolderPath;
	}

	//==============================================================================================================
	string IDropboxService3.GetAccountName()
	{
		// ReSharper disable once AssignNullToNotNullAttribute
		return defaultLocalSharedFolderPath;
	}

	//==============================================================================================================
	IObservable<string> IDropboxService3.ObserveAccountName()
	{
		// Each explicit Observe* member forwards to one private getter: account name to the team
		// root full-name stream, status to the personal root full-name stream, and parent
		// directory to the enterprise team stream.
		return GetTeamRootDirectoryFullNameChanged();
	}

	//==============================================================================================================
	IObservable<DropboxDirectoryInfo> IDropboxService3.ObserveTeamDirectory()
	{
		return GetTeamRootOrProjectDirectoryChanged();
	}

	//==============================================================================================================
	IObservable<DropboxDirectoryInfo> IDropboxService3.ObservePersonalDirectory()
	{
		return GetCurrentUsersPersonalRootOrProjectDirectoryChanged();
	}

	//==============================================================================================================
	IObservable<string> IDropboxService3.ObserveStatus()
	{
		return GetPersonalRootDirectoryFullNameChanged();
	}

	//==============================================================================================================
	IObservable<DropboxDirectoryInfo> IDropboxService3.ObserveCurrentDirectory()
	{
		return GetPersonalRootOrProjectDirectoryChanged();
	}

	//==============================================================================================================
	IObservable<DropboxDirectoryInfo> IDropboxService3.ObserveParentDirectory()
	{
		return GetEnterpriseTeamRootOrProjectDirectoryChanged();
	}

	//==============================================================================================================
	private IObservable<string> GetTeamRootDirectoryFullNameChanged()
	{
		return teamRootDirectoryFullNameChanged;
	}

	//==============================================================================================================
	private IObservable<DropboxDirectoryInfo> GetTeamRootOrProjectDirectoryChanged()
	{
		return teamRootOrProjectDirectoryChanged;
	}

	//==============================================================================================================
	private IObservable<DropboxDirectoryInfo> GetCurrentUsersPersonalRootOrProjectDirectoryChanged()
	{
		return currentUsersPersonalRootOrProjectDirectoryChanged;
	}

	//==============================================================================================================
	private IObservable<string> GetPersonalRootDirectoryFullNameChanged()
	{
		return personalRootDirectoryFullNameChanged;
	}

	//==============================================================================================================
	private IObservable<DropboxDirectoryInfo> GetPersonalRootOrProjectDirectoryChanged()
	{
		return personalRootOrProjectDirectoryChanged;
	}

	//==============================================================================================================
	private IObservable<DropboxDirectoryInfo> GetEnterpriseTeamRootOrProjectDirectoryChanged()
	{
		return enterpriseTeamRootOrProjectDirectoryChanged;
	}

	//==============================================================================================================
	// ReSharper disable once FlagArgument
	// ReSharper disable once AssignNullToNotNullAttribute
	ValidatedResponse IDropboxService3.ValidatePath(string fullDirectory, Product? productVersionOverride)
	{
		Product? productVersion = productVersionOverride;
		// A non-null override wins; otherwise the product comes from ProductInfoHelper. The
		// resulting product chooses the setting key or catalog slot that the path is stored under.
		var product = productVersion ?? ProductInfoHelper.Product;

		// Get the ProjectStorageType based on the given full directory path
		var fullDirectoryStorageType = projectStorageQuery.GetStorageType(fullDirectory);

		// If the directory path is not in a compatible Dropbox root directory, return a warning response message
		if (fullDirectoryStorageType == ProjectStorageType.DropboxTeam
			|| fullDirectoryStorageType == ProjectStorageType.DropboxPersonal)
		{
			// The label request depends on the account type: Team for a team directory and
			// Personal for a personal one.
			string warningMessage = null;
			if (fullDirectoryStorageType == ProjectStorageType.DropboxTeam)
			{
				warningMessage = dropboxService.GetAccountLabel(DropboxAccountType.Team, fullDirectory);
			}
			else if (fullDirectoryStorageType == ProjectStorageType.DropboxPersonal)
			{
				warningMessage = dropboxService.GetAccountLabel(DropboxAccountType.Personal, fullDirectory);
			}

			// Only a non-empty label produces the warning. A null or empty label falls through to
			// the switch, which then stores the path as it would for any valid directory.
			if (!string.IsNullOrEmpty(warningMessage))
			{
				var warningResponse = new ValidatedResponse();
				warningResponse.ValidationResult.AddWarning(
					CreateError.ProjectLocationNotValid.ToString(),
					warningMessage
					);
				return warningResponse;
			}
		}

		switch (fullDirectoryStorageType)
		{
			case ProjectStorageType.Local:
				// For MarkSix the directory is cached under LocalProjectDirectory, and for any
				// other product under SecondaryLocalProjectDirectory. So with no override and
				// ProductInfoHelper.Product equal to MarkSix, a local folder lands in
				// LocalProjectDirectory.
				var optionSharingFolderPath = product == Product.MarkSix ? DrawingSettingKey.LocalProjectDirectory : DrawingSettingKey.SecondaryLocalProjectDirectory;
				eventBus.SetCache(optionSharingFolderPath, fullDirectory);
				break;
			case ProjectStorageType.DropboxTeam:
				// The team path is worked out against the primary connection's root directory, and
				// the helper's result, not the full directory, is what the catalog stores.
				var boundTeamDropboxPath = LocalDropboxPathHelper.GetRelativeToRootPathForLocalPath_RAW(dropboxConnectionService.GetPrimaryConnection().DropboxRootDirectoryFullName, fullDirectory);
				productCatalog.SetCurrentTeamProjectPath(boundTeamDropboxPath, product);
				break;
			case ProjectStorageType.DropboxPersonal:
				// Personal paths are worked out against the secondary connection's root instead of
				// the primary one.
				var boundPersonalDropboxPath = LocalDropboxPathHelper.GetRelativeToRootPathForLocalPath_RAW(dropboxConnectionService.GetSecondaryConnection().DropboxRootDirectoryFullName, fullDirectory);
				productCatalog.SetCurrentPersonalProjectPath(boundPersonalDropboxPath, product);
				break;
			default:
				// Any storage type other than Local, DropboxTeam or DropboxPersonal throws here
				// instead of returning a response.
				throw new ArgumentOutOfRangeException(nameof(fullDirectoryStorageType), fullDirectoryStorageType, null);
		}

		// A null return means the directory was accepted and stored. Only the Dropbox label branch
		// returns an actual response object.
		return null;
	}

	//==============================================================================================================
	// ReSharper disable once FlagArgument
	void IDropboxService3.SetAccount(DropboxAccountType accountType, string directory)
	{
		// Unlike ValidatePath, this takes no product override and always uses
		// ProductInfoHelper.Product. The directory goes to the catalog as given, with no
		// root-relative conversion.
		switch (accountType)
		{
			case DropboxAccountType.Team:
				productCatalog.SaveTeamRelativePath(directory, ProductInfoHelper.Product);
				break;
			case DropboxAccountType.Personal:
				productCatalog.SavePersonalRelativePath(directory, ProductInfoHelper.Product);
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(accountType), accountType, null);
		}
	}

	//==============================================================================================================
	public void SetLocalSharedFolderPath(string localSharedFolderPath)
	{
		// The key follows the same MarkSix or secondary split as local project directories in
		// ValidatePath.
		eventBus.SetCache(ProductInfoHelper.Product == Product.MarkSix ? DrawingSettingKey.LocalSharedFolder : DrawingSettingKey.SecondaryLocalSharedFolder, localSharedFolderPath);
	}

	//==============================================================================================================
	public void SetExportFolderPath(string path)
	{
		// The export, import and report folder keys don't depend on the product, so every product
		// shares one cached value for each.
		eventBus.SetCache(DrawingSettingKey.ExportFolderPath, path);
	}

	//==============================================================================================================
	public void SetImportFolderPath(string path)
	{
		eventBus.SetCache(DrawingSettingKey.ImportFolderPath, path);
	}

	//==============================================================================================================
	public void SetReportFolderPath(string path)
	{
		eventBus.SetCache(DrawingSettingKey.ReportFolderPath, path);
	}

	//==============================================================================================================
	// ReSharper disable once AssignNullToNotNullAttribute
	private string GetExistingDirectoryOrDefault(string directory)
	{
		// Directory.Exists returns false for null, empty or missing paths, so each of those falls
		// back to the documents folder.
		return Directory.Exists(directory)
			? directory
			: GetDocumentsFolder();
	}

	//==============================================================================================================
	private void OnDropboxTeamPathChanged(string localSharedFolderPath)
	{
		// The incoming value is stored as the Dropbox team path, whatever its parameter name says.
		SetDropboxTeamPath(localSharedFolderPath);
	}

	//==============================================================================================================
	private void OnDropboxRootPathChanged(string localSharedFolderPath)
	{
		SetDropboxRootPath(localSharedFolderPath);
	}

	//==============================================================================================================
	private void OnTeamRootDirectoryChanged(DropboxDirectoryInfo newValue)
	{
		// Each directory handler reads DropboxDirectoryFullName, so a null argument throws before
		// any field changes.
		SetTeamRootFullName(newValue.DropboxDirectoryFullName);
	}

	//==============================================================================================================
	private void OnPersonalDirectoryChanged(DropboxDirectoryInfo newValue)
	{
		// This updates personalFolderName. The personal root full name is set separately, through
		// OnPersonalRootFullNameChanged or its public setter.
		SetPersonalFolderName(newValue.DropboxDirectoryFullName);
	}

	//==============================================================================================================
	private void OnTeamDirectoryChanged(DropboxDirectoryInfo newValue)
	{
		// The team folder name gets the directory's full name, not a short folder name.
		SetTeamFolderName(newValue.DropboxDirectoryFullName);
	}

	//==============================================================================================================
	private void OnCurrentProjectDirectoryChanged(DropboxDirectoryInfo newValue)
	{
		// This value is also what the interface's GetAccountId returns.
		SetCurrentProjectFolderName(newValue.DropboxDirectoryFullName);
	}

	//==============================================================================================================
	private void OnLastLocalPathChanged(string newValue)
	{
		SetLastLocalPath(newValue);
	}

	//==============================================================================================================
	private void OnLastRemotePathChanged(string newValue)
	{
		SetLastRemotePath(newValue);
	}

	//==============================================================================================================
	private void OnPersonalRootFullNameChanged(string newValue)
	{
		// Last of the forwarding handlers: each stores its value with no check, so a null value
		// clears the cached path.
		SetPersonalRootFullName(newValue);
	}
}
