/*
 * Asynchronous setters for line-drawing mode, snapping and grid visibility, each with an
 * observable stream reporting its changes.
 */
using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Input;

internal interface IDrawingController
{
	Task SetLineMode(LineDrawingMode mode);

	Task ToggleSnap(bool enabled);

	Task ToggleGrid(bool visible);

	IObservable<LineDrawingMode> LineModeChanges();

	IObservable<bool> SnapChanges();

	IObservable<bool> GridChanges();
}
