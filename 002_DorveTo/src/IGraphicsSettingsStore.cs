/*
 * Asynchronous store for GraphicsSetting values and a name, with streams for name and setting
 * changes, plus Reset.
 */
using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Graphics;

internal interface IGraphicsSettingsStore
{
    IObservable<string> NameChanges();

    IObservable<GraphicsSetting> SettingChanges();

    Task SaveSetting(GraphicsSetting setting);

    Task SetName(string name);

    Task Reset();
}
