/*
 * Project service that reports whether a project is open and starts project work from a set of
 * file paths. Four synchronous methods return objects of their own types for creating, processing,
 * loading and connecting a project. The EditorBrowsable-hidden methods instead return ApiResponse
 * tasks for opening, exporting and refreshing. The OpenProjectAsync overloads add, on top of the
 * paths, an optional name or entity, then a value with description, then tags with category, and
 * finally a trailing ProjectOptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Extends IDataSource, so any implementation must also provide that contract's members.
/// </summary>
public interface IProjectService4 : IDataSource
{
	bool IsOpen();

	ProjectCreation CreateProject(IEnumerable<string> paths);

	/// <summary>
	/// Takes an async onError callback that receives ErrorReport values, and returns a
	/// DeviceCodeAuthorizationBuilder.
	/// </summary>
	DeviceCodeAuthorizationBuilder ProcessProject(IEnumerable<string> paths, Func<ErrorReport, Task> onError);

	LoadedProject LoadProject(IEnumerable<string> paths);

	/// <summary>
	/// The password is passed as a SecureString alongside the user name.
	/// </summary>
	ConnectedProject ConnectProject(IEnumerable<string> paths, string userName, SecureString password);

	/// <summary>
	/// The attribute hides this member from editor completion lists; it stays callable from code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenProjectAsync(IEnumerable<string> paths);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenProjectAsync(IEnumerable<string> paths, string name);

	/// <summary>
	/// Each name-based overload has a twin that takes an IEntityInfo in the same position.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenProjectAsync(IEnumerable<string> paths, IEntityInfo entity);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenProjectAsync(IEnumerable<string> paths, string name, NamedValue2 value, string description);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenProjectAsync(IEnumerable<string> paths, IEntityInfo entity, NamedValue2 value, string description);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenProjectAsync(IEnumerable<string> paths, string name, NamedValue2 value, string description, IEnumerable<string> tags, string category);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenProjectAsync(IEnumerable<string> paths, IEntityInfo entity, NamedValue2 value, string description, IEnumerable<string> tags, string category);

	/// <summary>
	/// From here the earlier overload shapes repeat, each with a ProjectOptions as its last
	/// parameter.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenProjectAsync(IEnumerable<string> paths, ProjectOptions options);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenProjectAsync(IEnumerable<string> paths, string name, ProjectOptions options);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenProjectAsync(IEnumerable<string> paths, IEntityInfo entity, ProjectOptions options);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenProjectAsync(IEnumerable<string> paths, string name, NamedValue2 value, string description, ProjectOptions options);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenProjectAsync(IEnumerable<string> paths, IEntityInfo entity, NamedValue2 value, string description, ProjectOptions options);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenProjectAsync(IEnumerable<string> paths, string name, NamedValue2 value, string description, IEnumerable<string> tags, string category, ProjectOptions options);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenProjectAsync(IEnumerable<string> paths, IEntityInfo entity, NamedValue2 value, string description, IEnumerable<string> tags, string category, ProjectOptions options);

	/// <summary>
	/// The export overloads differ by an optional destination and an optional CancellationToken;
	/// onError always comes just before the token.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> ExportProjectAsync(IEnumerable<string> paths, Func<ErrorReport, Task> onError);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> ExportProjectAsync(IEnumerable<string> paths, string destination, Func<ErrorReport, Task> onError);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> ExportProjectAsync(IEnumerable<string> paths, Func<ErrorReport, Task> onError, CancellationToken cancellationToken);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> ExportProjectAsync(IEnumerable<string> paths, string destination, Func<ErrorReport, Task> onError, CancellationToken cancellationToken);

	/// <summary>
	/// Refresh takes the paths and, optionally, a name.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> RefreshProjectAsync(IEnumerable<string> paths);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> RefreshProjectAsync(IEnumerable<string> paths, string name);
}
