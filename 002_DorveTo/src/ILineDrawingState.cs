/*
 * Reads line mode, snapping and grid visibility, and sets line mode synchronously.
 */
using DorveTo.Core.Common.Domain.Input;

internal interface ILineDrawingState
{
	LineDrawingMode GetLineMode();

	bool IsSnapping();

	bool IsGridVisible();

	void SetLineMode(LineDrawingMode mode);
}
