/*
 * Exposes four text getters, a boolean state stream, and ApplySetting, which takes in a
 * GraphicsSetting value.
 */
using System;
using DorveTo.Core.Common.Domain.Graphics;
using DorveTo.Core.Common.Toolkit.Observable;

internal interface IGraphicsState
{
    IObservable<ObservableBoolean> StateChanges();

    string GetTitle();

    string GetSubtitle();

    string GetFooter();

    string GetCaption();

    void ApplySetting(GraphicsSetting setting);
}
