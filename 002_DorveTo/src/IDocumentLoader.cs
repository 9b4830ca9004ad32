/*
 * Opens documents from a set of paths and returns an ApiResponse task; the overloads add a silent
 * switch, a LabelledKey and a name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

public interface IDocumentLoader
{
	/// <summary>
	/// EditorBrowsable Never hides these overloads from editor completion lists while leaving them
	/// callable.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenDocuments(IEnumerable<string> paths);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenDocuments(IEnumerable<string> paths, bool silent);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenDocumentsAs(IEnumerable<string> paths, LabelledKey key);

	[EditorBrowsable(EditorBrowsableState.Never)]
	Task<ApiResponse> OpenDocumentsAs(IEnumerable<string> paths, LabelledKey key, string name);
}
