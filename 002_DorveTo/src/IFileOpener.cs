/*
 * Opens a file by Uri within a RenderSession and asynchronously returns an OpenResult.
 */
using System;
using System.Threading.Tasks;

internal interface IFileOpener
{
	Task<OpenResult> OpenFileAsync(Uri uri, RenderSession session);
}
